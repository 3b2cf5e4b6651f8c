using System.Collections.Generic;

/// <summary>The world: its locations, in map order from the player base, who holds them, and where the player may go.</summary>
public class Strategy {

	public List<Location> locations = new List<Location>();
	public Dictionary<string, Location> namedLocations = new Dictionary<string, Location>();
	public WorldState worldState = new WorldState();
	public PlayerStrategist playerStrategist;

	public Strategy(MapSheet mapSheet) {
		foreach (IslandDefinition island in mapSheet.islandDefinitions.Values) {
			Location location = new Location(island.name);
			locations.Add(location);
			namedLocations[island.name] = location;
		}
		playerStrategist = new PlayerStrategist(this);
	}
}
