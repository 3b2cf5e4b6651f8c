using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One level of a shop item: what it costs to reach it (gold or gems in the shop, ore in
/// battle), how long the upgrade takes, what it needs first, and how it looks and reads in the
/// shop. Written as a &lt;Level .../&gt; element of an item, with optional &lt;StructureRequired/&gt;,
/// &lt;DragonRequired/&gt; and &lt;Stat name="..." value="..."/&gt; children.
/// </summary>
public class ShopItemLevel {

	public const string TagName = "Level";

	/// <summary>Player level needed; -1 on the first level keeps the item out of the shop.</summary>
	public int playerLevelReq;
	/// <summary>Gold price in the shop; 0 when the level is sold for gems.</summary>
	public int costGold;
	/// <summary>Gem price in the shop; used when there is no gold price.</summary>
	public int costGems;
	/// <summary>Ore price in battle (a floor's upgrade, a footman's summon).</summary>
	public int costOre;
	/// <summary>Seconds the upgrade to this level takes once bought; 0 finishes at once.</summary>
	public float upgradeTime;
	/// <summary>Gold to skip the whole upgrade; the skip price falls as the upgrade runs.</summary>
	public int rushCost;
	public string iconName = string.Empty;
	public string description = string.Empty;
	/// <summary>Tells the player what to do to unlock the level (shown while a requirement is missing).</summary>
	public string hint = string.Empty;
	public List<StructureRequired> structuresRequired = new List<StructureRequired>();
	/// <summary>The dragon to breed first, or null.</summary>
	public DragonRequired dragonRequired;
	/// <summary>The level's stats, by display name, in sheet order (shown in the item's stat widgets).</summary>
	public Dictionary<string, string> stats = new Dictionary<string, string>();

	public static ShopItemLevel CreateFrom(XmlNode node) {
		ShopItemLevel level = new ShopItemLevel();
		level.playerLevelReq = SheetXml.Int(node, "playerLevelReq", level.playerLevelReq);
		level.costGold = SheetXml.Int(node, "costGold", level.costGold);
		level.costGems = SheetXml.Int(node, "costGems", level.costGems);
		level.costOre = SheetXml.Int(node, "costOre", level.costOre);
		level.upgradeTime = SheetXml.Float(node, "upgradeTime", level.upgradeTime);
		level.rushCost = SheetXml.Int(node, "rushCost", level.rushCost);
		level.iconName = SheetXml.String(node, "iconName", level.iconName);
		level.description = SheetXml.String(node, "description", level.description);
		level.hint = SheetXml.String(node, "hint", level.hint);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == StructureRequired.TagName) {
				level.structuresRequired.Add(StructureRequired.CreateFrom(child));
			}
			else if (child.Name == DragonRequired.TagName) {
				level.dragonRequired = DragonRequired.CreateFrom(child);
			}
			else if (child.Name == "Stat") {
				level.stats[SheetXml.String(child, "name", string.Empty)] = SheetXml.String(child, "value", string.Empty);
			}
		}
		return level;
	}
}
