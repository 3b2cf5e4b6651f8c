using UnityEngine;

/// <summary>
/// An arrow at the top or bottom of the item shop's list that shows while a row with an alert
/// dot lies out of sight on its side, so the player scrolls to it.
/// </summary>
public class ItemShopAlertArrow : MonoBehaviour {

	/// <summary>Points to rows above the visible area (else below).</summary>
	public bool pointsUp;
	/// <summary>The arrow sprite shown.</summary>
	public GameObject arrow;

	void Update() {
		bool show = false;
		ItemShopGUI itemShopGUI = HQ.center.uiManager.itemShopGUI;
		if (itemShopGUI != null && itemShopGUI.isOpen()) {
			foreach (Transform row in itemShopGUI.scrollView.transform) {
				ItemShopButtonGUI itemGUI = row.GetComponent<ItemShopButtonGUI>();
				if (itemGUI != null && itemGUI.itemState != null && itemGUI.itemState.itemButton == row.gameObject
				    && itemGUI.outOfSight && itemGUI.belowSight != pointsUp
				    && row.Find("AlertSprite").gameObject.activeSelf) {
					show = true;
					break;
				}
			}
		}
		arrow.SetActive(show);
	}
}
