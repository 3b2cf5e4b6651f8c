using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The waves an island sends, from WaveSheet.xml, keyed by the island's name. Written as
/// &lt;WaveSet island="..."&gt;&lt;Wave .../&gt;...&lt;/WaveSet&gt;.
/// </summary>
public class WaveSet {

	public string island = string.Empty;
	public List<Wave> waves = new List<Wave>();

	public static WaveSet CreateFrom(XmlNode node) {
		WaveSet waveSet = new WaveSet();
		waveSet.island = SheetXml.String(node, "island", waveSet.island);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Wave") {
				waveSet.waves.Add(Wave.CreateFrom(child));
			}
		}
		return waveSet;
	}

	/// <summary>Reads WaveSheet.xml into Sheets.waveSets.</summary>
	public static void LoadAll() {
		Sheets.waveSets.Clear();
		foreach (XmlNode node in SheetXml.Root("WaveSheet").ChildNodes) {
			if (node.Name == "WaveSet") {
				WaveSet waveSet = CreateFrom(node);
				Sheets.waveSets[waveSet.island] = waveSet;
			}
		}
	}
}
