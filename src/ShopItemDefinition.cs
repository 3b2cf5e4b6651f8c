using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An item of the upgrade shop (a floor, a power or a hero stat) and its levels. Written as
/// &lt;Item kind="..." name="..." [heroID="..."] [startLevel="..."]&gt; with one &lt;Level/&gt; per level.
/// </summary>
public class ShopItemDefinition {

	public const string TagName = "Item";

	/// <summary>The item's id: a Floor.Kind, PowerSheet.Kind or HeroStatsDef.Kind as int.</summary>
	public int kind;
	/// <summary>Display name; also the name alerts and dragons refer to the item by.</summary>
	public string name = string.Empty;
	/// <summary>The hero (prefab name) a hero stat or a hero's own power belongs to; empty otherwise.</summary>
	public string heroID = string.Empty;
	public ShopItemSheetUtil.ShopType shopType;
	/// <summary>The level a new player starts with (0: not owned).</summary>
	public int startLevel;
	/// <summary>levels[0] is level 1.</summary>
	public List<ShopItemLevel> levels = new List<ShopItemLevel>();

	/// <summary>The highest level (1 to 5, one level-bar segment each).</summary>
	public int numLevels {
		get { return levels.Count; }
	}

	/// <summary>Reads an Item element; kind is the enum name of the shop type's kind.</summary>
	public static ShopItemDefinition CreateFrom(XmlNode node, ShopItemSheetUtil.ShopType shopType) {
		ShopItemDefinition def = new ShopItemDefinition();
		def.shopType = shopType;
		string kind = SheetXml.String(node, "kind", string.Empty);
		def.kind = ShopItemSheetUtil.stringToKind(kind, shopType);
		def.name = SheetXml.String(node, "name", kind);
		def.heroID = SheetXml.String(node, "heroID", def.heroID);
		def.startLevel = SheetXml.Int(node, "startLevel", def.startLevel);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == ShopItemLevel.TagName) {
				def.levels.Add(ShopItemLevel.CreateFrom(child));
			}
		}
		return def;
	}
}
