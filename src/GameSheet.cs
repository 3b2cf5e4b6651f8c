using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The battle's fixed numbers from GameSheet.xml: the summons' cooldowns and prices, the revive's
/// price and time, the ore a battle starts with, the early-wave bonus, the floor price rise and the
/// heroes' powers. Written as &lt;Game footmanCooldown="..." ...&gt;&lt;Power kind="..." .../&gt;&lt;/Game&gt;.
/// </summary>
public class GameSheet {

	/// <summary>Seconds before another footman can be summoned.</summary>
	public float footmanCooldown = 10f;
	/// <summary>Seconds before another mage defender can be summoned, and its ore price.</summary>
	public float mageCooldown = 20f;
	public int mageOreCost = 100;
	/// <summary>Seconds the revive menu waits for an answer.</summary>
	public float reviveCooldown = 5f;
	/// <summary>Gems of the first revive; each revive doubles it.</summary>
	public int reviveGemCost = 5;
	/// <summary>Ore in hand when a battle starts.</summary>
	public int startingOre = 100;
	/// <summary>Ore given for each second a wave is called before its countdown ends.</summary>
	public float earlyCallOrePerSecond = 2f;
	/// <summary>Ore a floor costs more for each floor the tower already has.</summary>
	public int floorPriceStep = 10;
	/// <summary>The battle powers by PowerSheet.Kind name; each hero copies the ones it uses.</summary>
	public Dictionary<string, Power> powers = new Dictionary<string, Power>();

	public static GameSheet CreateFrom(XmlNode node) {
		GameSheet sheet = new GameSheet();
		sheet.footmanCooldown = SheetXml.Float(node, "footmanCooldown", sheet.footmanCooldown);
		sheet.mageCooldown = SheetXml.Float(node, "mageCooldown", sheet.mageCooldown);
		sheet.mageOreCost = SheetXml.Int(node, "mageOreCost", sheet.mageOreCost);
		sheet.reviveCooldown = SheetXml.Float(node, "reviveCooldown", sheet.reviveCooldown);
		sheet.reviveGemCost = SheetXml.Int(node, "reviveGemCost", sheet.reviveGemCost);
		sheet.startingOre = SheetXml.Int(node, "startingOre", sheet.startingOre);
		sheet.earlyCallOrePerSecond = SheetXml.Float(node, "earlyCallOrePerSecond", sheet.earlyCallOrePerSecond);
		sheet.floorPriceStep = SheetXml.Int(node, "floorPriceStep", sheet.floorPriceStep);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Power") {
				Power power = Power.CreateFrom(child);
				sheet.powers[power.kind.ToString()] = power;
			}
		}
		return sheet;
	}

	/// <summary>Reads GameSheet.xml.</summary>
	public static GameSheet Load() {
		return CreateFrom(SheetXml.Root("GameSheet"));
	}
}
