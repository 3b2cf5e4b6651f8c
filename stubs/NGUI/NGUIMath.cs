// Stand-in for NGUI's NGUIMath: the bounds of widgets in the space of a transform.
using System.Collections.Generic;
using UnityEngine;

public static class NGUIMath {

	/// <summary>The bounds of the enabled, active widgets below content (content included), in
	/// relativeTo's space; empty bounds at the origin when there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) {
		List<Vector3> corners = new List<Vector3>();
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>()) {
			if (w.enabled) {
				corners.AddRange(w.worldCorners);
			}
		}
		return corners.Count == 0 ? new Bounds(Vector3.zero, Vector3.zero) : BoundsOf(corners.ToArray(), relativeTo);
	}

	/// <summary>The bounds of world points in the space of a transform.</summary>
	internal static Bounds BoundsOf(Vector3[] worldPoints, Transform relativeTo) {
		Vector3 min = relativeTo.InverseTransformPoint(worldPoints[0]);
		Vector3 max = min;
		foreach (Vector3 world in worldPoints) {
			Vector3 p = relativeTo.InverseTransformPoint(world);
			min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
		}
		Bounds bounds = new Bounds();
		bounds.SetMinMax(min, max);
		return bounds;
	}
}
