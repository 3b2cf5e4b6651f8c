using System.Xml;

/// <summary>
/// Enemies of one sheet in a wave group: the agent sheet's name and how many. Written as
/// &lt;Spawn name="..." count="..."/&gt;.
/// </summary>
public class SpawnDef {

	/// <summary>Name of the enemy's sheet (Sheets.agentSheets).</summary>
	public string name = string.Empty;
	public int count = 1;

	public static SpawnDef CreateFrom(XmlNode node) {
		SpawnDef spawn = new SpawnDef();
		spawn.name = SheetXml.String(node, "name", spawn.name);
		spawn.count = SheetXml.Int(node, "count", spawn.count);
		return spawn;
	}
}
