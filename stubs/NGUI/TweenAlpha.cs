// Stand-in for NGUI's TweenAlpha: the alpha of the widget or panel on the object (else the first
// one below it) goes from `from` to `to` with the tween.
using UnityEngine;

public class TweenAlpha : UITweener {

	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor) {
		UIRect rect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
		if (rect != null) {
			rect.alpha = from * (1f - factor) + to * factor;
		}
	}
}
