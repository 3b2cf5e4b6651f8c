using UnityEngine;

/// <summary>
/// Finishes the map screen's set-up, from the UI camera. UIManager's first update warms up the item
/// shop, whose own start then makes it accessible or not; on the frame after that, with every object
/// of the map scene started, MapUI shows the map segments the player has reached, brings the
/// zeppelin to the middle of the screen and lets the map begin its entry sequence; a battle fought
/// before is over then, so no island is being attacked and the banner's number is the zeppelin's.
/// When the sequence is over, it shows the zeppelin locator button, and its work is done.
/// </summary>
public class MapUI : MonoBehaviour {

	private int updatesSeen = 0;

	void Update() {
		updatesSeen++;

		if (updatesSeen == 2) {
			UIManager uiManager = HQ.center.uiManager;
			Map map = uiManager.mapScript;

			HQ.center.currentIsland = null;
			map.toggleMapSegments();
			uiManager.uiScrollMap.scrollMap(map.zeppelin, true, true);

			map.mapInitialized = true;
		} else if (updatesSeen > 2 && Map.manager.mapSequencePhase == Map.MapSequencePhase.WAITING_TAP) {
			HQ.center.uiManager.showZeppelinLocator(true);
			enabled = false;
		}
	}
}
