/*
 * Reads every data sheet into static fields that the rest of the game reads, and deletes the save
 * for a new game. Load builds the sheets one after another and then derives the shared views. The
 * floor and power shop lists are published as sortedFloors and sortedPowers. Each of the four
 * real-money sheets is cloned, and all four are merged into realMoneyAllItems. ResetSaveGame
 * deletes the save file before calling HQ.StartGame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's data sheets, read from Resources at start-up before any scene component is built,
/// and the reset of the save.
/// </summary>
public static class Sheets {

	public static MapSheet mapSheet;
	public static GameSheet gameSheet;
	public static ShopItemSheet floorItemSheet;
	public static ShopItemSheet powerItemSheet;
	public static HeroStatsSheet heroStatsSheet;
	public static SortedList<int, ShopItemDefinition> sortedFloors;
	public static SortedList<int, ShopItemDefinition> sortedPowers;
	public static RealMoneyItemSheet realCoinsItemSheet;
	public static RealMoneyItemSheet realGemsItemSheet;
	public static Dictionary<string, RealMoneyItemDefinition> realCoinsItemSheetClone;
	public static Dictionary<string, RealMoneyItemDefinition> realGemsItemSheetClone;
	public static Dictionary<string, RealMoneyItemDefinition> realHeroSheetClone;
	public static Dictionary<string, RealMoneyItemDefinition> realBoosterItemSheetClone;
	public static Dictionary<string, RealMoneyItemDefinition> realMoneyAllItems;
	public static Dictionary<string, AgentSheet> agentSheets = new Dictionary<string, AgentSheet>();
	public static List<AgentSheet> agentOrder = new List<AgentSheet>();
	public static Dictionary<string, WaveSet> waveSets = new Dictionary<string, WaveSet>();

	/// <summary>Reads every sheet.</summary>
	public static void Load() {
		mapSheet = new MapSheet();
		mapSheet.Load();
		floorItemSheet = new ShopItemSheet(ShopItemSheetUtil.ShopType.FLOOR_SHOP);
		floorItemSheet.Load();
		// sortedFloors and sortedPowers hold the sheets' sortedItemDefs, so they can only be read
		// after each sheet's Load has run.
		sortedFloors = floorItemSheet.sortedItemDefs;
		powerItemSheet = new ShopItemSheet(ShopItemSheetUtil.ShopType.POWER_SHOP);
		powerItemSheet.Load();
		sortedPowers = powerItemSheet.sortedItemDefs;
		heroStatsSheet = new HeroStatsSheet();
		heroStatsSheet.Load();
		gameSheet = GameSheet.Load();
		AgentSheet.LoadAll();
		WaveSet.LoadAll();
		realCoinsItemSheet = new RealMoneyItemSheet("RealCoinsItemSheet");
		realCoinsItemSheet.Load();
		realGemsItemSheet = new RealMoneyItemSheet("RealGemsItemSheet");
		realGemsItemSheet.Load();
		RealMoneyItemSheet realHeroSheet = new RealMoneyItemSheet("RealHeroSheet");
		realHeroSheet.Load();
		RealMoneyItemSheet realBoosterItemSheet = new RealMoneyItemSheet("RealBoosterItemSheet");
		realBoosterItemSheet.Load();
		// Each clone has its own packs and awards, so a change to a clone leaves the loaded sheets
		// as they are. realMoneyAllItems holds the loaded packs and not the clones, so
		// RealMoneyShop.GetRealitemdefinition never sees such a change.
		realCoinsItemSheetClone = realCoinsItemSheet.Clone();
		realGemsItemSheetClone = realGemsItemSheet.Clone();
		realHeroSheetClone = realHeroSheet.Clone();
		realBoosterItemSheetClone = realBoosterItemSheet.Clone();
		// The merge writes by id in the sheet order given. If the coins sheet and the booster
		// sheet both have a pack with the same id, the booster pack is the one kept.
		realMoneyAllItems = RealMoneyItemSheet.AllItems(realCoinsItemSheet, realGemsItemSheet, realHeroSheet, realBoosterItemSheet);
	}

	/// <summary>The waves an island sends at the given attack level.</summary>
	public static WaveSet WaveSetFor(string islandName, int level) {
		// The lookup uses only the island name and throws KeyNotFoundException for a name with no
		// wave set.
		return waveSets[islandName];
	}

	/// <summary>Removes the save file and starts a new game.</summary>
	public static void ResetSaveGame() {
		if (File.Exists(HQ.SavePath)) {
			File.Delete(HQ.SavePath);
		}
		HQ.StartGame();
	}
}
