using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Helpers shared by the shop item sheets: which shop an item belongs to, the name of an item
/// kind (the key of ShopItemSheet.shopItemDefinitions), and reading the sheets' XML attributes.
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

	/// <summary>The attribute's text, or the fallback when the element does not have it.</summary>
	public static string ReadString(XmlNode node, string attributeName, string fallback) {
		XmlAttribute attribute = node.Attributes[attributeName];
		return attribute != null ? attribute.Value : fallback;
	}

	public static int ReadInt(XmlNode node, string attributeName, int fallback) {
		XmlAttribute attribute = node.Attributes[attributeName];
		return attribute != null ? int.Parse(attribute.Value, CultureInfo.InvariantCulture) : fallback;
	}

	public static float ReadFloat(XmlNode node, string attributeName, float fallback) {
		XmlAttribute attribute = node.Attributes[attributeName];
		return attribute != null ? float.Parse(attribute.Value, CultureInfo.InvariantCulture) : fallback;
	}

	/// <summary>
	/// Reads the named Resources text file as an XML document; external entities are not
	/// fetched (as MapSheet.Load).
	/// </summary>
	public static XmlDocument LoadXml(string resourceName) {
		UnityEngine.TextAsset text = UnityEngine.Resources.Load(resourceName) as UnityEngine.TextAsset;
		XmlDocument reader = new XmlDocument();
		reader.XmlResolver = null;
		reader.LoadXml(text.text);
		return reader;
	}
}
