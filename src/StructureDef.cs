using System.Xml;

/// <summary>
/// A map structure (building) from MapSheet.xml, keyed by name; shop items may require one.
/// Written as &lt;Structure name="..."/&gt;.
/// </summary>
public class StructureDef
{
	private const string TagName = "Structure";

	/// <summary>Key of MapSheet.structureDefs; matched against StructureRequired.structureName and Location.structure.name.</summary>
	public string name = string.Empty;

	/// <summary>Reads a Structure element.</summary>
	public static StructureDef CreateFrom(XmlNode node)
	{
		StructureDef def = new StructureDef();
		def.name = SheetXml.String(node, "name", def.name);
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteEndElement();
	}
}
