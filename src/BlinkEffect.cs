using UnityEngine;

/// <summary>
/// A short glow over a HUD button, to say it is ready: the glow shows and fades over duration
/// seconds (real time).
/// </summary>
public class BlinkEffect : MonoBehaviour {

	public UIWidget glow;
	public float duration = 0.6f;

	private float timeLeft;

	public void startEffect() {
		timeLeft = duration;
		glow.alpha = 1f;
		glow.gameObject.SetActive(true);
	}

	void Update() {
		if (timeLeft <= 0f) {
			return;
		}
		timeLeft -= RealTime.deltaTime;
		glow.alpha = Mathf.Clamp01(timeLeft / duration);
		if (timeLeft <= 0f) {
			glow.gameObject.SetActive(false);
		}
	}
}
