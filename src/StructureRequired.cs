using System.Xml;

/// <summary>
/// A building a shop level needs before it can be bought: at least amount copies of the
/// structure named structureName (a MapSheet structure; MapState.structures holds how many the
/// player owns). Written as &lt;StructureRequired structureName="..." amount="..."/&gt;.
/// </summary>
public class StructureRequired {

	public const string TagName = "StructureRequired";

	/// <summary>Key of MapState.structures and MapSheet.structureDefs.</summary>
	public string structureName = string.Empty;
	/// <summary>How many must be owned.</summary>
	public int amount = 1;

	public static StructureRequired CreateFrom(XmlNode node) {
		StructureRequired required = new StructureRequired();
		required.structureName = SheetXml.String(node, "structureName", required.structureName);
		required.amount = SheetXml.Int(node, "amount", required.amount);
		return required;
	}
}
