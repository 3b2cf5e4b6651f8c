using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An agent that walks the tower's path and fights: it keeps the opponents within its weapon's
/// range as targets, strikes the nearest one whenever its weapon is ready, and walks on (with its
/// FloorDriver) while it has nobody to fight.
/// </summary>
public class Character : Agent {

	/// <summary>The card of the weapon's current level.</summary>
	[HideInInspector]
	public WeaponCard currentWeapon;

	/// <summary>The opponent being fought, if any.</summary>
	protected Agent currentTarget;
	protected float attackCooldownLeft;

	protected override void Init() {
		base.Init();
		driver = new FloorDriver();
		driver.mytransform = mytransform;
		currentWeapon = sheet.weapon.levels.Count > 0 ? sheet.weapon.currentLevel : null;
		JoinSide();
	}

	/// <summary>Enters Game's list of its side: enemies, or the player and allies.</summary>
	protected void JoinSide() {
		Game.manager.enemies.Remove(this);
		Game.manager.playerAndAllies.Remove(this);
		if (isDead) {
			return;
		}
		if (kind.isOfAgentKind(AgentSheet.Kind.ENEMY)) {
			Game.manager.enemies.Add(this);
		} else {
			Game.manager.playerAndAllies.Add(this);
		}
	}

	protected void LeaveSides() {
		Game.manager.enemies.Remove(this);
		Game.manager.playerAndAllies.Remove(this);
	}

	protected virtual void Update() {
		if (isDead) {
			return;
		}
		if (stunTimeLeft > 0f) {
			stunTimeLeft -= Game.deltaTime;
			return;
		}
		if (traits.selfHealPerSec > 0f && traits.health < traits.baseHealth) {
			float before = traits.health;
			traits.health = Mathf.Min(traits.baseHealth, traits.health + traits.selfHealPerSec * Game.deltaTime);
			if (traits.health != before) {
				HealthChanged(traits.health - before);
			}
		}
		FindTargets();
		Fight();
		if ((currentTarget == null || !StopsToFight) && !IsConstrained(AgentAction.Kind.Move)) {
			Walk();
		}
	}

	/// <summary>Whether an opponent in reach halts its walk.</summary>
	protected virtual bool StopsToFight {
		get { return true; }
	}

	/// <summary>The opponents it may fight: the player's side for an enemy, the enemies for the rest.</summary>
	protected virtual IEnumerable<Agent> Opponents() {
		if (kind.isOfAgentKind(AgentSheet.Kind.ENEMY)) {
			return Game.manager.playerAndAllies;
		}
		List<Agent> opponents = new List<Agent>();
		foreach (Character enemy in Game.manager.enemies) {
			opponents.Add(enemy);
		}
		return opponents;
	}

	/// <summary>The target list is the living opponents within weapon range; the nearest is fought.</summary>
	protected virtual void FindTargets() {
		currentTarget = null;
		if (currentWeapon == null) {
			return;
		}
		float nearest = float.MaxValue;
		foreach (Target target in targetList.targets.ToArray()) {
			if (target.agent == null || target.agent.isDead || !target.agent.gameObject.activeInHierarchy || Distance(target.agent) > currentWeapon.range) {
				targetList.Remove(target.agent);
			}
		}
		foreach (Agent opponent in Opponents()) {
			if (opponent == this || opponent.isDead || !opponent.gameObject.activeInHierarchy) {
				continue;
			}
			float distance = Distance(opponent);
			if (distance > currentWeapon.range) {
				continue;
			}
			if (!targetList.Contains(opponent)) {
				targetList.Add(opponent);
			}
			if (distance < nearest) {
				nearest = distance;
				currentTarget = opponent;
			}
		}
	}

	protected float Distance(Agent other) {
		return Vector3.Distance(mytransform.position, other.mytransform.position);
	}

	/// <summary>Strikes the current target each time the weapon's cooldown has run out.</summary>
	protected virtual void Fight() {
		if (attackCooldownLeft > 0f) {
			attackCooldownLeft -= Game.deltaTime;
		}
		if (currentTarget == null || IsConstrained(AgentAction.Kind.Attack) || attackCooldownLeft > 0f) {
			return;
		}
		attackCooldownLeft = currentWeapon.cooldown;
		PlayAnimation("attack");
		if (sheet.projectileSpeed > 0f) {
			ProjectileFactory.factory.Fire(this, currentTarget, currentWeapon, sheet.projectileSpeed);
		} else {
			currentWeapon.FireAt(currentTarget, this);
		}
	}

	/// <summary>One frame along the path.</summary>
	protected virtual void Walk() {
		driver.Drive(traits.speed);
	}

	/// <summary>Stands at the tower's waypoint nearest to the position, heading for it.</summary>
	protected void StandAt(Vector3 position) {
		mytransform.position = position;
		Waypoint nearest = Tower.sharedTower.NearestWaypoint(position);
		((FloorDriver)driver).SetHeading(nearest);
	}

	protected override void Die(Agent killer) {
		base.Die(killer);
		LeaveSides();
		currentTarget = null;
	}

	protected override void FactionChanged() {
		targetList.Clear();
		currentTarget = null;
		JoinSide();
	}

	protected override void ResetFromPool() {
		base.ResetFromPool();
		attackCooldownLeft = 0f;
		JoinSide();
	}

	public override object Receive(Message msg, object sender = null, params object[] args) {
		if (msg == Message.SET_POSITION) {
			StandAt((Vector3)args[0]);
			return null;
		}
		return base.Receive(msg, sender, args);
	}
}
