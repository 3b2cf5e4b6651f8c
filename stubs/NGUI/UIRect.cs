// Stand-in for NGUI's UIRect: the base of widgets and panels. Anchors are stored and ignored:
// nothing is laid out, so a rectangle stays where its transform puts it.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {

	/// <summary>One side's anchor: the target and the offsets, kept as set.</summary>
	[System.Serializable]
	public class AnchorPoint {

		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() {}

		public AnchorPoint(float relative) {
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>The nearest rectangle above this one.</summary>
	public UIRect parent {
		get { return FindInParents<UIRect>(transform.parent); }
	}

	/// <summary>The UIRoot on this object or above it.</summary>
	public UIRoot root {
		get { return FindInParents<UIRoot>(transform); }
	}

	static T FindInParents<T>(Transform t) where T : Component {
		for (; t != null; t = t.parent) {
			T[] found = t.GetComponents<T>();
			if (found.Length > 0) {
				return found[0];
			}
		}
		return null;
	}

	/// <summary>Anchors all four sides to the object, with the whole of its rectangle.</summary>
	public void SetAnchor(GameObject go) {
		SetAnchor(go != null ? go.transform : null);
	}

	public void SetAnchor(Transform t) {
		leftAnchor.target = t;
		rightAnchor.target = t;
		topAnchor.target = t;
		bottomAnchor.target = t;
		ResetAnchors();
		UpdateAnchors();
	}

	/// <summary>Anchors are not laid out.</summary>
	public void ResetAnchors() {}

	/// <summary>Anchors are not laid out.</summary>
	public void UpdateAnchors() {}

	/// <summary>Anchors are not laid out.</summary>
	public void ParentHasChanged() {}

	/// <summary>Public in NGUI, and called by the game; anchors are not laid out, so nothing to do.</summary>
	public void Update() {}
}
