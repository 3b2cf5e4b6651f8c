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

	/// <summary>Reads a Baron element; baronID is required.</summary>
	public static BaronDef CreateFrom(XmlNode node)
	{
		BaronDef def = new BaronDef();
		XmlAttribute baronID = node.Attributes["baronID"];
		if (baronID == null)
		{
			throw new XmlException("MapSheet: <" + node.Name + "> has no baronID attribute");
		}
		def.baronID = baronID.Value;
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
