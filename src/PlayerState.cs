using System.Collections.Generic;

/// <summary>
/// The player's own choices and whereabouts: the zeppelin's island, the hero, and the floors and
/// powers taken into battle. Saved with the game.
/// </summary>
public class PlayerState {

	public string zeppelinIslandName = string.Empty;
	public string selectedHero = string.Empty;
	public bool skipAds;
	public int towerHPIncrease;
	public bool preBattleSelectionsResetDone;
	public bool PlayerIsInTutorialLevel;
	/// <summary>The day ("yyyy-MM-dd") the daily reward was last given or its count began.</summary>
	public string lastDailyRewardDay = string.Empty;
	/// <summary>The player has rated the game, so the rate-us popup is not shown again.</summary>
	public bool rateUsDone;

	/// <summary>The floors and powers picked on the battle screen.</summary>
	public List<BattleFloor> selectedFloors = new List<BattleFloor>();
	public List<BattlePower> selectedPowers = new List<BattlePower>();

	/// <summary>The floors, powers and dragon of the battle being fought.</summary>
	public List<BattleFloor> battleFloors = new List<BattleFloor>();
	public List<BattlePower> battlePowers = new List<BattlePower>();
	public BredDragon battleDragon;
}
