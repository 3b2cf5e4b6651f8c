using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A floor of the tower, made from its kind's prefab: a run of waypoints that winds once round the
/// tower as it rises one floor, the traps and agents the floor holds, and the enemies walking on it
/// now. The tower stacks floors bottom first and links their paths.
/// </summary>
public class Floor : Atom {

	/// <summary>The buildable floors; the int is the floor's shop kind.</summary>
	public enum Kind {
		ROLLING_FIREBALL = 0,
		CROSSBOW = 1,
		SACK_TRAP = 2,
		SEDUCER = 3,
		SACRIFICIAL = 4,
	}

	public Kind kind;
	/// <summary>The floor's path, from its lowest point to its highest.</summary>
	public Waypoint[] waypoints;
	/// <summary>Upgrade level of the floor, 1-based.</summary>
	[HideInInspector]
	public int level = 1;
	/// <summary>An ally the floor keeps and may release (the sacrificial floor's demon).</summary>
	[HideInInspector]
	public Agent joinedAlly;
	/// <summary>The enemies standing on the floor now.</summary>
	[HideInInspector]
	public List<NPC> enemies = new List<NPC>();

	/// <summary>The floor goes live in the tower: every agent it holds is switched on.</summary>
	public virtual void ActivateAll() {
		foreach (Agent agent in GetComponentsInChildren<Agent>(true)) {
			agent.gameObject.SetActive(true);
		}
	}
}
