using System.Xml;

/// <summary>
/// What an agent is made of: health, speed and armour, and the timings of a trap. Each agent has its
/// own copy, which powers and the tutorial may change.
/// </summary>
public class Traits {

	public float health = 1f;
	/// <summary>Full health; healing stops there.</summary>
	public float baseHealth = 1f;
	/// <summary>Walking speed in units per second; baseSpeed is the sheet's.</summary>
	public float speed;
	public float baseSpeed;
	/// <summary>Percent of each hit's damage taken away (100 takes it all).</summary>
	public float armor;
	public float selfHealPerSec;
	public bool immuneToFall;
	public bool immuneToKnockback;
	/// <summary>A trap's seconds down (sack trap) and seconds of acting once triggered.</summary>
	public float staytime;
	public float actTime;

	public Traits Clone() {
		return (Traits)MemberwiseClone();
	}

	/// <summary>Reads a Traits element: health and speed also give baseHealth and baseSpeed.</summary>
	public static Traits CreateFrom(XmlNode node) {
		Traits traits = new Traits();
		traits.health = SheetXml.Float(node, "health", traits.health);
		traits.baseHealth = traits.health;
		traits.speed = SheetXml.Float(node, "speed", traits.speed);
		traits.baseSpeed = traits.speed;
		traits.armor = SheetXml.Float(node, "armor", traits.armor);
		traits.selfHealPerSec = SheetXml.Float(node, "selfHealPerSec", traits.selfHealPerSec);
		traits.immuneToFall = SheetXml.Bool(node, "immuneToFall", traits.immuneToFall);
		traits.immuneToKnockback = SheetXml.Bool(node, "immuneToKnockback", traits.immuneToKnockback);
		traits.staytime = SheetXml.Float(node, "staytime", traits.staytime);
		traits.actTime = SheetXml.Float(node, "actTime", traits.actTime);
		return traits;
	}
}
