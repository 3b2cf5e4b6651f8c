using UnityEngine;

/// <summary>
/// An enemy commander. The tutorial's Baron cannot be brought below a minimum health, and tells the
/// tutorial when he has reached the bottom of the tower.
/// </summary>
public class Baron : NPC {

	/// <summary>
	/// How far from where he comes on he has to walk to stand at the bottom of the tower; by then he
	/// is clear of the spawn point, so his army can follow him in.
	/// </summary>
	public float arrivalDistance = 1.5f;

	private float minimumHealth;
	private bool reachedTower;
	private bool started;
	private Vector3 comesOnAt;

	/// <summary>
	/// Hits can take health down to this value but no further.
	/// </summary>
	public void SetMinimumHealth(float health) {
		minimumHealth = health;
	}

	/// <summary>
	/// A hit that would go below the minimum is cut to what takes health exactly to it (the armour
	/// still takes its percent, as for every agent).
	/// </summary>
	public override void TakeDamage(float physicalDmg, Agent attacker) {
		float taken = Mathf.Max(0f, 100f - traits.armor) / 100f;
		if (taken > 0f && physicalDmg * taken > traits.health - minimumHealth) {
			physicalDmg = Mathf.Max(0f, traits.health - minimumHealth) / taken;
		}
		base.TakeDamage(physicalDmg, attacker);
	}

	/// <summary>
	/// Told once, when he has walked arrivalDistance from where he came on.
	/// </summary>
	protected override void Update() {
		if (!started) {
			started = true;
			comesOnAt = mytransform.position;
		}
		base.Update();
		if (reachedTower || isDead) {
			return;
		}
		if ((mytransform.position - comesOnAt).magnitude >= arrivalDistance) {
			reachedTower = true;
			EventManager.manager.BaronReachBottomOfTower(this);
		}
	}
}
