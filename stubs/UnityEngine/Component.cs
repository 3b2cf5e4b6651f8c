// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour, with coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine {

	public class Component : Object {

		internal GameObject gameObjectRef;

		public GameObject gameObject {
			get { return gameObjectRef; }
		}

		public Transform transform {
			get { return gameObjectRef.transform; }
		}

		public override string name {
			get { return gameObjectRef.name; }
			set { gameObjectRef.name = value; }
		}

		public Collider collider {
			get { return GetComponent<Collider>(); }
		}

		/// <summary>Unity 4's shortcut to the object's Animation.</summary>
		public Animation animation {
			get { return GetComponent<Animation>(); }
		}

		public T GetComponent<T>() {
			return gameObjectRef.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObjectRef.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() {
			return gameObjectRef.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component {

		/// <summary>
		/// A plain field in this stub, so setting it sends no OnEnable or OnDisable message, unlike
		/// Unity's enabled property, which does for a MonoBehaviour.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {

		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) {
			Engine.coroutines.RemoveAll(c => c.owner == this && c.methodName == methodName);
		}
	}
}
