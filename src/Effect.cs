using UnityEngine;

/// <summary>
/// A running effect made by EffectFactory. It rides on its target and removes itself when its sheet's
/// lifetime is up.
/// </summary>
public class Effect : Atom {
	[HideInInspector]
	public EffectSheet sheet;
	[HideInInspector]
	public Agent source;
	[HideInInspector]
	public Agent target;

	private float timeLeft;
	private bool timed;

	/// <summary>
	/// The lifetime is read when the effect starts, so a later change to the shared sheet does not
	/// alter a running effect.
	/// </summary>
	public void Begin(EffectSheet effectSheet, Agent effectSource, Agent effectTarget) {
		sheet = effectSheet;
		source = effectSource;
		target = effectTarget;
		timeLeft = sheet.lifeTime;
		timed = timeLeft > 0f;
	}

	void Update() {
		if (!timed) {
			return;
		}
		timeLeft -= Game.deltaTime;
		if (timeLeft <= 0f) {
			Destroy(gameObject);
		}
	}
}
