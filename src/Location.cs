using UnityEngine;

/// <summary>A place of the world: an island, its object on the map, and the structure built on it.</summary>
public class Location {

	public string name;
	public GameObject mapIsland;
	public StructureDef structure;

	public Location(string name) {
		this.name = name;
	}
}
