using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's manager on the level scene: it places the hero, keeps the two sides, the battle's
/// ore and the player's gems, pauses game time, and ends the battle: a win (every wave killed)
/// conquers the island and keeps the floors built, a loss (the base's fall, or the hero's death not
/// revived) or a quit puts the island's tower back as it was.
/// </summary>
public class Game : MonoBehaviour {

	/// <summary>How an island's battle is won.</summary>
	public enum Mode {
		NORMAL,
		TIMED_VICTORY,
		NO_DAMAGE_TO_BASE,
	}

	/// <summary>Where ore or gems came from.</summary>
	public enum ResourceOrigin {
		TUTORIAL_REWARD,
		ENEMY_KILLED,
		WAVE_CALLED_EARLY,
	}

	private enum Result {
		NONE,
		WON,
		LOST,
	}

	public static Game manager;

	/// <summary>Game time of this frame: 0 while the game is paused.</summary>
	public static float deltaTime {
		get { return manager != null && manager.paused ? 0f : Time.deltaTime; }
	}

	[HideInInspector]
	public HumanPlayer thePlayer;
	[HideInInspector]
	public TowerBase theBase;
	[HideInInspector]
	public Agent dragon;
	[HideInInspector]
	public List<Character> enemies = new List<Character>();
	[HideInInspector]
	public List<Agent> playerAndAllies = new List<Agent>();
	/// <summary>Where the hero starts: a floor index (past the last floor: the roof) and a waypoint of it.</summary>
	[HideInInspector]
	public int startingFloor = int.MaxValue;
	[HideInInspector]
	public int startingWaypoint;

	private bool paused;
	private float levelTime;
	private Result result = Result.NONE;
	private bool kingDied;
	private List<FloorDefinition> towerBeforeBattle = new List<FloorDefinition>();

	void Awake() {
		manager = this;
		Time.timeScale = 1f;
		HQ.center.currency.ore = Sheets.gameSheet.startingOre;
		if (HQ.center.currentIsland.myTower == null) {
			// An island met for the first time has the tower its map definition gives it, else none.
			TowerDefinition tower = new TowerDefinition();
			tower.name = HQ.center.currentIsland.name;
			TowerDefinition defined;
			if (Sheets.mapSheet.mapDefinitions.TryGetValue(tower.name, out defined)) {
				foreach (FloorDefinition floor in defined.floors) {
					tower.floors.Add(Copy(floor));
				}
			}
			HQ.center.currentIsland.myTower = tower;
		}
		foreach (FloorDefinition floor in HQ.center.currentIsland.myTower.floors) {
			towerBeforeBattle.Add(Copy(floor));
		}
		EventManager.manager.allWavesKilled += Won;
		EventManager.manager.levelEnderReached += Lost;
		EventManager.manager.heroReviveFailDelegate += Lost;
		EventManager.manager.heroReviveSuccessDelegate += HeroRevived;
		EventManager.manager.defeatSequenceEnded += DefeatSequenceEnded;
	}

	/// <summary>The hero comes on at the starting floor and waypoint (the tutorial sets them in its Awake).</summary>
	void Start() {
		string hero = HQ.center.playerState.selectedHero;
		if (!Sheets.mapSheet.heroDefs.ContainsKey(hero)) {
			foreach (string name in Sheets.mapSheet.heroDefs.Keys) {
				hero = name;
				break;
			}
		}
		GameObject prefab = (GameObject)Resources.Load("Agents/" + Sheets.mapSheet.heroDefs[hero].prefabName);
		Waypoint start = Tower.sharedTower.WaypointAt(startingFloor, startingWaypoint);
		GameObject go = (GameObject)Instantiate(prefab, start.transform.position, Quaternion.identity);
		thePlayer = go.GetComponent<HumanPlayer>();
		thePlayer.driver.state.targetWaypoint = start;
	}

	void Update() {
		levelTime += deltaTime;
	}

	void OnDestroy() {
		EventManager.manager.allWavesKilled -= Won;
		EventManager.manager.levelEnderReached -= Lost;
		EventManager.manager.heroReviveFailDelegate -= Lost;
		EventManager.manager.heroReviveSuccessDelegate -= HeroRevived;
		EventManager.manager.defeatSequenceEnded -= DefeatSequenceEnded;
		Time.timeScale = 1f;
		if (manager == this) {
			manager = null;
		}
	}

	public bool isPaused {
		get { return paused; }
	}

	/// <summary>Stops (or restarts) game time; tweens on real time go on.</summary>
	public void Pause(bool pause) {
		paused = pause;
		Time.timeScale = pause ? 0f : 1f;
	}

	public void TogglePause() {
		Pause(!paused);
	}

	/// <summary>The battle's ore.</summary>
	public int Ore {
		get { return HQ.center.currency.ore; }
	}

	/// <summary>The player's saved gems.</summary>
	public int Gems {
		get { return HQ.center.currency.gems; }
	}

	public void SpendOre(int ore) {
		HQ.center.currency.ore -= ore;
	}

	public void AddOre(int ore, ResourceOrigin origin) {
		HQ.center.currency.ore += ore;
	}

	/// <summary>Gems are the player's own: spending them is saved at once.</summary>
	public void SpendGems(int gems) {
		HQ.center.currency.gems -= gems;
		HQ.center.SaveGame();
	}

	/// <summary>The battle's time so far, as minutes:seconds.</summary>
	public string FormattedLevelTime() {
		int seconds = (int)levelTime;
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}

	/// <summary>The battle is given up.</summary>
	public void Defeat() {
		if (result == Result.NONE) {
			result = Result.LOST;
		}
		Pause(false);
		restoreOrSaveTowers();
	}

	/// <summary>A won battle keeps the floors built and is saved; any other puts the tower back.</summary>
	public void restoreOrSaveTowers() {
		if (result == Result.WON) {
			HQ.center.SaveGame();
			return;
		}
		List<FloorDefinition> floors = HQ.center.currentIsland.myTower.floors;
		floors.Clear();
		foreach (FloorDefinition floor in towerBeforeBattle) {
			floors.Add(Copy(floor));
		}
	}

	/// <summary>
	/// The tutorial's king has fallen: the tutorial battle ends as lost. When its end sequence is
	/// over (the loader has been told to go on to the comic book), the player base counts as
	/// conquered, so the tutorial is not played again, and the Red Dragon the first start's tutorial
	/// lent goes back.
	/// </summary>
	public void KingDied() {
		if (result != Result.NONE) {
			return;
		}
		kingDied = true;
		Lost();
	}

	/// <summary>The same battle again, from the start.</summary>
	public void Replay() {
		Defeat();
		LevelLoader.LoadLevel(true, false);
	}

	private void Won() {
		if (result != Result.NONE) {
			return;
		}
		result = Result.WON;
		HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[HQ.center.currentIsland.name]);
		restoreOrSaveTowers();
		EndSequence().ShowVictory();
	}

	private void Lost() {
		if (result != Result.NONE) {
			return;
		}
		result = Result.LOST;
		Pause(false);
		restoreOrSaveTowers();
		EndSequence().ShowDefeat();
	}

	private EndSequence EndSequence() {
		return InGameUI.manager.endSequence.GetComponent<EndSequence>();
	}

	private void DefeatSequenceEnded() {
		if (kingDied) {
			if (HQ.center.mapState.tutorialNotFinished()) {
				// The Red Dragon that TutorialControl.UnlockDragonTemporarily lent goes back
				// to level 0: nothing but that loan raises it before the base is conquered.
				HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.RED_DRAGON].currentLevel = 0;
				HQ.center.playerState.battleDragon = null;
			}
			HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[HQ.center.currentIsland.name]);
			HQ.center.SaveGame();
		}
	}

	private void HeroRevived() {
		thePlayer.Revive();
	}

	private static FloorDefinition Copy(FloorDefinition floor) {
		FloorDefinition copy = new FloorDefinition();
		copy.kind = floor.kind;
		copy.level = floor.level;
		return copy;
	}
}
