using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A hero's battle power: a blast that hurts every enemy within its radius of the hero, then
/// cools down. Written in GameSheet.xml as &lt;Power kind="..." cooldown="..." damage="..." radius="..."/&gt;,
/// with a &lt;Level damage="..."/&gt; for each level when the damage changes with the level.
/// </summary>
public class Power {

	public PowerSheet.Kind kind;
	public float cooldown = 10f;
	public float damage = 10f;
	public float radius = 5f;
	public int level = 1;
	/// <summary>The damage of each level from 1 on; a level past the last has the last one's.</summary>
	public List<float> levelDamage = new List<float>();

	private float cooldownLeft;

	/// <summary>Part of the cooldown still to run: 1 just after a use, 0 when ready.</summary>
	public float cooldownPercent {
		get { return cooldown > 0f ? cooldownLeft / cooldown : 0f; }
	}

	public bool ready {
		get { return cooldownLeft <= 0f; }
	}

	/// <summary>A copy for a hero, at the given level.</summary>
	public Power Clone(int powerLevel) {
		Power copy = (Power)MemberwiseClone();
		copy.level = Math.Max(1, powerLevel);
		if (levelDamage.Count > 0) {
			copy.damage = levelDamage[Math.Min(copy.level, levelDamage.Count) - 1];
		}
		copy.cooldownLeft = 0f;
		return copy;
	}

	/// <summary>Hurts the enemies in reach of the user and starts the cooldown; false while cooling down.</summary>
	public bool Use(Agent user) {
		if (!ready) {
			return false;
		}
		cooldownLeft = cooldown;
		Vector3 center = user.mytransform.position;
		foreach (Character enemy in new List<Character>(Game.manager.enemies)) {
			if (!enemy.isDead && Vector3.Distance(enemy.mytransform.position, center) <= radius) {
				enemy.TakeDamage(damage, user);
			}
		}
		return true;
	}

	/// <summary>Runs the cooldown on game time.</summary>
	public void Update() {
		if (cooldownLeft > 0f) {
			cooldownLeft = Mathf.Max(0f, cooldownLeft - Game.deltaTime);
		}
	}

	public static Power CreateFrom(XmlNode node) {
		Power power = new Power();
		power.kind = (PowerSheet.Kind)Enum.Parse(typeof(PowerSheet.Kind), SheetXml.String(node, "kind", string.Empty));
		power.cooldown = SheetXml.Float(node, "cooldown", power.cooldown);
		power.damage = SheetXml.Float(node, "damage", power.damage);
		power.radius = SheetXml.Float(node, "radius", power.radius);
		foreach (XmlNode level in node.ChildNodes) {
			if (level.Name == "Level") {
				power.levelDamage.Add(SheetXml.Float(level, "damage", power.damage));
			}
		}
		return power;
	}
}
