using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A group of a wave: it starts delay seconds into the wave and sends its enemies one every interval
/// seconds, in the order given. Written as &lt;Group delay="..." interval="..."&gt;&lt;Spawn .../&gt;...&lt;/Group&gt;.
/// </summary>
public class WaveGroup {

	public float delay;
	public float interval = 1f;
	public List<SpawnDef> spawns = new List<SpawnDef>();

	public static WaveGroup CreateFrom(XmlNode node) {
		WaveGroup group = new WaveGroup();
		group.delay = SheetXml.Float(node, "delay", group.delay);
		group.interval = SheetXml.Float(node, "interval", group.interval);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Spawn") {
				group.spawns.Add(SpawnDef.CreateFrom(child));
			}
		}
		return group;
	}
}
