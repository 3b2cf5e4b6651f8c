/// <summary>An island as the map's state holds it: its definition and the tower the player meets there.</summary>
public class IslandState {

	public string name;
	public IslandDefinition myDefinition;
	public TowerDefinition myTower;

	public IslandState(IslandDefinition definition) {
		name = definition.name;
		myDefinition = definition;
	}
}
