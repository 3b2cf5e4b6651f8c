using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Every hero's stat items, loaded from Resources/HeroStatsSheet.xml the way MapSheet.Load
/// reads MapSheet.xml.
/// </summary>
public class HeroStatsSheet {

	/// <summary>By hero prefab name.</summary>
	public Dictionary<string, HeroStatsDef> heroStatsDefs = new Dictionary<string, HeroStatsDef>();

	public void Load() {
		heroStatsDefs.Clear();
		foreach (XmlNode node in SheetXml.Root("HeroStatsSheet").ChildNodes) {
			if (node.Name == HeroStatsDef.TagName) {
				HeroStatsDef def = HeroStatsDef.CreateFrom(node);
				heroStatsDefs[def.heroID] = def;
			}
		}
	}
}
