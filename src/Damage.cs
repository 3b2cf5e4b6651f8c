/// <summary>
/// What one hit of a weapon deals.
/// </summary>
public class Damage {
	public float physicalDmg;
}
