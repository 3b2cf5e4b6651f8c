using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The definition of an agent (hero, enemy, ally, trap, dragon, base) from AgentSheet.xml, keyed by
/// name: which side it is on, its traits, its weapon and its effects. Written as
/// &lt;Agent name="..." kind="ENEMY|..." prefabName="..." ordering="..." oreReward="..." projectileSpeed="..."&gt;
/// &lt;Traits .../&gt;&lt;Weapon&gt;&lt;Level damage="..." cooldown="..." range="..."/&gt;...&lt;/Weapon&gt;
/// &lt;Effect occurance="..." prefabName="..." lifeTime="..."/&gt;&lt;/Agent&gt;.
/// </summary>
public class AgentSheet {

	/// <summary>What an agent is; several flags may hold at once.</summary>
	[Flags]
	public enum Kind {
		NONE = 0,
		PLAYER = 1,
		ENEMY = 2,
		ALLY = 4,
		ELUSIVE = 8,
		NON_SEDUCIBLE = 16,
		BASE = 32,
		TRAP = 64,
	}

	public string name = string.Empty;
	public Kind kind;
	/// <summary>Name of the agent's prefab under Resources "Agents/".</summary>
	public string prefabName = string.Empty;
	/// <summary>Rank among the enemies, weakest 0; Sheets.agentOrder is indexed by it. -1: not ranked.</summary>
	public int ordering = -1;
	/// <summary>Ore the player gets when it is killed.</summary>
	public int oreReward;
	/// <summary>Units per second of its shots; 0 hits at once.</summary>
	public float projectileSpeed;
	public Traits traits = new Traits();
	public WeaponSheet weapon = new WeaponSheet();
	public List<EffectSheet> effects = new List<EffectSheet>();

	/// <summary>A copy an agent can change freely: traits, weapon levels and effects are copied too.</summary>
	public AgentSheet Clone() {
		AgentSheet copy = (AgentSheet)MemberwiseClone();
		copy.traits = traits.Clone();
		copy.weapon = new WeaponSheet();
		copy.weapon.level = weapon.level;
		foreach (WeaponCard card in weapon.levels) {
			WeaponCard cardCopy = new WeaponCard();
			cardCopy.damage.physicalDmg = card.damage.physicalDmg;
			cardCopy.cooldown = card.cooldown;
			cardCopy.range = card.range;
			copy.weapon.levels.Add(cardCopy);
		}
		copy.effects = new List<EffectSheet>();
		foreach (EffectSheet effect in effects) {
			EffectSheet effectCopy = new EffectSheet();
			effectCopy.occurance = effect.occurance;
			effectCopy.prefabName = effect.prefabName;
			effectCopy.lifeTime = effect.lifeTime;
			copy.effects.Add(effectCopy);
		}
		return copy;
	}

	public static AgentSheet CreateFrom(XmlNode node) {
		AgentSheet sheet = new AgentSheet();
		sheet.name = SheetXml.String(node, "name", sheet.name);
		sheet.kind = (Kind)Enum.Parse(typeof(Kind), SheetXml.String(node, "kind", "NONE").Replace('|', ','));
		sheet.prefabName = SheetXml.String(node, "prefabName", sheet.name);
		sheet.ordering = SheetXml.Int(node, "ordering", sheet.ordering);
		sheet.oreReward = SheetXml.Int(node, "oreReward", sheet.oreReward);
		sheet.projectileSpeed = SheetXml.Float(node, "projectileSpeed", sheet.projectileSpeed);
		foreach (XmlNode child in node.ChildNodes) {
			if (child.Name == "Traits") {
				sheet.traits = Traits.CreateFrom(child);
			} else if (child.Name == "Weapon") {
				foreach (XmlNode level in child.ChildNodes) {
					if (level.Name != "Level") {
						continue;
					}
					WeaponCard card = new WeaponCard();
					card.damage.physicalDmg = SheetXml.Float(level, "damage", 0f);
					card.cooldown = SheetXml.Float(level, "cooldown", 1f);
					card.range = SheetXml.Float(level, "range", 1f);
					sheet.weapon.levels.Add(card);
				}
			} else if (child.Name == "Effect") {
				EffectSheet effect = new EffectSheet();
				effect.occurance = (EffectSheet.Occurance)Enum.Parse(typeof(EffectSheet.Occurance), SheetXml.String(child, "occurance", "ON_FIRE"));
				effect.prefabName = SheetXml.String(child, "prefabName", effect.prefabName);
				effect.lifeTime = SheetXml.Float(child, "lifeTime", effect.lifeTime);
				sheet.effects.Add(effect);
			}
		}
		return sheet;
	}

	/// <summary>
	/// Reads AgentSheet.xml into Sheets.agentSheets (by name) and Sheets.agentOrder (the ranked
	/// enemies, by ordering).
	/// </summary>
	public static void LoadAll() {
		Sheets.agentSheets.Clear();
		Sheets.agentOrder.Clear();
		foreach (XmlNode node in SheetXml.Root("AgentSheet").ChildNodes) {
			if (node.Name != "Agent") {
				continue;
			}
			AgentSheet sheet = CreateFrom(node);
			Sheets.agentSheets[sheet.name] = sheet;
			if (sheet.ordering >= 0) {
				Sheets.agentOrder.Add(sheet);
			}
		}
		Sheets.agentOrder.Sort(ByOrdering);
	}

	static int ByOrdering(AgentSheet a, AgentSheet b) {
		return a.ordering.CompareTo(b.ordering);
	}
}
