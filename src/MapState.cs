using System.Collections.Generic;

/// <summary>
/// The map's state: each island, and the level of every floor, power, hero stat and structure the
/// player can upgrade, made from the sheets at start-up.
/// </summary>
public class MapState {

	public Dictionary<string, IslandState> islands = new Dictionary<string, IslandState>();
	public Dictionary<int, ShopItemState> floorItemStates = new Dictionary<int, ShopItemState>();
	public Dictionary<int, ShopItemState> powerItemStates = new Dictionary<int, ShopItemState>();
	public Dictionary<string, HeroStatsState> heroStatsStates = new Dictionary<string, HeroStatsState>();
	public Dictionary<string, StructureState> structures = new Dictionary<string, StructureState>();
	public List<BredDragon> dragons = new List<BredDragon>();

	public MapState() {
	}

	/// <summary>A fresh state for the sheets: every island, and every item at its starting level.</summary>
	public MapState(MapSheet mapSheet) {
		foreach (IslandDefinition island in mapSheet.islandDefinitions.Values) {
			islands[island.name] = new IslandState(island);
		}
		foreach (ShopItemDefinition def in Sheets.sortedFloors.Values) {
			floorItemStates[def.kind] = new ShopItemState(def);
		}
		foreach (ShopItemDefinition def in Sheets.sortedPowers.Values) {
			powerItemStates[def.kind] = new ShopItemState(def);
		}
		foreach (KeyValuePair<string, HeroStatsDef> hero in Sheets.heroStatsSheet.heroStatsDefs) {
			heroStatsStates[hero.Key] = new HeroStatsState(hero.Value);
		}
		foreach (string structure in mapSheet.structureDefs.Keys) {
			structures[structure] = new StructureState(structure);
		}
	}

	/// <summary>The tutorial runs until the player has conquered the player base.</summary>
	public bool tutorialNotFinished() {
		return HQ.strategy.worldState.neverConqueredByPlayer(HQ.strategy.namedLocations["playerBase"]);
	}

	/// <summary>Every floor, power and hero stat state.</summary>
	public List<ShopItemState> AllItemStates() {
		List<ShopItemState> states = new List<ShopItemState>(floorItemStates.Values);
		states.AddRange(powerItemStates.Values);
		foreach (HeroStatsState hero in heroStatsStates.Values) {
			states.AddRange(hero.statStates.Values);
		}
		return states;
	}

	/// <summary>Finishes, and saves, each running timed upgrade whose time has passed (ShopItemState.UpdateUpgrade).</summary>
	public void UpdateUpgrades() {
		foreach (ShopItemState state in AllItemStates()) {
			state.UpdateUpgrade();
		}
	}

	/// <summary>When each running timed upgrade was bought (DateTime ticks), keyed as ItemLevels, for the save.</summary>
	public Dictionary<string, long> ItemUpgradeStarts() {
		Dictionary<string, long> starts = new Dictionary<string, long>();
		foreach (KeyValuePair<string, ShopItemState> item in ItemStatesBySaveKey()) {
			if (item.Value.upgrading) {
				starts[item.Key] = item.Value.upgradeStartTime.Ticks;
			}
		}
		return starts;
	}

	/// <summary>Restarts the saved timed upgrades from when they were bought.</summary>
	public void SetItemUpgradeStarts(Dictionary<string, long> starts) {
		foreach (KeyValuePair<string, ShopItemState> item in ItemStatesBySaveKey()) {
			long ticks;
			if (starts.TryGetValue(item.Key, out ticks)) {
				item.Value.upgrading = true;
				item.Value.upgradeStartTime = new System.DateTime(ticks);
			}
		}
	}

	Dictionary<string, ShopItemState> ItemStatesBySaveKey() {
		Dictionary<string, ShopItemState> states = new Dictionary<string, ShopItemState>();
		foreach (KeyValuePair<int, ShopItemState> item in floorItemStates) {
			states["floor:" + item.Key] = item.Value;
		}
		foreach (KeyValuePair<int, ShopItemState> item in powerItemStates) {
			states["power:" + item.Key] = item.Value;
		}
		foreach (KeyValuePair<string, HeroStatsState> hero in heroStatsStates) {
			foreach (KeyValuePair<int, ShopItemState> stat in hero.Value.statStates) {
				states["hero:" + hero.Key + ":" + stat.Key] = stat.Value;
			}
		}
		return states;
	}

	/// <summary>Every item's level, keyed by shop and kind, for the save.</summary>
	public Dictionary<string, int> ItemLevels() {
		Dictionary<string, int> levels = new Dictionary<string, int>();
		foreach (KeyValuePair<int, ShopItemState> item in floorItemStates) {
			levels["floor:" + item.Key] = item.Value.currentLevel;
		}
		foreach (KeyValuePair<int, ShopItemState> item in powerItemStates) {
			levels["power:" + item.Key] = item.Value.currentLevel;
		}
		foreach (KeyValuePair<string, HeroStatsState> hero in heroStatsStates) {
			foreach (KeyValuePair<int, ShopItemState> stat in hero.Value.statStates) {
				levels["hero:" + hero.Key + ":" + stat.Key] = stat.Value.currentLevel;
			}
		}
		return levels;
	}

	public void SetItemLevels(Dictionary<string, int> levels) {
		foreach (KeyValuePair<int, ShopItemState> item in floorItemStates) {
			SetLevel(item.Value, levels, "floor:" + item.Key);
		}
		foreach (KeyValuePair<int, ShopItemState> item in powerItemStates) {
			SetLevel(item.Value, levels, "power:" + item.Key);
		}
		foreach (KeyValuePair<string, HeroStatsState> hero in heroStatsStates) {
			foreach (KeyValuePair<int, ShopItemState> stat in hero.Value.statStates) {
				SetLevel(stat.Value, levels, "hero:" + hero.Key + ":" + stat.Key);
			}
		}
	}

	static void SetLevel(ShopItemState state, Dictionary<string, int> levels, string key) {
		int level;
		if (levels.TryGetValue(key, out level)) {
			state.currentLevel = level;
		}
	}
}
