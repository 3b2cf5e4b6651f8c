// Stand-in for NGUI's widgets: a widget keeps what is set (colour, alpha, depth, size); nothing is
// drawn. Its rectangle is width by height centred on its transform.
using UnityEngine;

public class UIWidget : UIRect {

	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public float aspectRatio = 1f;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public override float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>The rectangle in local coordinates: left, bottom, right, top.</summary>
	public Vector4 drawingDimensions {
		get { return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f); }
	}

	/// <summary>The rectangle's corners in world space.</summary>
	internal Vector3[] worldCorners {
		get {
			Vector4 d = drawingDimensions;
			return new[] {
				transform.TransformPoint(new Vector3(d.x, d.y, 0)),
				transform.TransformPoint(new Vector3(d.x, d.w, 0)),
				transform.TransformPoint(new Vector3(d.z, d.w, 0)),
				transform.TransformPoint(new Vector3(d.z, d.y, 0)),
			};
		}
	}

	/// <summary>The rectangle's bounds in the space of the given transform.</summary>
	public Bounds CalculateBounds(Transform relativeParent) {
		return NGUIMath.BoundsOf(worldCorners, relativeParent);
	}
}
