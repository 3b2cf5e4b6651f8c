/// <summary>
/// What one atom can tell another through Receive.
/// </summary>
public enum Message {
	/// <summary>Hero: use the battle power of the kind given (PowerSheet.Kind).</summary>
	USE_POWER,
	/// <summary>Dragon: breathe; answers the cooldown Timer.</summary>
	START,
	/// <summary>Hero: block (true) or free (false) the player's input.</summary>
	BLOCK_INPUT,
	/// <summary>Agent: no walking for the seconds given.</summary>
	BLOCK_MOVEMENT,
	/// <summary>Agent: back to a fresh state, as when taken from a pool.</summary>
	RESET_FROM_POOL,
	/// <summary>Show the appearing animation.</summary>
	APPEAR,
	/// <summary>Agent: fight for the faction given (AgentSheet.Kind) for the seconds given, showing the effect given.</summary>
	CHANGE_FACTION,
	/// <summary>Agent: stand at the position given (Vector3), on the path's nearest waypoint.</summary>
	SET_POSITION,
	/// <summary>Agent: neither walk nor fight for the seconds given.</summary>
	STUN,
	/// <summary>Enemy: wait where it stands until told to go on.</summary>
	TUTORIAL_STOP_ENEMIES_ON_BOTTOM,
	/// <summary>Enemy: go on after TUTORIAL_STOP_ENEMIES_ON_BOTTOM.</summary>
	TUTORIAL_REACTIVATE_ENEMIES_ON_BOTTOM,
}
