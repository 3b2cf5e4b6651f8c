using System.Collections;
using UnityEngine;

/// <summary>
/// A walker the game drives: enemies climb the tower's path towards the roof and hit the base when
/// they get there; allies walk down it. Either fights what comes within reach, an enemy is counted
/// on the floor it is on, and a fallen one gives its ore and leaves the battle.
/// </summary>
public class NPC : Character {

	/// <summary>Held in place by the tutorial: neither walks nor fights.</summary>
	private bool tutorialStopped;
	private Floor currentFloor;

	public override void Start() {
		if (driver.state.targetWaypoint == null) {
			StandAt(mytransform.position);
		}
		HeadForOwnSide();
	}

	/// <summary>Enemies walk up towards the roof, allies down.</summary>
	private void HeadForOwnSide() {
		((FloorDriver)driver).SetDirection(kind.isOfAgentKind(AgentSheet.Kind.ENEMY) ? EDirection.UP : EDirection.DOWN);
	}

	protected override void Update() {
		if (isDead || tutorialStopped) {
			return;
		}
		base.Update();
		UpdateFloor();
	}

	/// <summary>An enemy at the top of the path, with nobody else to fight, fights the base.</summary>
	protected override void FindTargets() {
		base.FindTargets();
		if (currentTarget == null && currentWeapon != null && kind.isOfAgentKind(AgentSheet.Kind.ENEMY) && AtTopOfPath()) {
			TowerBase towerBase = Game.manager.theBase;
			if (towerBase != null && !towerBase.isDead) {
				currentTarget = towerBase;
			}
		}
	}

	private bool AtTopOfPath() {
		Waypoint target = driver.state.targetWaypoint;
		return target != null && target.next == null && (target.transform.position - mytransform.position).magnitude < 0.01f;
	}

	/// <summary>Keeps the enemy in the enemies of the floor it stands on.</summary>
	private void UpdateFloor() {
		Floor floor = null;
		if (kind.isOfAgentKind(AgentSheet.Kind.ENEMY)) {
			int index = Tower.sharedTower.GetFloorIndexFromWorldPos(mytransform.position);
			if (index < Tower.sharedTower.floors.Count) {
				floor = Tower.sharedTower.floors[index];
			}
		}
		if (floor == currentFloor) {
			return;
		}
		if (currentFloor != null) {
			currentFloor.enemies.Remove(this);
		}
		currentFloor = floor;
		if (currentFloor != null) {
			currentFloor.enemies.Add(this);
		}
	}

	private void LeaveFloor() {
		if (currentFloor != null) {
			currentFloor.enemies.Remove(this);
			currentFloor = null;
		}
	}

	/// <summary>A fallen enemy pays its ore; any fallen walker leaves the battle after its death animation.</summary>
	protected override void Die(Agent killer) {
		bool wasEnemy = kind.isOfAgentKind(AgentSheet.Kind.ENEMY);
		base.Die(killer);
		LeaveFloor();
		if (wasEnemy) {
			Game.manager.AddOre(sheet.oreReward, Game.ResourceOrigin.ENEMY_KILLED);
		}
		StartCoroutine(Vanish());
	}

	private IEnumerator Vanish() {
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
	}

	protected override void FactionChanged() {
		base.FactionChanged();
		LeaveFloor();
		HeadForOwnSide();
	}

	protected override void ResetFromPool() {
		base.ResetFromPool();
		tutorialStopped = false;
	}

	public override object Receive(Message msg, object sender = null, params object[] args) {
		switch (msg) {
			case Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM:
				tutorialStopped = true;
				return null;
			case Message.TUTORIAL_REACTIVATE_ENEMIES_ON_BOTTOM:
				tutorialStopped = false;
				return null;
		}
		return base.Receive(msg, sender, args);
	}
}
