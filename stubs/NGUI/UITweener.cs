// Stand-in for NGUI's UITweener: runs over its duration in scaled time (real time when
// ignoreTimeScale), forward or in reverse, then calls its onFinished handlers and stops.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {

	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float amount = 1f;

	/// <summary>Positive while playing forward, negative in reverse.</summary>
	public float amountPerDelta {
		get { return duration > 0 ? amount / duration : 1000f * amount; }
	}

	void Update() {
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		factor = Mathf.Clamp01(factor + amountPerDelta * delta);
		OnUpdate(factor);
		if ((amount > 0 && factor >= 1f) || (amount < 0 && factor <= 0f)) {
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>Applies the tween at a factor from 0 to 1.</summary>
	protected abstract void OnUpdate(float factor);

	public void Play(bool forward) {
		amount = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	/// <summary>Plays forward (NGUI's older form).</summary>
	public void Play() {
		Play(true);
	}

	public void PlayForward() {
		Play(true);
	}

	public void PlayReverse() {
		Play(false);
	}

	/// <summary>Turns the direction round (forward from the start) and plays on.</summary>
	public void Toggle() {
		amount = factor > 0f ? -amount : 1f;
		enabled = true;
	}

	public void ResetToBeginning() {
		factor = amount < 0 ? 1f : 0f;
		OnUpdate(factor);
	}
}
