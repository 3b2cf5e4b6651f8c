using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island's tower in battle: its floors, built from the island's tower definition bottom first
/// (each from the prefab "Floors/KIND_lvlN"), the roof on top ("Floors/Roof") with the base on it,
/// and the one path that winds up through them all. Floors built in battle go on top, under the
/// roof; an upgrade replaces the hero's floor by its next level.
/// </summary>
public class Tower : MonoBehaviour {

	/// <summary>Height of one floor.</summary>
	public const float FloorHeight = 3.6f;

	public static Tower sharedTower;

	/// <summary>The base, set on the roof at its path's end.</summary>
	public TowerBase towerBase;
	/// <summary>The pointer that shows a floor can be built.</summary>
	public GameObject buildPointer;

	/// <summary>The floors, bottom first; the roof is not one of them.</summary>
	[HideInInspector]
	public List<Floor> floors = new List<Floor>();
	[HideInInspector]
	public Roof roof;

	void Awake() {
		sharedTower = this;
		foreach (FloorDefinition definition in HQ.center.currentIsland.myTower.floors) {
			floors.Add(MakeFloor(definition.kind, definition.level));
		}
		roof = ((GameObject)Instantiate(Resources.Load("Floors/Roof"))).GetComponent<Roof>();
		roof.transform.parent = transform;
		Stack();
		Waypoint top = roof.waypoints[roof.waypoints.Length - 1];
		towerBase.transform.parent = roof.transform;
		towerBase.transform.position = top.transform.position;
		foreach (Floor floor in floors) {
			floor.ActivateAll();
		}
	}

	private Floor MakeFloor(Floor.Kind kind, int level) {
		GameObject prefab = (GameObject)Resources.Load("Floors/" + kind + "_lvl" + level);
		Floor floor = ((GameObject)Instantiate(prefab)).GetComponent<Floor>();
		floor.level = level;
		floor.transform.parent = transform;
		return floor;
	}

	/// <summary>Floor i at i floor heights, the roof above the last, and their paths joined.</summary>
	private void Stack() {
		Waypoint last = null;
		for (int i = 0; i <= floors.Count; i++) {
			Floor floor = i < floors.Count ? floors[i] : roof;
			floor.transform.localPosition = new Vector3(0, i * FloorHeight, 0);
			Waypoint first = floor.waypoints[0];
			first.prev = last;
			if (last != null) {
				last.next = first;
			}
			last = floor.waypoints[floor.waypoints.Length - 1];
		}
		last.next = null;
	}

	/// <summary>Where the dragon comes: the roof's spawn point.</summary>
	public Vector3 roofPos {
		get { return roof.spawnPoint.position; }
	}

	/// <summary>The floor index at that height; past the last floor is the roof.</summary>
	public int GetFloorIndexFromWorldPos(Vector3 position) {
		return Mathf.Max(0, (int)Mathf.Floor((position.y - transform.position.y) / FloorHeight));
	}

	/// <summary>The floor the hero stands on, or int.MaxValue on the roof.</summary>
	public int HeroFloor() {
		int index = GetFloorIndexFromWorldPos(Game.manager.thePlayer.mytransform.position);
		return index < floors.Count ? index : int.MaxValue;
	}

	/// <summary>A waypoint of a floor; a floor index past the last gives the roof's.</summary>
	public Waypoint WaypointAt(int floorIndex, int waypointIndex) {
		Floor floor = floorIndex < floors.Count ? floors[floorIndex] : roof;
		return floor.waypoints[Mathf.Min(waypointIndex, floor.waypoints.Length - 1)];
	}

	public Waypoint NearestWaypoint(Vector3 position) {
		Waypoint nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i <= floors.Count; i++) {
			Floor floor = i < floors.Count ? floors[i] : roof;
			foreach (Waypoint waypoint in floor.waypoints) {
				float distance = Vector3.Distance(waypoint.transform.position, position);
				if (distance < nearestDistance) {
					nearestDistance = distance;
					nearest = waypoint;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Builds a floor on top of the tower, under the roof: the roof, and everyone on it, rise a floor.
	/// The island's tower keeps it; floorAddedEvent tells it.
	/// </summary>
	public Floor AddFloor(Floor.Kind kind, int level) {
		float roofY = roof.transform.position.y;
		Floor floor = MakeFloor(kind, level);
		floors.Add(floor);
		foreach (Agent agent in AgentsInBattle()) {
			if (agent.mytransform.position.y >= roofY - 0.01f && agent.transform.parent == null) {
				agent.mytransform.position = agent.mytransform.position + new Vector3(0, FloorHeight, 0);
			}
		}
		Stack();
		floor.ActivateAll();
		FloorDefinition definition = new FloorDefinition();
		definition.kind = kind;
		definition.level = level;
		HQ.center.currentIsland.myTower.floors.Add(definition);
		EventManager.manager.FloorAdded(floor);
		return floor;
	}

	/// <summary>
	/// Raises the floor under the hero a level: the floor is replaced by its next level's, walkers
	/// heading for its waypoints head for the new ones, and floorUpgradedEvent tells it.
	/// </summary>
	public void UpgradeFloorAtHero() {
		int index = HeroFloor();
		if (index == int.MaxValue) {
			return;
		}
		FloorDefinition definition = HQ.center.currentIsland.myTower.floors[index];
		definition.level++;
		Floor removed = floors[index];
		Floor floor = MakeFloor(definition.kind, definition.level);
		floors[index] = floor;
		Stack();
		foreach (Agent agent in AgentsInBattle()) {
			if (agent.driver == null) {
				continue;
			}
			int waypoint = System.Array.IndexOf(removed.waypoints, agent.driver.state.targetWaypoint);
			if (waypoint >= 0) {
				agent.driver.state.targetWaypoint = floor.waypoints[waypoint];
			}
		}
		removed.enemies.Clear();
		Destroy(removed.gameObject);
		floor.ActivateAll();
		EventManager.manager.FloorUpgraded(floor, removed);
	}

	private List<Agent> AgentsInBattle() {
		List<Agent> agents = new List<Agent>(Game.manager.playerAndAllies);
		foreach (Character enemy in Game.manager.enemies) {
			agents.Add(enemy);
		}
		if (Game.manager.thePlayer != null && !agents.Contains(Game.manager.thePlayer)) {
			agents.Add(Game.manager.thePlayer);
		}
		if (Game.manager.dragon != null) {
			agents.Add(Game.manager.dragon);
		}
		return agents;
	}

	/// <summary>After ore is spent: the build pointer goes when no floor can be paid for.</summary>
	public void CheckFloorButtonsToDisableBuildPointer() {
		if (!InGameUI.manager.buildPanel.AnyFloorAffordable()) {
			buildPointer.SetActive(false);
		}
	}

	/// <summary>The build pointer shows when a floor can be paid for.</summary>
	public void ShowBuildPointerIfPossible() {
		if (InGameUI.manager.buildPanel.AnyFloorAffordable()) {
			buildPointer.SetActive(true);
		}
	}
}
