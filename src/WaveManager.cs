using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the island's waves (HQ.center.currentWaveSet) at the tower: each wave is counted down
/// (waveCountdownStartEvent; the HUD's wave button shows the count and may call the wave early for
/// bonus ore), starts (waveStartedEvent), and spawns its groups' enemies at the spawn point at the
/// foot of the tower (enemySpawnedDetectedDelegate). When the last wave has come and no enemy is
/// left, allWavesKilled is raised. The tutorial may hold the waves and start them itself.
/// </summary>
public class WaveManager : MonoBehaviour {

	private enum UpdateMode {
		NORMAL,
		TUTORIAL,
		SINGLE_WAVE,
	}

	public static WaveManager manager;

	/// <summary>The wave that started last, 0-based.</summary>
	[HideInInspector]
	public int waveIndexGlobal;
	/// <summary>How many enemies all the waves send.</summary>
	[HideInInspector]
	public int totalEnemies;

	private WaveSet waveSet;
	private UpdateMode mode = UpdateMode.NORMAL;
	private int nextWave;
	private bool begun;
	private bool waitingForWave;
	private bool hudCounting;
	private float countdownLeft;
	private float waveTime;
	private bool allKilledRaised;
	private Vector3 spawnPoint;
	private float spawnDistance;
	/// <summary>Enemies still to come: when (wave time) and which sheet, in time order.</summary>
	private List<KeyValuePair<float, string>> schedule = new List<KeyValuePair<float, string>>();

	void Awake() {
		manager = this;
		waveSet = HQ.center.currentWaveSet;
		foreach (Wave wave in waveSet.waves) {
			totalEnemies += wave.EnemyCount;
		}
		EventManager.manager.waveStartedEvent += OnWaveStarted;
	}

	void Start() {
		spawnPoint = Tower.sharedTower.floors.Count > 0 ? Tower.sharedTower.floors[0].waypoints[0].transform.position : Tower.sharedTower.roof.waypoints[0].transform.position;
	}

	void OnDestroy() {
		EventManager.manager.waveStartedEvent -= OnWaveStarted;
		if (manager == this) {
			manager = null;
		}
	}

	void Update() {
		waveTime += Game.deltaTime;
		if (waitingForWave) {
			countdownLeft -= Game.deltaTime;
			if (hudCounting && (InGameUI.manager == null || InGameUI.manager.waveButtonDisabled)) {
				hudCounting = false;
			}
			if (countdownLeft <= 0f && !hudCounting) {
				EventManager.manager.waveStarted();
			}
		}
		while (schedule.Count > 0 && schedule[0].Key <= waveTime && SpawnPointClear()) {
			string sheetName = schedule[0].Value;
			schedule.RemoveAt(0);
			CreateAgent(sheetName, GetSpawnPos());
			EventManager.manager.EnemySpawnDetected();
			if (schedule.Count == 0 && mode == UpdateMode.NORMAL) {
				BeginCountdown();
			}
		}
		if (!allKilledRaised && nextWave >= waveSet.waves.Count && schedule.Count == 0 && !waitingForWave && Game.manager.enemies.Count == 0) {
			allKilledRaised = true;
			EventManager.manager.AllWavesKilled();
		}
	}

	/// <summary>
	/// The waves begin at the end of the first frame, once every component has started (the HUD
	/// listens by then) and the tutorial has chosen the mode: a countdown to the first wave, or, in
	/// tutorial mode, the first wave at once.
	/// </summary>
	void LateUpdate() {
		if (begun) {
			return;
		}
		begun = true;
		if (mode == UpdateMode.NORMAL) {
			BeginCountdown();
		} else if (mode == UpdateMode.TUTORIAL) {
			StartNextWave();
		}
	}

	private bool SpawnPointClear() {
		foreach (Character enemy in Game.manager.enemies) {
			if (Vector3.Distance(enemy.mytransform.position, spawnPoint) < spawnDistance) {
				return false;
			}
		}
		return true;
	}

	/// <summary>The countdown to the next wave; the HUD counts it down when its wave button is on.</summary>
	private void BeginCountdown() {
		if (nextWave >= waveSet.waves.Count || waitingForWave) {
			return;
		}
		Wave wave = waveSet.waves[nextWave];
		waitingForWave = true;
		countdownLeft = wave.delay;
		hudCounting = InGameUI.manager != null && !InGameUI.manager.waveButtonDisabled;
		EventManager.manager.WaveCountdownStart(wave.delay, wave.name);
	}

	/// <summary>The wave waited for starts: its enemies are scheduled from now, each after those due no later.</summary>
	private void OnWaveStarted() {
		if (!waitingForWave) {
			return;
		}
		waitingForWave = false;
		Wave wave = waveSet.waves[nextWave];
		waveIndexGlobal = nextWave;
		nextWave++;
		foreach (WaveGroup group in wave.groups) {
			float time = waveTime + group.delay;
			foreach (SpawnDef spawn in group.spawns) {
				for (int i = 0; i < spawn.count; i++) {
					int at = schedule.Count;
					while (at > 0 && schedule[at - 1].Key > time) {
						at--;
					}
					schedule.Insert(at, new KeyValuePair<float, string>(time, spawn.name));
					time += group.interval;
				}
			}
		}
	}

	/// <summary>Calls the counted-down wave now; the seconds left are paid as bonus ore, which is returned.</summary>
	public int SpeedUpWaveOffsetForActiveWaves() {
		if (!waitingForWave) {
			return 0;
		}
		int bonus = Mathf.RoundToInt(Mathf.Max(0f, countdownLeft) * Sheets.gameSheet.earlyCallOrePerSecond);
		Game.manager.AddOre(bonus, Game.ResourceOrigin.WAVE_CALLED_EARLY);
		countdownLeft = 0f;
		return bonus;
	}

	/// <summary>The first wave comes at once; the next ones only when the tutorial starts them or sets the normal mode.</summary>
	public void SetWaveUpdateModeTutorial() {
		mode = UpdateMode.TUTORIAL;
	}

	/// <summary>Each wave is followed by no countdown: the next comes when started.</summary>
	public void SetWaveUpdateModeSingleWave() {
		mode = UpdateMode.SINGLE_WAVE;
	}

	/// <summary>Waves follow each other again, counted down.</summary>
	public void SetWaveUpdateModeNormal() {
		mode = UpdateMode.NORMAL;
		if (begun && schedule.Count == 0) {
			BeginCountdown();
		}
	}

	/// <summary>No countdown before the next wave.</summary>
	public void StopWarmUp() {
		waitingForWave = false;
		countdownLeft = 0f;
	}

	/// <summary>The next wave starts now.</summary>
	public void StartNextWave() {
		if (nextWave >= waveSet.waves.Count) {
			return;
		}
		waitingForWave = true;
		EventManager.manager.waveStarted();
	}

	public void SetNewSpawnPoint(Vector3 position) {
		spawnPoint = position;
	}

	/// <summary>A new enemy waits until the one before is that far from the spawn point.</summary>
	public void ChangeSpawnDistance(float distance) {
		spawnDistance = distance;
	}

	public Vector3 GetSpawnPos() {
		return spawnPoint;
	}

	/// <summary>An agent of the named sheet at the position, on the tower's path.</summary>
	public Agent CreateAgent(string sheetName, Vector3 position) {
		Agent agent = CreateAgentNotInWave(Sheets.agentSheets[sheetName].prefabName, position);
		agent.Receive(Message.SET_POSITION, null, position);
		return agent;
	}

	/// <summary>An agent from the prefab "Agents/" + prefabName at the position.</summary>
	public Agent CreateAgentNotInWave(string prefabName, Vector3 position) {
		GameObject prefab = (GameObject)Resources.Load("Agents/" + prefabName);
		GameObject go = (GameObject)Instantiate(prefab, position, Quaternion.identity);
		return go.GetComponent<Agent>();
	}

	/// <summary>A footman of the footman power's level (the first while not owned, as its summon's price) comes to the hero's side.</summary>
	public void CreateFootman() {
		int level = Mathf.Max(1, HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].currentLevel);
		CreateAgent("Footman_lvl" + level, Game.manager.thePlayer.mytransform.position);
	}

	/// <summary>A mage defender takes its stand where the hero is.</summary>
	public void CreateMageDefender() {
		CreateAgent("MageDefender", Game.manager.thePlayer.mytransform.position);
	}
}
