/// <summary>Which tutorials the player has started and finished. Saved with the game.</summary>
public class TutorialState {

	/// <summary>
	/// Every flag here is false until set, so a fresh state with no saved values counts every
	/// tutorial as neither started nor finished.
	/// </summary>
	public bool shopOpenTutorialStarted;
	public bool shopUpgradeTutorialStarted;
	/// <summary>
	/// Started and done are separate flags, so a tutorial can read as started but not yet done.
	/// </summary>
	public bool shopUpgradeTutorialDone;
	public bool mageUnlockOpenShopStarted;
	public bool mageUnlockOpenShopDone;
	public bool mageUnlockSelectStarted;
	public bool mageUnlockSelectDone;
	public bool floorSelectionTutorialDone;
	public bool lowHealthTutorialDone;
	public bool L1T1_finished;
	public bool L1T3_finished;
	public bool L1T6_finished;
	public bool L2T1_finished;
	public bool L3T1_finished;
	public bool L3T2_finished;
	public bool L6T3_finished;
	public bool L17T1_finished;
}
