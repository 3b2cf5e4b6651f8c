using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One sheet of real-money packs (coins, gems, heroes or boosters) read from its file in
/// Resources, e.g. Resources/RealCoinsItemSheet.xml, keyed by pack id in the file's order.
/// </summary>
public class RealMoneyItemSheet {

	/// <summary>The packs by id (their InAppType names), in the order the store lists them.</summary>
	public Dictionary<string, RealMoneyItemDefinition> realMoneyItemDefinitions = new Dictionary<string, RealMoneyItemDefinition>();

	/// <summary>The name of the file under Resources, without extension.</summary>
	string resourceName;

	public RealMoneyItemSheet(string resourceName) {
		this.resourceName = resourceName;
	}

	/// <summary>Reads the sheet's file the way MapSheet.Load reads MapSheet.xml.</summary>
	public void Load() {
		realMoneyItemDefinitions.Clear();

		foreach (XmlNode node in SheetXml.Root(resourceName).ChildNodes) {
			if (node.Name == RealMoneyItemDefinition.TagName) {
				RealMoneyItemDefinition def = RealMoneyItemDefinition.CreateFrom(node);
				realMoneyItemDefinitions[def.id] = def;
			}
		}
	}

	/// <summary>A copy of the packs, each one copied, in the same order.</summary>
	public Dictionary<string, RealMoneyItemDefinition> Clone() {
		Dictionary<string, RealMoneyItemDefinition> clone = new Dictionary<string, RealMoneyItemDefinition>();
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realMoneyItemDefinitions) {
			clone[pair.Key] = pair.Value.Clone();
		}
		return clone;
	}

	/// <summary>Every pack of the given sheets in one list (the store's "all items"), first sheet first.</summary>
	public static Dictionary<string, RealMoneyItemDefinition> AllItems(params RealMoneyItemSheet[] sheets) {
		Dictionary<string, RealMoneyItemDefinition> all = new Dictionary<string, RealMoneyItemDefinition>();
		foreach (RealMoneyItemSheet sheet in sheets) {
			foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in sheet.realMoneyItemDefinitions) {
				all[pair.Key] = pair.Value;
			}
		}
		return all;
	}
}
