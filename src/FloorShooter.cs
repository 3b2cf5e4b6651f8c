using UnityEngine;

/// <summary>
/// The defence of a rolling-fireball or crossbow floor: it fires at the nearest enemy on its floor
/// within its weapon's range whenever the weapon is ready, with the weapon of the floor's level. The
/// fireballs stop while the tutorial says so.
/// </summary>
public class FloorShooter : Trap {

	private Floor floor;
	private WeaponCard weapon;
	private float cooldownLeft;

	/// <summary>The floor's level is known once the tower has placed the floor.</summary>
	public override void Start() {
		floor = transform.parent.gameObject.GetComponent<Floor>();
		sheet.weapon.level = floor.level;
		sheet.weapon.Init();
		weapon = sheet.weapon.currentLevel;
	}

	void Update() {
		if (weapon == null) {
			return;
		}
		cooldownLeft -= Game.deltaTime;
		if (cooldownLeft > 0f) {
			return;
		}
		if (floor.kind == Floor.Kind.ROLLING_FIREBALL && TutorialControl.shared != null && TutorialControl.shared.fireballStopFire) {
			return;
		}
		NPC nearest = null;
		float nearestDistance = weapon.range;
		foreach (NPC enemy in floor.enemies) {
			float distance = Vector3.Distance(enemy.mytransform.position, mytransform.position);
			if (!enemy.isDead && distance <= nearestDistance) {
				nearest = enemy;
				nearestDistance = distance;
			}
		}
		if (nearest == null) {
			return;
		}
		cooldownLeft = weapon.cooldown;
		PlayAnimation("attack");
		if (sheet.projectileSpeed > 0f) {
			ProjectileFactory.factory.Fire(this, nearest, weapon, sheet.projectileSpeed);
		} else {
			weapon.FireAt(nearest, this);
		}
	}
}
