// Stand-in for NGUI's TweenPosition: the local position goes from `from` to `to` with the tween.
using UnityEngine;

public class TweenPosition : UITweener {

	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) {
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}
