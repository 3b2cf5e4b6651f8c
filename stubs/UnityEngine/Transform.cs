// Stand-in for the Unity engine's Transform: the hierarchy, paths and local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Only the parent setter keeps the world placement, and it leaves localScale unchanged, unlike
	/// Unity, which also keeps the world scale.
	/// </summary>
	public class Transform : Component, IEnumerable {

		internal readonly List<Transform> children = new List<Transform>();
		Transform parentRef;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentRef; }
			set {
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				parentRef?.children.Remove(this);
				parentRef = value;
				parentRef?.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				if (value != null) {
					Engine.AwakeTree(gameObject);
				}
			}
		}

		/// <summary>Attaches under a parent keeping the local placement, as a scene does.</summary>
		internal void Attach(Transform newParent) {
			parentRef?.children.Remove(this);
			parentRef = newParent;
			parentRef?.children.Add(this);
		}

		public Transform root {
			get { return parentRef == null ? this : parentRef.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		/// <summary>Finds a child by a path of names; below a scene object a missing one is a blank placeholder.</summary>
		public Transform Find(string path) {
			Transform found = FindExisting(path);
			// A missing path below a scene object yields placeholders here, unlike Unity, which
			// returns null.
			if (found == null && gameObject.fromScene) {
				Transform t = this;
				foreach (string part in path.Split('/')) {
					t = t.FindExisting(part) ?? Engine.Placeholder(part, t);
				}
				found = t;
			}
			return found;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}

		internal Transform FindExisting(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children) {
					if (child.name == part && !child.destroyed) {
						next = child;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public Vector3 lossyScale {
			get { return parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
			set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 point) {
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
	}
}
