using System;
using UnityEngine;

/// <summary>
/// The player's state of one shop item: its level, a running timed upgrade, its alert, and the
/// shop row it is shown on while the shop lists it. MapState keeps one per floor, power and hero
/// stat; the level is kept in the save.
/// </summary>
public class ShopItemState {

	/// <summary>What a real-money award gives (RealMoneyAward.kind).</summary>
	public enum RewardKind {
		GOLD,
		GEMS
	}

	public ShopItemDefinition definition;
	/// <summary>0 while the item is not owned; at most definition.numLevels.</summary>
	public int currentLevel;

	/// <summary>True while a bought level is being built; it is reached when upgradeTime has passed, or when skipped.</summary>
	public bool upgrading;
	/// <summary>When the running upgrade was bought (local clock, as ItemShopUpgradeBarGUI reads it).</summary>
	public DateTime upgradeStartTime;
	/// <summary>Gold to skip the running upgrade now; worked out by the row's upgrade bar.</summary>
	public int currentRushPrice;

	/// <summary>The alert kind of the item's shop tab (FLOOR, POWER or STATS).</summary>
	public Alert.Kind alertKind;
	/// <summary>An alert is pending for the item.</summary>
	public bool alertRaised;
	/// <summary>The pending alert has been shown on the item's row, so it goes when the rows are cleared.</summary>
	public bool alertSeen;

	/// <summary>The shop row showing the item, or null.</summary>
	public GameObject itemButton;
	/// <summary>The upgrade bar of the row last filled with the item.</summary>
	public ItemShopUpgradeBarGUI upgradeBar;
	/// <summary>Granted for a tutorial level (LevelUpForTutorial); HQ.markItemsAsUnlockedAfterUseInTutorial raises its alert.</summary>
	public bool unlockedInTutorial;

	/// <summary>Set when the rows are cleared, so the icon is set again the next time the row is filled.</summary>
	public bool shouldRefreshIcon;

	public ShopItemState(ShopItemDefinition definition) {
		this.definition = definition;
		currentLevel = definition.startLevel;
		switch (definition.shopType) {
		case ShopItemSheetUtil.ShopType.FLOOR_SHOP:
			alertKind = Alert.Kind.FLOOR;
			break;
		case ShopItemSheetUtil.ShopType.POWER_SHOP:
			alertKind = Alert.Kind.POWER;
			break;
		default:
			alertKind = Alert.Kind.STATS;
			break;
		}
	}

	/// <summary>True while there is a level above the current one (a running upgrade counts as not yet reached).</summary>
	public bool canLevelUp() {
		return currentLevel < definition.numLevels;
	}

	/// <summary>The level above the current one; only valid while canLevelUp().</summary>
	public ShopItemLevel getNextLevelDefinition() {
		return definition.levels[currentLevel];
	}

	/// <summary>The level reached; while the item is not owned (level 0), the first level, whose text and icon the shop shows.</summary>
	public ShopItemLevel getCurrentLevelDefinition() {
		return definition.levels[currentLevel > 0 ? currentLevel - 1 : 0];
	}

	/// <summary>Gold price of the given level (1 is the first).</summary>
	public int GetCostGold(int level) {
		return definition.levels[level - 1].costGold;
	}

	/// <summary>Gem price of the given level (1 is the first).</summary>
	public int GetCostGem(int level) {
		return definition.levels[level - 1].costGems;
	}

	/// <summary>Ore price in battle at the current level (a footman's summon).</summary>
	public int GetCurrentCostOre() {
		return getCurrentLevelDefinition().costOre;
	}

	/// <summary>
	/// Buys the next level. A level with an upgrade time starts a timed upgrade, reached when the
	/// time has passed (UpdateUpgrade); while one runs, LevelUp finishes it at once (a skip).
	/// Other levels are reached at once.
	/// </summary>
	public void LevelUp() {
		if (upgrading) {
			finishUpgrade();
			return;
		}
		if (getNextLevelDefinition().upgradeTime > 0f) {
			upgrading = true;
			upgradeStartTime = DateTime.Now;
			if (isShown) {
				upgradeBar.StartUpgradeGUIUpdate();
			}
			return;
		}
		currentLevel++;
	}

	/// <summary>Raises the level at once, without a timed upgrade, for a tutorial level that lets the player use the item.</summary>
	public void LevelUpForTutorial() {
		currentLevel++;
		unlockedInTutorial = true;
	}

	/// <summary>
	/// Moves a running upgrade on (called each frame by the row showing the item, and when the save
	/// is loaded and before the battle screen's lists are made): its row shows
	/// the time left and the falling skip price, and the level is reached, and saved, when the
	/// upgrade time has passed.
	/// </summary>
	public void UpdateUpgrade() {
		if (!upgrading) {
			return;
		}
		float secondsInUpgradeDuration = getNextLevelDefinition().upgradeTime;
		float secondsPassed = (float)(DateTime.Now - upgradeStartTime).TotalSeconds;
		if (secondsPassed >= secondsInUpgradeDuration) {
			finishUpgrade();
			HQ.center.SaveGame();
		}
		else if (isShown) {
			upgradeBar.RefreshOnUpdate(secondsPassed, secondsInUpgradeDuration);
		}
	}

	void finishUpgrade() {
		upgrading = false;
		currentRushPrice = 0;
		currentLevel++;
		if (isShown) {
			upgradeBar.RefreshOnUpgradeFinish();
		}
	}

	/// <summary>The item is on a live shop row whose upgrade bar was set up for it.</summary>
	bool isShown {
		get { return itemButton != null && upgradeBar != null && upgradeBar.itemState == this; }
	}
}
