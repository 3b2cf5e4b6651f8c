/*
 * Reports level attempts, chosen powers and floors, abandoned levels, shop tutorial steps and
 * upgrades to GameAnalytics as design events whose parts are joined by colons. The level events
 * share one key, the world ID and the banner's island number, read from HQ.center on every call.
 */
using GameAnalyticsSDK;

/// <summary>The game's analytics design events, named by the world and the level being played.</summary>
public class GameAnalyticsEvents {

	public string getWorldID() {
		return "Map1";
	}

	/// <summary>The banner's island number, zero-padded to three digits: "level_007".</summary>
	public string formatedLevelID() {
		return "level_" + HQ.center.islandNumberOnTheBanner.ToString().PadLeft(3, '0');
	}

	/// <summary>
	/// Rebuilt on each read, so it follows the island being attacked; banner island 7 gives
	/// "Map1:level_007".
	/// </summary>
	string level {
		get { return getWorldID() + ":" + formatedLevelID(); }
	}

	public void incLevelAttempts() {
		GameAnalytics.NewDesignEvent("level_attempt:" + level);
	}

	public void levelPowersChosen() {
		// One event per battle power, each with its kind and level after the level key, so an
		// empty list sends nothing.
		foreach (BattlePower power in HQ.center.playerState.battlePowers) {
			GameAnalytics.NewDesignEvent("level_power:" + level + ":" + power.kind + ":" + power.level);
		}
	}

	public void levelFloorsChosen() {
		foreach (BattleFloor floor in HQ.center.playerState.battleFloors) {
			GameAnalytics.NewDesignEvent("level_floor:" + level + ":" + floor.kind + ":" + floor.level);
		}
	}

	public void levelAbandoned() {
		GameAnalytics.NewDesignEvent("level_abandoned:" + level);
	}

	public void tutorialShopStep1() {
		GameAnalytics.NewDesignEvent("tutorial_shop:step_1");
	}

	public void tutorialShopStep2() {
		GameAnalytics.NewDesignEvent("tutorial_shop:step_2");
	}

	public void heroStatUpgradeLevel(string hero, string stat, int newLevel) {
		GameAnalytics.NewDesignEvent("upgrade_hero:" + hero + ":" + stat + ":" + newLevel);
	}

	public void powersUpgradeLevel(string power, int newLevel) {
		GameAnalytics.NewDesignEvent("upgrade_power:" + power + ":" + newLevel);
	}

	public void floorsUpgradeLevel(string floor, int newLevel) {
		GameAnalytics.NewDesignEvent("upgrade_floor:" + floor + ":" + newLevel);
	}
}
