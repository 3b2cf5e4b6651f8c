using System.Xml;

/// <summary>
/// A baron (enemy boss) from MapSheet.xml, keyed by baronID. Written as
/// &lt;Baron baronID="..."/&gt;.
/// </summary>
public class BaronDef
{
	private const string TagName = "Baron";

	/// <summary>Key of MapSheet.baronDefs; the baron's agent sheet name (e.g. "BaronNecroTutorial").</summary>
	public string baronID = string.Empty;

	/// <summary>Reads a Baron element.</summary>
	public static BaronDef CreateFrom(XmlNode node)
	{
		BaronDef def = new BaronDef();
		def.baronID = SheetXml.String(node, "baronID", def.baronID);
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("baronID", baronID);
		writer.WriteEndElement();
	}
}
