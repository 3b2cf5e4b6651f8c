using System;
using System.Xml;
using LitJson;

/// <summary>
/// A playable hero from MapSheet.xml, keyed by prefabName (which is also the hero id kept in
/// PlayerState.selectedHero and HeroItemDefinition.heroID). Written as &lt;Hero prefabName="..."
/// name="..." desc="..." iconName="..." defaultPowerKind="..."/&gt;.
/// </summary>
public class HeroDef
{
	[JsonIgnore]
	public const string TagName = "Hero";

	/// <summary>Key of MapSheet.heroDefs and the hero's id; the hero prefab's name.</summary>
	public string prefabName = string.Empty;
	/// <summary>Display name (the shop's hero name label).</summary>
	public string name = string.Empty;
	/// <summary>Display description (the shop's hero description label).</summary>
	public string desc = string.Empty;
	/// <summary>Icon suffix; the shop's hero tab shows sprite "nav_hero_" + iconName.</summary>
	public string iconName = string.Empty;
	/// <summary>The hero's own power: shown on the heroes tab, left out of the powers tab, and its name is the power sheet key.</summary>
	public PowerSheet.Kind defaultPowerKind;

	/// <summary>Reads a Hero element.</summary>
	public static HeroDef CreateFrom(XmlNode node)
	{
		HeroDef def = new HeroDef();
		def.prefabName = SheetXml.String(node, "prefabName", def.prefabName);
		def.name = SheetXml.String(node, "name", def.name);
		def.desc = SheetXml.String(node, "desc", def.desc);
		def.iconName = SheetXml.String(node, "iconName", def.iconName);
		def.defaultPowerKind = (PowerSheet.Kind)Enum.Parse(typeof(PowerSheet.Kind), SheetXml.String(node, "defaultPowerKind", def.defaultPowerKind.ToString()));
		return def;
	}

	/// <summary>Writes the element that CreateFrom reads.</summary>
	public void Save(XmlTextWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("prefabName", prefabName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("desc", desc);
		writer.WriteAttributeString("iconName", iconName);
		writer.WriteAttributeString("defaultPowerKind", defaultPowerKind.ToString());
		writer.WriteEndElement();
	}
}
