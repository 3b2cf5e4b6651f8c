/// <summary>
/// What the pre-battle popup shows of an island; MapIsland.fillPrePrePopupDef makes it.
/// </summary>
public class PrePrePopupDef {

	public string islandName = string.Empty;

	/// <summary>
	/// The number on the island's banner.
	/// </summary>
	public string islandNumber = string.Empty;

	/// <summary>
	/// True when the player holds the island.
	/// </summary>
	public bool conquered;

	/// <summary>
	/// The strongest enemy of the island's waves.
	/// </summary>
	public AgentSheet strongestOpponent;

	/// <summary>
	/// The dragon born on the island, or null.
	/// </summary>
	public DragonDef dragon;
}
