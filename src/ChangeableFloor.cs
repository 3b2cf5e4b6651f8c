/// <summary>
/// Rules for floors the player may change into another kind of floor.
/// </summary>
public class ChangeableFloor {
	/// <summary>
	/// Set by the island 3 tutorial between its build and upgrade steps, so the floor's change icon
	/// is not offered while the player is being taught to upgrade.
	/// </summary>
	public static bool tutorialBlockChangeIconL6t2 = false;
}
