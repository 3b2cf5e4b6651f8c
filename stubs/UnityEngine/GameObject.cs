// Stand-in for the Unity engine's GameObject: components, activation and the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class GameObject : Object {

		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		/// <summary>Made by a scene or prefab builder: missing children and components are placeholders.</summary>
		internal bool fromScene;
		/// <summary>The prefab builder behind an object that Resources.Load gave.</summary>
		internal Func<GameObject> prefabBuilder;
		/// <summary>A placeholder: its missing components are added blank when asked for.</summary>
		internal bool blank;
		bool active = true;

		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) {
			this.name = name;
			fromScene = Engine.building > 0;
			Engine.objects.Add(this);
			components.Add(new Transform { gameObjectRef = this });
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) {
				return;
			}
			active = value;
			if (value) {
				Engine.AwakeTree(this);
			} else {
				Engine.StopCoroutinesIn(this);
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObjectRef = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>On a blank placeholder object a missing component is added blank.</summary>
		public Component GetComponent(Type type) {
			Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
			if (found == null && blank && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) {
				found = AddComponent(type);
			}
			return found;
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) {
				return;
			}
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform) {
				Collect(child.gameObject, found, includeInactive);
			}
		}

		/// <summary>Finds an active object by name, or by a path from a root.</summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) {
					continue;
				}
				if (!name.Contains("/")) {
					if (go.name == name) {
						return go;
					}
				} else if (go.transform.parent == null) {
					string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
					if (go.name == parts[0]) {
						Transform t = parts.Length > 1 ? go.transform.FindExisting(parts[1]) : go.transform;
						if (t != null && t.gameObject.activeInHierarchy) {
							return t.gameObject;
						}
					}
				}
			}
			return null;
		}
	}
}
