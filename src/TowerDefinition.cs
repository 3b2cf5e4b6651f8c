using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// A tower layout from MapSheet.xml: a named, ordered list of placed floors, bottom floor first.
/// Written as &lt;Tower name="..."&gt;&lt;Floor kind="..." level="..."/&gt;...&lt;/Tower&gt;.
/// </summary>
public class TowerDefinition
{
	private const string TagName = "Tower";
	private const string FloorTagName = "Floor";

	/// <summary>Key of MapSheet.mapDefinitions.</summary>
	public string name = string.Empty;
	/// <summary>The placed floors, indexed by floor number (the hero's floor index in InGameUI).</summary>
	public List<FloorDefinition> floors = new List<FloorDefinition>();

	/// <summary>
	/// Reads a Tower element: its name, and each Floor child's kind (a Floor.Kind name) and
	/// level (1 when absent).
	/// </summary>
	public static TowerDefinition CreateFrom(XmlNode node)
	{
		TowerDefinition def = new TowerDefinition();
		def.name = SheetXml.String(node, "name", def.name);
		foreach (XmlNode child in node.ChildNodes)
		{
			if (child.Name != FloorTagName)
			{
				continue;
			}
			FloorDefinition floor = new FloorDefinition();
			floor.kind = (Floor.Kind)Enum.Parse(typeof(Floor.Kind), SheetXml.String(child, "kind", string.Empty));
			floor.level = SheetXml.Int(child, "level", 1);
			def.floors.Add(floor);
		}
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		foreach (FloorDefinition floor in floors)
		{
			writer.WriteStartElement(FloorTagName);
			writer.WriteAttributeString("kind", floor.kind.ToString());
			writer.WriteAttributeString("level", floor.level.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
}
