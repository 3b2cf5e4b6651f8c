using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's dragon above the tower: it circles the tower's axis and, told START, breathes fire
/// on every enemy of the tower, then cools down for its weapon's cooldown.
/// </summary>
public class Dragon : Agent {

	public enum State {
		IDLE,
		BREATHING,
	}

	/// <summary>Seconds a breath lasts.</summary>
	public float breathTime = 1f;

	private State state = State.IDLE;
	private float breathTimeLeft;
	private Timer cooldownTimer;
	private CircularDriver circularDriver;

	protected override void Init() {
		base.Init();
		circularDriver = new CircularDriver();
		circularDriver.SetAgent(this);
		driver = circularDriver;
	}

	public State getState() {
		return state;
	}

	void Update() {
		circularDriver.Move(traits.speed);
		circularDriver.LookAtCamera(true);
		if (cooldownTimer != null) {
			cooldownTimer.Update();
		}
		if (state == State.BREATHING) {
			breathTimeLeft -= Game.deltaTime;
			if (breathTimeLeft <= 0f) {
				state = State.IDLE;
			}
		}
	}

	/// <summary>START breathes and answers the cooldown Timer of the breath.</summary>
	public override object Receive(Message msg, object sender = null, params object[] args) {
		if (msg == Message.START) {
			Breathe();
			return cooldownTimer;
		}
		return base.Receive(msg, sender, args);
	}

	private void Breathe() {
		state = State.BREATHING;
		breathTimeLeft = breathTime;
		PlayAnimation("breath");
		PlayAnimation("idle");
		EventManager.manager.CameraShake(0.2f, breathTime);
		WeaponCard weapon = sheet.weapon.currentLevel;
		foreach (Character enemy in new List<Character>(Game.manager.enemies)) {
			enemy.TakeDamage(weapon.damage.physicalDmg, this);
		}
		cooldownTimer = new Timer();
		cooldownTimer.SetTime(weapon.cooldown);
	}
}
