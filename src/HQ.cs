using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;
using TabTale;
using GameAnalyticsSDK;

/// <summary>
/// The game's state hub: the player's, the map's and the tutorial's state, the social services,
/// and the one save file they are kept in. GameInit creates the center at start-up.
/// </summary>
public class HQ {

	public static HQ center;
	public static Strategy strategy;

	const string SaveFileName = "savegame.json";
	static float musicVolume = 1f;
	static float sfxVolume = 1f;

	public bool gameFrameworkInitialized;
	public MapState mapState = new MapState();
	public PlayerState playerState = new PlayerState();
	public TutorialState tutorialState = new TutorialState();
	public Currency currency = new Currency();
	public ModelSync modelSync = new ModelSync();
	public GameAnalyticsEvents gameAnalyticsEvents = new GameAnalyticsEvents();
	public List<Alert> alerts = new List<Alert>();

	public UIManager uiManager;
	public ISocialNetworkService socialNetwork;
	public ISocialService socialService;
	public SocialServiceAuthenticateSignal authenticateSignal;
	public SocialSyncCompletedSignal socialSyncCompletedSignal;

	/// <summary>The island being attacked, and its waves.</summary>
	public IslandState currentIsland;
	public WaveSet currentWaveSet;
	public MapIsland.IslandType islandType;
	public string tappedIslandName = string.Empty;
	public UnlockedItemData justUnlockedItemData;
	/// <summary>
	/// The battle hero's Health, Damage and Speed (a factor on the sheet's speed), the selected
	/// hero's stats at their shop levels; health stays 0 until a battle is prepared.
	/// </summary>
	public float battleHeroHealth;
	public float battleHeroDamage;
	public float battleHeroSpeed;

	/// <summary>The floors and powers the battle screen lists, and how many there are.</summary>
	public List<ShopItemState> battlePrepFloorItems = new List<ShopItemState>();
	public List<ShopItemState> battlePrepPowerItems = new List<ShopItemState>();
	public int enabledItemsCount;

	public int coinsOnLevelStart;
	public int coinsColletedInLevel;
	public int gemsCollectedInLevel;

	public bool cbShown;
	public bool shouldShowComicBook;
	public bool comicBookShown;
	public int comicBookPage;
	public bool mapTutorialFinished;
	public bool showBSTutorialArrow;
	public bool sendEventsOnlyOnce;

	public HQ() {
		musicVolume = 1f;
		sfxVolume = 1f;
		socialNetwork = (ISocialNetworkService)GameApplication.Instance.Resolve(typeof(ISocialNetworkService));
		socialService = (ISocialService)GameApplication.Instance.Resolve(typeof(ISocialService));
		authenticateSignal = (SocialServiceAuthenticateSignal)GameApplication.Instance.Resolve(typeof(SocialServiceAuthenticateSignal));
		socialSyncCompletedSignal = (SocialSyncCompletedSignal)GameApplication.Instance.Resolve(typeof(SocialSyncCompletedSignal));
	}

	/// <summary>
	/// Creates the world and the state hub from the sheets, and loads the save if there is one. The
	/// interface on screen stays until the next scene replaces it.
	/// </summary>
	public static void StartGame() {
		UIManager shownUI = center != null ? center.uiManager : null;
		strategy = new Strategy(Sheets.mapSheet);
		center = new HQ();
		center.uiManager = shownUI;
		center.mapState = new MapState(Sheets.mapSheet);
		center.LoadGame();
		center.gameFrameworkInitialized = true;
	}

	/// <summary>
	/// Position of the island on the map's banner, counted from the player base as 1: the island
	/// being attacked, else the zeppelin's island.
	/// </summary>
	public int islandNumberOnTheBanner {
		get {
			string name = currentIsland != null ? currentIsland.name : playerState.zeppelinIslandName;
			int number = 1;
			foreach (string islandName in Sheets.mapSheet.islandDefinitions.Keys) {
				if (islandName == name) {
					return number;
				}
				number++;
			}
			return 1;
		}
	}

	public void SayHi() {
		Debug.Log("HQ: " + mapState.islands.Count + " islands, gold " + currency.gold + ", gems " + currency.gems);
	}

	public static float GetLevelMusicVolume() {
		return musicVolume;
	}

	/// <summary>Applies the music volume and keeps it in the save.</summary>
	public static void SetLevelMusicVolume(float volume) {
		musicVolume = volume;
		AudioController.SetCategoryVolume("Music", volume);
		if (center != null) {
			center.SaveGame();
		}
	}

	public static float GetLevelSFXVolume() {
		return sfxVolume;
	}

	/// <summary>Applies the sound-effects volume and keeps it in the save.</summary>
	public static void SetLevelSFXVolume(float volume) {
		sfxVolume = volume;
		AudioController.SetCategoryVolume("SFX", volume);
		if (center != null) {
			center.SaveGame();
		}
	}

	public static void LoadMenu() {
		LevelLoader.LoadMenu();
	}

	/// <summary>Chooses the island to attack and the waves it sends, at the given level.</summary>
	public void prepareForAttack(IslandState island, int level) {
		currentIsland = island;
		tappedIslandName = island.name;
		justUnlockedItemData = null;
		currentWaveSet = Sheets.WaveSetFor(island.name, level);
	}

	/// <summary>The selected hero's stats go into the battle; the tutorial battle has no hero chosen yet, so the first hero is taken.</summary>
	public void prepareSelectedHeroStatsForTheBattle() {
		if (playerState.selectedHero == string.Empty && Sheets.mapSheet.heroDefs.Count > 0) {
			foreach (string hero in Sheets.mapSheet.heroDefs.Keys) {
				playerState.selectedHero = hero;
				break;
			}
		}
		HeroStatsState stats = mapState.heroStatsStates[playerState.selectedHero];
		battleHeroHealth = StatValue(stats, HeroStatsDef.Kind.HEALTH);
		battleHeroDamage = StatValue(stats, HeroStatsDef.Kind.DAMAGE);
		battleHeroSpeed = StatValue(stats, HeroStatsDef.Kind.SPEED);
	}

	/// <summary>The value the shop shows for the stat at its current level.</summary>
	static float StatValue(HeroStatsState stats, HeroStatsDef.Kind kind) {
		foreach (string value in stats.statStates[(int)kind].getCurrentLevelDefinition().stats.Values) {
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
		return 0f;
	}

	/// <summary>The pre-battle picks become the battle's floors and powers.</summary>
	public void pourBattlePrepSelectionIntoBattle() {
		playerState.battleFloors.Clear();
		foreach (BattleFloor floor in playerState.selectedFloors) {
			playerState.battleFloors.Add(floor);
		}
		playerState.battlePowers.Clear();
		foreach (BattlePower power in playerState.selectedPowers) {
			playerState.battlePowers.Add(power);
		}
	}

	/// <summary>
	/// The floors the player has (above level 0) and the powers, in kind order, become the battle
	/// screen's lists: at most three powers, not the heroes' own, and a bred dragon becomes the
	/// battle's dragon.
	/// </summary>
	public void prepareItemDefListsAndCountEnabledItems() {
		mapState.UpdateUpgrades();
		battlePrepFloorItems.Clear();
		foreach (ShopItemState state in mapState.floorItemStates.Values) {
			if (state.currentLevel > 0) {
				battlePrepFloorItems.Add(state);
			}
		}
		battlePrepPowerItems.Clear();
		playerState.battleDragon = null;
		foreach (ShopItemState state in mapState.powerItemStates.Values) {
			if (Sheets.mapSheet.dragonDefs.ContainsKey(state.definition.name)) {
				// A bred dragon goes into battle as the battle's dragon, in the slot after the powers.
				foreach (BredDragon dragon in mapState.dragons) {
					if (dragon.name == state.definition.name && state.currentLevel > 0) {
						playerState.battleDragon = dragon;
					}
				}
			} else if (!IsHerosPower(state) && battlePrepPowerItems.Count < 3) {
				// One not yet bought goes in too: the tutorial of the island that lends it raises it
				// before the battle starts (the Island_2 tutorial's footman, second after the hatchling).
				battlePrepPowerItems.Add(state);
			}
		}
		enabledItemsCount = battlePrepFloorItems.Count + battlePrepPowerItems.Count;
	}

	/// <summary>A hero's own power belongs to the hero, not to a power slot.</summary>
	bool IsHerosPower(ShopItemState state) {
		foreach (HeroDef hero in Sheets.mapSheet.heroDefs.Values) {
			if ((int)hero.defaultPowerKind == state.definition.kind) {
				return true;
			}
		}
		return false;
	}

	/// <summary>Back from the guide book opened on the pre-battle popup: the popup opens again for the tapped island.</summary>
	public void refillprePreBattlePopupForBack() {
		uiManager.prePreBattlePopup.openPanel(uiManager.mapScript.findIsland(tappedIslandName).fillPrePrePopupDef());
	}

	/// <summary>Remembers the attacked island and writes the save.</summary>
	public void saveCurrentMapState(IslandState destination) {
		currentIsland = destination;
		SaveGame();
	}

	/// <summary>The pending alert of that kind for the item and hero; an empty name matches any.</summary>
	public Alert checkAlerts(Alert.Kind kind, string itemName, string heroPrefabName) {
		foreach (Alert alert in alerts) {
			if (alert.kind == kind
				&& (itemName == string.Empty || alert.itemName == itemName)
				&& (heroPrefabName == string.Empty || alert.heroPrefabName == heroPrefabName)) {
				return alert;
			}
		}
		return null;
	}

	/// <summary>Drops the item's alert once its row has shown it, so it can be raised again.</summary>
	public void removeAlertIfSeen(ShopItemState itemState) {
		if (itemState.alertSeen) {
			itemState.alertSeen = false;
			itemState.alertRaised = false;
			alerts.Remove(checkAlerts(itemState.alertKind, itemState.definition.name, itemState.definition.heroID));
		}
	}

	/// <summary>The shop opens for the first time: the item alerts raised while it was locked go.</summary>
	public void turnOffAlertsRaisedBeforeOpeningOfTheShop() {
		for (int i = alerts.Count - 1; i >= 0; i--) {
			if (alerts[i].kind == Alert.Kind.FLOOR || alerts[i].kind == Alert.Kind.POWER || alerts[i].kind == Alert.Kind.STATS) {
				alerts.RemoveAt(i);
			}
		}
		foreach (ShopItemState state in mapState.AllItemStates()) {
			state.alertRaised = false;
			state.alertSeen = false;
		}
	}

	/// <summary>Items granted for a tutorial level stay owned once it is left, and get a "new" alert in the shop.</summary>
	public void markItemsAsUnlockedAfterUseInTutorial() {
		foreach (ShopItemState state in mapState.AllItemStates()) {
			if (state.unlockedInTutorial) {
				state.unlockedInTutorial = false;
				state.alertRaised = true;
				alerts.Add(new Alert(state.alertKind, state.definition.name, state.definition.heroID));
			}
		}
	}

	/// <summary>What conquering the location gives the first time: the dragon born there, new in the shop.</summary>
	public void unlockItemsAt(Location location) {
		DragonDef dragon = Sheets.mapSheet.getDragon(location.name);
		if (dragon != null) {
			mapState.dragons.Add(new BredDragon(dragon.name));
			justUnlockedItemData = new UnlockedItemData(UnlockedItemData.Kind.DRAGON, dragon.name);
			alerts.Add(new Alert(Alert.Kind.POWER, dragon.name, string.Empty));
		}
	}

	public void AddGems(int gems, Game.ResourceOrigin origin) {
		currency.gems += gems;
		GameAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "gems", gems, origin.ToString(), origin.ToString());
		SaveGame();
	}

	/// <summary>
	/// Reports how a revive offer ended: on which island, whether an ad was ready, whether the gems
	/// were enough, and whether the hero came back by video, by gems, by gems bought in the store.
	/// </summary>
	public void AnalticsRevive(int island, bool adReady, bool enoughGems, bool revivedByVideo, bool revivedByGems, bool gemsBought, int timesRevived, int value) {
		string outcome = revivedByVideo ? "video" : revivedByGems ? (gemsBought ? "gems_bought" : "gems") : "none";
		GameAnalytics.NewDesignEvent("revive:level_" + island + ":" + outcome + ":ad_" + (adReady ? "ready" : "none") + ":gems_" + (enoughGems ? "enough" : "short") + ":times_" + timesRevived, value);
	}

	/// <summary>Writes the player's, the map's and the tutorial's state to the save file.</summary>
	public void SaveGame() {
		SavedGame saved = new SavedGame();
		saved.currency = currency;
		saved.playerState = playerState;
		saved.tutorialState = tutorialState;
		saved.world = strategy.worldState;
		saved.itemLevels = mapState.ItemLevels();
		saved.dragons = mapState.dragons;
		saved.itemUpgradeStarts = mapState.ItemUpgradeStarts();
		saved.musicVolume = musicVolume;
		saved.sfxVolume = sfxVolume;
		saved.shouldShowComicBook = shouldShowComicBook;
		saved.comicBookShown = comicBookShown;
		saved.mapTutorialFinished = mapTutorialFinished;
		File.WriteAllText(SavePath, JsonMapper.ToJson(saved));
	}

	/// <summary>Reads the save file, if there is one.</summary>
	public void LoadGame() {
		if (!File.Exists(SavePath)) {
			return;
		}
		SavedGame saved = JsonMapper.ToObject<SavedGame>(File.ReadAllText(SavePath));
		currency = saved.currency;
		playerState = saved.playerState;
		tutorialState = saved.tutorialState;
		strategy.worldState = saved.world;
		mapState.dragons = saved.dragons;
		mapState.SetItemLevels(saved.itemLevels);
		if (saved.itemUpgradeStarts != null) {
			mapState.SetItemUpgradeStarts(saved.itemUpgradeStarts);
		}
		musicVolume = (float)saved.musicVolume;
		sfxVolume = (float)saved.sfxVolume;
		shouldShowComicBook = saved.shouldShowComicBook;
		comicBookShown = saved.comicBookShown;
		mapTutorialFinished = saved.mapTutorialFinished;
		mapState.UpdateUpgrades();
	}

	public static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
	}

	/// <summary>What the save file holds.</summary>
	public class SavedGame {
		public List<BredDragon> dragons;
		public Currency currency;
		public PlayerState playerState;
		public TutorialState tutorialState;
		public WorldState world;
		public Dictionary<string, int> itemLevels;
		public Dictionary<string, long> itemUpgradeStarts;
		public double musicVolume;
		public double sfxVolume;
		public bool shouldShowComicBook;
		public bool comicBookShown;
		public bool mapTutorialFinished;
	}
}
