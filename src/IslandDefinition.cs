using System;
using System.Xml;

/// <summary>
/// One island of the map from MapSheet.xml, keyed by its name (the Location key, e.g.
/// "playerBase", "Island_2"). Written as &lt;IslandDefinition name="..." gameMode="..."/&gt;.
/// </summary>
public class IslandDefinition
{
	private const string TagName = "IslandDefinition";

	/// <summary>Key of MapSheet.islandDefinitions; equals the island's Location and MapIsland name.</summary>
	public string name = string.Empty;
	/// <summary>
	/// How the island's battle is won (InGameUI shows a timer for TIMED_VICTORY and
	/// "No damage allowed" for NO_DAMAGE_TO_BASE). Absent in the XML means the enum's first value.
	/// </summary>
	public Game.Mode gameMode;

	/// <summary>Reads an IslandDefinition element.</summary>
	public static IslandDefinition CreateFrom(XmlNode node)
	{
		IslandDefinition def = new IslandDefinition();
		def.name = SheetXml.String(node, "name", def.name);
		def.gameMode = (Game.Mode)Enum.Parse(typeof(Game.Mode), SheetXml.String(node, "gameMode", def.gameMode.ToString()));
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("gameMode", gameMode.ToString());
		writer.WriteEndElement();
	}
}
