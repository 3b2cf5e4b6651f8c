using System.Xml;

/// <summary>
/// A dragon a shop level needs before it can be bought: the player must have bred the dragon
/// named dragonName (a MapSheet dragon; MapState.dragons holds the bred ones).
/// Written as &lt;DragonRequired dragonName="..."/&gt;.
/// </summary>
public class DragonRequired {

	public const string TagName = "DragonRequired";

	/// <summary>Matches BredDragon.name and DragonDef.name.</summary>
	public string dragonName = string.Empty;

	public static DragonRequired CreateFrom(XmlNode node) {
		DragonRequired required = new DragonRequired();
		required.dragonName = SheetXml.String(node, "dragonName", required.dragonName);
		return required;
	}
}
