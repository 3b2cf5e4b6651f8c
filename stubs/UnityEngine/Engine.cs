// The engine stand-in's frame loop, the host's side of it: scenes and prefabs registered by name,
// the life cycle of components, coroutines, taps, triggers, destruction and the placeholders that
// stand for a scene's saved wiring. Not part of Unity's API; the host (example or test) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {

		public const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		internal static int building;
		static readonly List<Component> built = new List<Component>();
		internal static GameObject tapped;
		internal static int tapFrame = -1;
		internal static AsyncOperation pendingLoad;

		public static void RegisterScene(string name, Action build) {
			scenes[name] = build;
		}

		public static void RegisterPrefab(string path, Func<GameObject> build) {
			prefabs[path] = build;
		}

		internal static GameObject Prefab(string path) {
			if (!prefabs.TryGetValue(path, out Func<GameObject> build)) {
				return null;
			}
			GameObject asset = new GameObject(path) { prefabBuilder = build };
			objects.Remove(asset);
			return asset;
		}

		/// <summary>Every live object of the scene, roots first in the order they were made.</summary>
		public static IEnumerable<GameObject> Objects {
			get { return objects.Where(o => !o.destroyed).ToArray(); }
		}

		/// <summary>Destroys every object and starts time again: a fresh engine for a test.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				foreach (Component c in go.components) {
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			touching.Clear();
			errors.Clear();
			pendingLoad = null;
			tapped = null;
			Time.Reset();
			Application.loadedLevelName = null;
			Random.Reseed();
		}

		/// <summary>Builds the named scene, as Unity loads one: what is not kept goes first.</summary>
		public static void LoadScene(string name) {
			if (!scenes.TryGetValue(name, out Action build)) {
				throw new ArgumentException("No scene named " + name);
			}
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) {
					DestroyNow(go);
				}
			}
			Application.loadedLevelName = name;
			Build(build);
		}

		/// <summary>Runs a scene or prefab builder; its objects then get their placeholders and Awake.</summary>
		internal static T Build<T>(Func<T> build) {
			building++;
			T result;
			try {
				result = build();
			} finally {
				building--;
			}
			if (building == 0) {
				Component[] fresh = built.ToArray();
				built.Clear();
				// Still building while the placeholders are made: their components wake with the rest.
				building++;
				try {
					foreach (Component c in fresh) {
						FillPlaceholders(c, 0);
					}
				} finally {
					building--;
				}
				foreach (Component c in fresh) {
					if (c.gameObject.transform.parent == null) {
						AwakeTree(c.gameObject);
					}
				}
				foreach (Component c in fresh) {
					AwakeTree(c.gameObject);
				}
			}
			return result;
		}

		static void Build(Action build) {
			Build<object>(() => { build(); return null; });
		}

		internal static void ComponentAdded(Component c) {
			if (building > 0) {
				built.Add(c);
			} else if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) {
				Awake(mb);
			}
		}

		/// <summary>A blank child standing for what the scene would hold under that name.</summary>
		internal static Transform Placeholder(string name, Transform parent) {
			GameObject go = new GameObject(name) { blank = true, fromScene = true };
			go.transform.Attach(parent);
			return go.transform;
		}

		static bool InspectorVisible(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(HideInInspector)) || f.IsDefined(typeof(NonSerializedAttribute))) {
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		/// <summary>Each empty inspector reference gets a blank child of the field's name and type.</summary>
		static void FillPlaceholders(Component c, int depth) {
			if (c is Transform || depth > 3 || c.GetType().Namespace == "UnityEngine") {
				return;
			}
			foreach (FieldInfo f in AllFields(c.GetType())) {
				if (!InspectorVisible(f) || f.GetValue(c) != null) {
					continue;
				}
				Type t = f.FieldType;
				if (t == typeof(string)) {
					f.SetValue(c, string.Empty);
				} else if (t.IsArray) {
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				} else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(c, Activator.CreateInstance(t));
				} else if (t == typeof(GameObject)) {
					f.SetValue(c, Placeholder(f.Name, c.transform).gameObject);
				} else if (t == typeof(Transform)) {
					f.SetValue(c, Placeholder(f.Name, c.transform));
				} else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) {
					GameObject go = Placeholder(f.Name, c.transform).gameObject;
					Component added = go.AddComponent(t);
					built.Remove(added);
					f.SetValue(c, added);
					FillPlaceholders(added, depth + 1);
				}
			}
		}

		static IEnumerable<FieldInfo> AllFields(Type type) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					yield return f;
				}
			}
		}

		/// <summary>Awake for each behaviour below an object that has become active in the hierarchy.</summary>
		internal static void AwakeTree(GameObject go) {
			if (building > 0 || !go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.awoken) {
					Awake(mb);
				}
			}
			foreach (Transform child in go.transform) {
				AwakeTree(child.gameObject);
			}
		}

		static void Awake(MonoBehaviour mb) {
			mb.awoken = true;
			Send(mb, "Awake");
		}

		/// <summary>What scripts threw, as Unity logs it and goes on with the frame.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		static void Fail(Exception e) {
			errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		/// <summary>Calls a message by name, private ones too; true when the behaviour has it.</summary>
		public static bool Send(Component c, string message, params object[] args) {
			MethodInfo m = Message(c.GetType(), message, args.Length);
			if (m == null) {
				return false;
			}
			object result;
			try {
				result = m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Fail(e.InnerException);
				return true;
			}
			if (result is IEnumerator routine && c is MonoBehaviour mb) {
				StartCoroutine(mb, routine, null);
			}
			return true;
		}

		static MethodInfo Message(Type type, string name, int argCount) {
			if (!messages.TryGetValue((type, name), out MethodInfo found)) {
				for (Type t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
				}
				messages[(type, name)] = found;
			}
			return found;
		}

		/// <summary>Sends a message to every behaviour of an object.</summary>
		public static void SendToObject(GameObject go, string message, params object[] args) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) {
					Send(c, message, args);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			CoroutineState state = new CoroutineState { owner = owner, routine = routine, methodName = methodName };
			Coroutine handle = new Coroutine { state = state };
			coroutines.Add(state);
			Advance(state);
			return handle;
		}

		internal static void StopCoroutinesIn(GameObject go) {
			coroutines.RemoveAll(c => c.owner.gameObject == go || !c.owner.gameObject.activeInHierarchy);
		}

		/// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
		static void Advance(CoroutineState state) {
			bool more;
			try {
				more = state.routine.MoveNext();
			} catch (Exception e) {
				Fail(e);
				more = false;
			}
			if (!more) {
				state.done = true;
				coroutines.Remove(state);
				return;
			}
			state.wait = state.routine.Current;
			state.resumeAt = state.wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}

		static void StepCoroutines(bool endOfFrame) {
			foreach (CoroutineState state in coroutines.ToArray()) {
				if (state.done || !coroutines.Contains(state)) {
					continue;
				}
				if (state.owner == null || !state.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(state);
					continue;
				}
				bool ready;
				switch (state.wait) {
					case WaitForEndOfFrame _:
						ready = endOfFrame;
						break;
					case WaitForSeconds _:
						ready = !endOfFrame && Time.time + 1e-4f >= state.resumeAt;
						break;
					case Coroutine inner:
						ready = !endOfFrame && inner.state.done;
						break;
					case AsyncOperation op:
						ready = !endOfFrame && op.isDone;
						break;
					default:
						ready = !endOfFrame && state.startFrame < Time.frameCount;
						break;
				}
				if (ready) {
					state.startFrame = Time.frameCount;
					Advance(state);
				}
			}
		}

		/// <summary>The tap that the next frame sees: its button handlers run and the input shows it.</summary>
		public static void Tap(GameObject go) {
			tapped = go;
			tapFrame = Time.frameCount + 1;
		}

		public static void Focus(bool focus) {
			foreach (GameObject go in Objects) {
				if (go.activeInHierarchy) {
					SendToObject(go, "OnApplicationFocus", focus);
				}
			}
		}

		/// <summary>Runs frames for the given seconds of frame time.</summary>
		public static void Run(float seconds) {
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++) {
				Step();
			}
		}

		/// <summary>One frame (of 1/30 s unless told): time, load, input, triggers, Start, Update,
		/// coroutines, Start again, LateUpdate, end of frame.</summary>
		public static void Step(float frame = FrameTime) {
			Time.Advance(frame);
			pendingLoad?.Step();
			if (tapFrame == Time.frameCount && tapped != null && tapped.activeInHierarchy) {
				SendToObject(tapped, "OnClick");
			}
			StepTriggers();
			List<MonoBehaviour> live = LiveBehaviours();
			StartPending(live);
			foreach (MonoBehaviour mb in live) {
				if (mb.started && IsLive(mb)) {
					Send(mb, "Update");
				}
			}
			StepCoroutines(false);
			live = LiveBehaviours();
			StartPending(live);
			foreach (MonoBehaviour mb in live) {
				if (mb.started && IsLive(mb)) {
					Send(mb, "LateUpdate");
				}
			}
			StepCoroutines(true);
			foreach (Object o in destroyQueue.ToArray()) {
				DestroyNow(o);
			}
			destroyQueue.Clear();
		}

		/// <summary>Start for each live behaviour not yet started, before an update phase, as Unity does
		/// for one that became active during the frame.</summary>
		static void StartPending(List<MonoBehaviour> live) {
			foreach (MonoBehaviour mb in live) {
				if (!mb.started && IsLive(mb)) {
					mb.started = true;
					Send(mb, "Start");
				}
			}
		}

		static List<MonoBehaviour> LiveBehaviours() {
			return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		static bool IsLive(MonoBehaviour mb) {
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) {
				return;
			}
			if (o is GameObject go) {
				foreach (Transform child in go.transform) {
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray()) {
					if (c is MonoBehaviour mb && mb.awoken) {
						Send(mb, "OnDestroy");
					}
					c.destroyed = true;
				}
				go.transform.Attach(null);
				go.destroyed = true;
				objects.Remove(go);
				coroutines.RemoveAll(s => s.owner.gameObject == go);
			} else if (o is Component c) {
				if (c is MonoBehaviour mb && mb.awoken) {
					Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				coroutines.RemoveAll(s => s.owner == c);
			}
		}

		/// <summary>Each frame, trigger pairs whose bounds begin or cease to overlap are told.</summary>
		static void StepTriggers() {
			Collider[] colliders = objects.Where(o => !o.destroyed && o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && a.bounds.Intersects(b.bounds)) {
						now.Add((a, b));
					}
				}
			}
			foreach ((Collider a, Collider b) in now.Except(touching).ToArray()) {
				SendToObject(a.gameObject, "OnTriggerEnter", b);
				SendToObject(b.gameObject, "OnTriggerEnter", a);
			}
			foreach ((Collider a, Collider b) in touching.Except(now).ToArray()) {
				if (!a.destroyed && a.gameObject.activeInHierarchy) {
					SendToObject(a.gameObject, "OnTriggerExit", b);
				}
				if (!b.destroyed && b.gameObject.activeInHierarchy) {
					SendToObject(b.gameObject, "OnTriggerExit", a);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		/// <summary>A copy of an object and its children: serialized fields are copied, and references
		/// into the copied tree point at the copies, as Unity's Instantiate does.</summary>
		internal static GameObject Clone(GameObject original) {
			if (original.prefabBuilder != null) {
				return Build(original.prefabBuilder);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Build(() => CopyTree(original, null, map));
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) {
				tag = original.tag, blank = original.blank, fromScene = original.fromScene
			};
			copy.SetActive(original.activeSelf);
			copy.transform.Attach(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components.Skip(1)) {
				map[c] = copy.AddComponent(c.GetType());
			}
			foreach (Transform child in original.transform) {
				CopyTree(child.gameObject, copy.transform, map);
			}
			if (parent == null) {
				foreach (KeyValuePair<Object, Object> pair in map.ToArray()) {
					if (pair.Key is Component from && !(from is Transform)) {
						CopyFields(from, (Component)pair.Value, map);
					}
				}
			}
			return copy;
		}

		/// <summary>Copies what Unity's serializer keeps: for the game's (and NGUI's) components, its
		/// public and [SerializeField] fields of serializable types; for the engine's own, every field.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) {
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) {
						continue;
					}
					if (t.Namespace == null && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) {
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		/// <summary>Values, objects, arrays and lists of them, and [Serializable] classes; not
		/// dictionaries, delegates or other collections.</summary>
		static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (t.IsArray) {
				return Serializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return Serializable(t.GetGenericArguments()[0]);
			}
			if (t.Namespace == "UnityEngine") {
				return t.IsValueType;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		/// <summary>A copy as Unity's serializer makes one: references into the copied tree point at
		/// the copies; arrays, lists and [Serializable] class values are copied, not shared.</summary>
		static object CopyValue(object value, Dictionary<Object, Object> map) {
			switch (value) {
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array array:
					Array copiedArray = (Array)array.Clone();
					for (int i = 0; i < copiedArray.Length; i++) {
						copiedArray.SetValue(CopyValue(copiedArray.GetValue(i), map), i);
					}
					return copiedArray;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList copiedList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) {
						copiedList.Add(CopyValue(item, map));
					}
					return copiedList;
			}
			Type t = value.GetType();
			if (!t.IsClass || t == typeof(string) || !Serializable(t) || t.Namespace == "UnityEngine") {
				return value;
			}
			object copied = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) {
					f.SetValue(copied, CopyValue(f.GetValue(value), map));
				}
			}
			return copied;
		}
	}

	internal class CoroutineState {

		public MonoBehaviour owner;
		public IEnumerator routine;
		public string methodName;
		public object wait;
		public float resumeAt;
		public int startFrame = Time.frameCount;
		public bool done;
	}

	public sealed class Coroutine {

		internal CoroutineState state;
	}

	public class WaitForEndOfFrame {}

	public class WaitForSeconds {

		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
