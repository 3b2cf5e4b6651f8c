/// <summary>A pending "new" marker on the shop: its kind, the item and the hero it is for.</summary>
public class Alert {

	public enum Kind { NONE, STATS, FLOOR, POWER, RM_STORE, GUIDE_BOOK, HERO_UNLOCKED, MAP }

	public Kind kind;
	public string itemName;
	public string heroPrefabName;

	public Alert(Kind kind, string itemName, string heroPrefabName) {
		this.kind = kind;
		this.itemName = itemName;
		this.heroPrefabName = heroPrefabName;
	}
}
