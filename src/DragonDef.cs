using System.Globalization;
using System.Xml;

/// <summary>
/// A breedable dragon from MapSheet.xml, keyed by name (the name of its power item and of
/// BredDragon). Written as &lt;Dragon name="..." birthIslandName="..." prefabName="..."
/// powerIconName="..." numFreeBreaths="..." breathPriceGems="..."/&gt;.
/// </summary>
public class DragonDef
{
	private const string TagName = "Dragon";

	/// <summary>Key of MapSheet.dragonDefs; equals BredDragon.name and the dragon's power item name.</summary>
	public string name = string.Empty;
	/// <summary>Name of the island (Location) where the dragon is born; MapSheet.getDragon and the shop's lock label look it up.</summary>
	public string birthIslandName = string.Empty;
	/// <summary>Agent prefab base name; the battle dragon is created from prefabName + "_lvl" + power level.</summary>
	public string prefabName = string.Empty;
	/// <summary>Sprite of the breath power button; "_gray" is appended for the greyed-out button.</summary>
	public string powerIconName = string.Empty;
	/// <summary>Breaths per battle that cost nothing.</summary>
	public int numFreeBreaths;
	/// <summary>Gem price of each breath after the free ones.</summary>
	public int breathPriceGems;

	/// <summary>Reads a Dragon element.</summary>
	public static DragonDef CreateFrom(XmlNode node)
	{
		DragonDef def = new DragonDef();
		def.name = SheetXml.String(node, "name", def.name);
		def.birthIslandName = SheetXml.String(node, "birthIslandName", def.birthIslandName);
		def.prefabName = SheetXml.String(node, "prefabName", def.prefabName);
		def.powerIconName = SheetXml.String(node, "powerIconName", def.powerIconName);
		def.numFreeBreaths = SheetXml.Int(node, "numFreeBreaths", def.numFreeBreaths);
		def.breathPriceGems = SheetXml.Int(node, "breathPriceGems", def.breathPriceGems);
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("birthIslandName", birthIslandName);
		writer.WriteAttributeString("prefabName", prefabName);
		writer.WriteAttributeString("powerIconName", powerIconName);
		writer.WriteAttributeString("numFreeBreaths", numFreeBreaths.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("breathPriceGems", breathPriceGems.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}
}
