using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One pack of the real-money store, keyed by its id, the TabTale.InAppType name of the store
/// product (e.g. "VideoCoins", "HandfulGems"). Written as &lt;RealMoneyItem id="..." name="..."
/// kind="..." iconName="..." description="..."&gt;&lt;Award kind="..." amount="..."/&gt;...&lt;/RealMoneyItem&gt;.
/// </summary>
public class RealMoneyItemDefinition {
	public const string TagName = "RealMoneyItem";

	/// <summary>The InAppType name of the product; the key of its sheet.</summary>
	public string id = string.Empty;
	/// <summary>Display name (the row's and the result panel's name label).</summary>
	public string name = string.Empty;
	/// <summary>0 = coins pack, 1 = gems pack, 2 and 3 = packs shown by their description.</summary>
	public int kind;
	/// <summary>Sprite of the row's icon.</summary>
	public string iconName = string.Empty;
	/// <summary>Shown in place of the reward amount for kinds 2 and 3.</summary>
	public string description = string.Empty;
	/// <summary>What buying the pack gives.</summary>
	public List<RealMoneyAward> Award = new List<RealMoneyAward>();

	/// <summary>The store's localized price, filled in when the row is shown; "" while unknown.</summary>
	public string price {
		get;
		set;
	}

	public RealMoneyItemDefinition() {
		price = string.Empty;
	}

	/// <summary>Reads a RealMoneyItem element and its Award children.</summary>
	public static RealMoneyItemDefinition CreateFrom(XmlNode node) {
		RealMoneyItemDefinition def = new RealMoneyItemDefinition();
		def.id = SheetXml.String(node, "id", def.id);
		def.name = SheetXml.String(node, "name", def.name);
		def.kind = SheetXml.Int(node, "kind", def.kind);
		def.iconName = SheetXml.String(node, "iconName", def.iconName);
		def.description = SheetXml.String(node, "description", def.description);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == RealMoneyAward.TagName) {
				def.Award.Add(RealMoneyAward.CreateFrom(child));
			}
		}
		return def;
	}

	/// <summary>A copy with its own awards, so that a sheet's clone can be changed on its own.</summary>
	public RealMoneyItemDefinition Clone() {
		RealMoneyItemDefinition def = new RealMoneyItemDefinition();
		def.id = id;
		def.name = name;
		def.kind = kind;
		def.iconName = iconName;
		def.description = description;
		def.price = price;
		foreach (RealMoneyAward award in Award) {
			def.Award.Add(award.Clone());
		}
		return def;
	}
}
