using UnityEngine;

/// <summary>
/// The base on top of the tower that the enemies come for. Its health is the sheet's plus the
/// player's tower upgrades; each hit is told (baseHealthChanged), and its fall loses the level. On an
/// island that allows no damage to the base, the first hit is its fall.
/// </summary>
public class TowerBase : Agent {

	protected override void Init() {
		base.Init();
		traits.baseHealth += HQ.center.playerState.towerHPIncrease;
		traits.health = traits.baseHealth;
		Game.manager.theBase = this;
	}

	protected override void HealthChanged(float change) {
		EventManager.manager.BaseHealthChanged();
		if (!isDead && HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.NO_DAMAGE_TO_BASE) {
			traits.health = 0f;
			Die(null);
		}
	}

	protected override void Die(Agent killer) {
		if (isDead) {
			return;
		}
		base.Die(killer);
		EventManager.manager.LevelEnderReached();
	}
}
