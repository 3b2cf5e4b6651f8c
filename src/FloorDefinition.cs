/// <summary>
/// A floor placed in an island's tower (TowerDefinition.floors): its kind and its level. The battle
/// adds one for each floor built and raises its level on an upgrade.
/// </summary>
public class FloorDefinition {

	public Floor.Kind kind;
	public int level = 1;
}
