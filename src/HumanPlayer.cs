using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero: the player moves him along the tower's path with the move zones at the bottom of the
/// screen (left walks up, right walks down, a few waypoints a touch), he fights the enemies in reach
/// while he stands still, and he uses the battle powers. His input can be blocked whole (BLOCK_INPUT)
/// or one way at a time (the tutorial's blockLeftInput / blockRightInput).
/// </summary>
public class HumanPlayer : Character {

	/// <summary>The tutorial holds one way of moving.</summary>
	public static bool blockRightInput;
	public static bool blockLeftInput;

	/// <summary>Waypoints walked for one touch of a move zone.</summary>
	public int stepWaypoints = 4;

	/// <summary>The move zones: this share of the screen's height at its bottom, split into a left and a right half.</summary>
	private const float MOVE_ZONE_HEIGHT = 0.25f;

	private bool inputBlocked;
	private Waypoint walkTarget;
	private Dictionary<PowerSheet.Kind, Power> powers = new Dictionary<PowerSheet.Kind, Power>();
	private Power runningPower;

	/// <summary>The sheet's hero with the stats HQ prepared for the battle, also after a revive.</summary>
	protected override void Init() {
		base.Init();
		if (HQ.center.battleHeroHealth > 0f) {
			sheet.traits.health = HQ.center.battleHeroHealth;
			sheet.traits.baseHealth = HQ.center.battleHeroHealth;
			sheet.traits.speed = sheet.traits.baseSpeed * HQ.center.battleHeroSpeed;
			sheet.traits.baseSpeed = sheet.traits.speed;
			currentWeapon.damage.physicalDmg = HQ.center.battleHeroDamage;
			traits = sheet.traits.Clone();
		}
	}

	/// <summary>The hero stands at the start (placed by Game) and does not walk until told.</summary>
	public override void Start() {
	}

	/// <summary>The left move zone: walk up the path.</summary>
	public void MoveLeft() {
		if (!inputBlocked && !blockLeftInput) {
			WalkSteps(EDirection.UP);
		}
	}

	/// <summary>The right move zone: walk down the path.</summary>
	public void MoveRight() {
		if (!inputBlocked && !blockRightInput) {
			WalkSteps(EDirection.DOWN);
		}
	}

	private void WalkSteps(EDirection direction) {
		if (isDead) {
			return;
		}
		Waypoint from = walkTarget != null ? walkTarget : Tower.sharedTower.NearestWaypoint(mytransform.position);
		Waypoint to = from;
		for (int i = 0; i < stepWaypoints; i++) {
			Waypoint following = direction == EDirection.UP ? to.next : to.prev;
			if (following == null) {
				break;
			}
			to = following;
		}
		walkTarget = to;
		FloorDriver floorDriver = (FloorDriver)driver;
		floorDriver.SetHeading(direction == EDirection.UP ? NextFrom(from, true) : NextFrom(from, false));
		floorDriver.SetDirection(direction);
	}

	private static Waypoint NextFrom(Waypoint from, bool up) {
		Waypoint following = up ? from.next : from.prev;
		return following != null ? following : from;
	}

	/// <summary>Walks while a touch's steps remain; fights only while standing.</summary>
	protected override void Update() {
		if (isDead) {
			return;
		}
		ReadMoveTouches();
		foreach (Power power in powers.Values) {
			power.Update();
		}
		if (runningPower != null) {
			EventManager.manager.MessageFillRate(1f - runningPower.cooldownPercent);
			if (runningPower.ready) {
				runningPower = null;
			}
		}
		base.Update();
	}

	/// <summary>A touch that begins in a move zone walks the hero that way.</summary>
	private void ReadMoveTouches() {
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began && touch.position.y < Screen.height * MOVE_ZONE_HEIGHT) {
				if (touch.position.x < Screen.width / 2f) {
					MoveLeft();
				} else {
					MoveRight();
				}
			}
		}
	}

	protected override void Fight() {
		if (walkTarget == null) {
			base.Fight();
		}
	}

	protected override void Walk() {
		if (walkTarget == null) {
			return;
		}
		Vector3 toTarget = walkTarget.transform.position - mytransform.position;
		if (toTarget.magnitude <= traits.speed * Game.deltaTime) {
			mytransform.position = walkTarget.transform.position;
			driver.state.targetWaypoint = walkTarget;
			driver.state.direction = EDirection.NONE;
			walkTarget = null;
			return;
		}
		driver.Drive(traits.speed);
	}

	/// <summary>Only the hero's own steps move him; an opponent in reach does not stop a walk.</summary>
	protected override bool StopsToFight {
		get { return false; }
	}

	/// <summary>The power of that kind, at the level the hero takes it into battle.</summary>
	public Power GetPower(PowerSheet.Kind powerKind) {
		Power power;
		if (!powers.TryGetValue(powerKind, out power)) {
			int level = 1;
			foreach (BattlePower battlePower in HQ.center.playerState.battlePowers) {
				if (battlePower.kind == powerKind) {
					level = battlePower.level;
				}
			}
			Power template;
			if (!Sheets.gameSheet.powers.TryGetValue(powerKind.ToString(), out template)) {
				template = new Power();
				template.kind = powerKind;
			}
			power = template.Clone(level);
			powers[powerKind] = power;
		}
		return power;
	}

	protected override void HealthChanged(float change) {
		EventManager.manager.PlayerHealthChanged(this, traits.health, change);
	}

	protected override void Die(Agent killer) {
		base.Die(killer);
		walkTarget = null;
		driver.state.direction = EDirection.NONE;
		EventManager.manager.PlayerKilled();
	}

	/// <summary>Back on his feet with full health, where he fell.</summary>
	public void Revive() {
		ResetFromPool();
		PlayAnimation("idle");
		EventManager.manager.PlayerHealthChanged(this, traits.health, traits.health);
	}

	public override object Receive(Message msg, object sender = null, params object[] args) {
		switch (msg) {
			case Message.BLOCK_INPUT:
				inputBlocked = (bool)args[0];
				return null;
			case Message.USE_POWER:
				if (!isDead) {
					Power power = GetPower((PowerSheet.Kind)args[0]);
					if (power.Use(this)) {
						PlayAnimation("power");
						runningPower = power;
						EventManager.manager.MessageFillIcon(power.kind.ToString());
						EventManager.manager.MessageFillRate(0f);
					}
				}
				return null;
		}
		return base.Receive(msg, sender, args);
	}
}
