using UnityEngine;

/// <summary>
/// A point on the walking path that winds up the tower. Each floor holds its own run of waypoints;
/// next leads towards the roof and prev towards the ground, across floors once the tower has linked
/// them.
/// </summary>
public class Waypoint : MonoBehaviour {
	/// <summary>
	/// Set by the floor's builder and by the tower when it stacks floors; null at the path's ends.
	/// </summary>
	[HideInInspector]
	public Waypoint next;
	[HideInInspector]
	public Waypoint prev;
}
