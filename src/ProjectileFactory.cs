using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the battle's shots and keeps them all: a shot put away is used again for the next one.
/// </summary>
public class ProjectileFactory : MonoBehaviour {

	public static ProjectileFactory factory;

	/// <summary>Every shot made, flying or put away; putting one away leaves the list as it is.</summary>
	[HideInInspector]
	public List<Projectile> existingProjectiles = new List<Projectile>();

	void Awake() {
		factory = this;
	}

	void OnDestroy() {
		if (factory == this) {
			factory = null;
		}
	}

	/// <summary>A shot from the shooter at the target, hitting with the weapon's card.</summary>
	public Projectile Fire(Agent shooter, Agent target, WeaponCard weapon, float speed) {
		Projectile projectile = null;
		foreach (Projectile existing in existingProjectiles) {
			if (!existing.gameObject.activeSelf) {
				projectile = existing;
				break;
			}
		}
		if (projectile == null) {
			GameObject go = new GameObject("Projectile");
			go.transform.parent = transform;
			projectile = go.AddComponent<Projectile>();
			existingProjectiles.Add(projectile);
		}
		projectile.transform.position = shooter.mytransform.position;
		projectile.shooter = shooter;
		projectile.target = target;
		projectile.weapon = weapon;
		projectile.speed = speed;
		projectile.gameObject.SetActive(true);
		return projectile;
	}
}
