using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One wave of an island's attack: its name (shown when it comes), the countdown before it, and its
/// groups. Written as &lt;Wave name="..." delay="..."&gt;&lt;Group .../&gt;...&lt;/Wave&gt;.
/// </summary>
public class Wave {

	public string name = string.Empty;
	/// <summary>Seconds counted down before the wave starts.</summary>
	public float delay = 10f;
	public List<WaveGroup> groups = new List<WaveGroup>();

	/// <summary>How many enemies the wave sends.</summary>
	public int EnemyCount {
		get {
			int count = 0;
			foreach (WaveGroup group in groups) {
				foreach (SpawnDef spawn in group.spawns) {
					count += spawn.count;
				}
			}
			return count;
		}
	}

	public static Wave CreateFrom(XmlNode node) {
		Wave wave = new Wave();
		wave.name = SheetXml.String(node, "name", wave.name);
		wave.delay = SheetXml.Float(node, "delay", wave.delay);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Group") {
				wave.groups.Add(WaveGroup.CreateFrom(child));
			}
		}
		return wave;
	}
}
