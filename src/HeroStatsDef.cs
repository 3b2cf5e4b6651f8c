using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A hero's upgradable stats, each a shop item sold on the heroes tab. Written as
/// &lt;Hero heroID="..."&gt; with one &lt;Item kind="..."/&gt; per stat (see HeroStatsSheet.xml).
/// </summary>
public class HeroStatsDef {

	public const string TagName = "Hero";

	/// <summary>The stats; a Kind's number is the stat item's kind (key of HeroStatsState.statStates).</summary>
	public enum Kind {
		HEALTH,
		DAMAGE,
		SPEED
	}

	/// <summary>The hero's prefab name (key of MapSheet.heroDefs).</summary>
	public string heroID = string.Empty;
	/// <summary>The stat items by kind, in the order the shop lists them.</summary>
	public SortedList<int, ShopItemDefinition> sortedItemDefs = new SortedList<int, ShopItemDefinition>();

	public static HeroStatsDef CreateFrom(XmlNode node) {
		HeroStatsDef def = new HeroStatsDef();
		def.heroID = SheetXml.String(node, "heroID", def.heroID);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == ShopItemDefinition.TagName) {
				ShopItemDefinition itemDef = ShopItemDefinition.CreateFrom(child, ShopItemSheetUtil.ShopType.HERO_STATS_SHOP);
				itemDef.heroID = def.heroID;
				def.sortedItemDefs[itemDef.kind] = itemDef;
			}
		}
		return def;
	}
}
