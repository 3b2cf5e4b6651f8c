using UnityEngine;

/// <summary>
/// The player's zeppelin on the map. It waits over the island it last reached and flies to the next
/// one; on arrival that island is its own and the player's state, which names it, is saved.
/// </summary>
public class Zeppelin : MonoBehaviour {

	/// <summary>
	/// Flying speed, in map units a second.
	/// </summary>
	public float speed = 300f;

	/// <summary>
	/// Where the zeppelin hangs over an island, from the island's centre.
	/// </summary>
	public Vector3 offsetFromIsland = new Vector3(0, 60, 0);

	[HideInInspector]
	public GameObject currentIsland;

	private GameObject destination = null;

	/// <summary>
	/// The zeppelin starts over the island the player state names. On a new game the state names
	/// none, and the zeppelin is at the player base, which the state then names.
	/// </summary>
	void Start() {
		if (HQ.center.playerState.zeppelinIslandName == string.Empty) {
			HQ.center.playerState.zeppelinIslandName = "playerBase";
		}

		currentIsland = Map.manager.findIsland(HQ.center.playerState.zeppelinIslandName).gameObject;
		transform.position = currentIsland.transform.position + offsetFromIsland;
	}

	/// <summary>
	/// Sets off for an island; the map scrolls along to it.
	/// </summary>
	public void travelTo(GameObject island) {
		destination = island;
		HQ.center.uiManager.uiScrollMap.scrollMap(island, false, true);
	}

	void Update() {
		if (destination == null) {
			return;
		}

		Vector3 target = destination.transform.position + offsetFromIsland;
		Vector3 way = target - transform.position;
		float step = speed * Time.deltaTime;

		if (way.magnitude <= step) {
			transform.position = target;
			currentIsland = destination;
			destination = null;

			HQ.center.playerState.zeppelinIslandName = currentIsland.name;
			HQ.center.SaveGame();
		} else {
			transform.position = transform.position + way * (step / way.magnitude);
		}
	}
}
