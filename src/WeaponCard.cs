/// <summary>
/// One level of a weapon: the damage of a hit, the seconds before the next one and how far it
/// reaches.
/// </summary>
public class WeaponCard {
	public Damage damage = new Damage();
	public float cooldown;
	/// <summary>
	/// Reach in world units.
	/// </summary>
	public float range;

	/// <summary>
	/// Hits the target at once; the target's armour and death are the target's own business.
	/// </summary>
	public void FireAt(Agent target, Agent shooter) {
		target.TakeDamage(damage.physicalDmg, shooter);
	}
}
