/// <summary>
/// What the island just conquered unlocked (HQ.center.justUnlockedItemData); the shop opens on
/// the matching tab when the player arrives.
/// </summary>
public class UnlockedItemData {

	public enum Kind {
		HERO,
		FLOOR,
		POWER,
		DRAGON
	}

	public Kind kind;
	/// <summary>The unlocked item's name (hero prefab name, or the shop item's name).</summary>
	public string name = string.Empty;

	public UnlockedItemData() {
	}

	public UnlockedItemData(Kind kind, string name) {
		this.kind = kind;
		this.name = name;
	}
}
