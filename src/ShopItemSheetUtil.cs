using System;

/// <summary>
/// Helpers shared by the shop item sheets: which shop an item belongs to, the name of an item
/// kind (the key of ShopItemSheet.shopItemDefinitions), and its enum type.
/// </summary>
public class ShopItemSheetUtil {

	/// <summary>
	/// The shop an item is sold in: floors (towers tab), powers (powers tab, and the heroes'
	/// own powers on the heroes tab) and hero stats (heroes tab).
	/// </summary>
	public enum ShopType {
		POWER_SHOP,
		FLOOR_SHOP,
		HERO_STATS_SHOP
	}

	/// <summary>
	/// The enum name of an item kind: Floor.Kind for floors, PowerSheet.Kind for powers and
	/// HeroStatsDef.Kind for hero stats. Example: 30 in the power shop gives "FOOTMAN".
	/// </summary>
	public static string kindToString(int kind, ShopType shopType) {
		return Enum.GetName(kindType(shopType), kind);
	}

	/// <summary>The kind number of an enum name; the reverse of kindToString.</summary>
	public static int stringToKind(string kindName, ShopType shopType) {
		return (int)Enum.Parse(kindType(shopType), kindName);
	}

	static Type kindType(ShopType shopType) {
		switch (shopType) {
		case ShopType.FLOOR_SHOP:
			return typeof(Floor.Kind);
		case ShopType.POWER_SHOP:
			return typeof(PowerSheet.Kind);
		default:
			return typeof(HeroStatsDef.Kind);
		}
	}
}
