// Stand-in for the Unity engine's Object: name, instance id, destruction and Unity's null.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {

		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;
		string objectName;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() {
			return id;
		}

		public override string ToString() {
			// This stub uses the type's short name, where Unity shows the full name, such as
			// UnityEngine.GameObject.
			return name + " (" + GetType().Name + ")";
		}

		public override int GetHashCode() {
			return id;
		}

		public override bool Equals(object other) {
			return this == other as Object;
		}

		/// <summary>A destroyed object compares equal to null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}

		/// <summary>Destroys at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			if (obj != null) {
				Engine.destroyQueue.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) {
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object original) {
			GameObject go = original as GameObject;
			// Unity's Instantiate also clones components and other assets, but this stub throws
			// for anything that is not a GameObject.
			if (go == null) {
				throw new ArgumentException("Instantiate takes a GameObject here");
			}
			return Engine.Clone(go);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject clone = (GameObject)Instantiate(original);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute {}
}
