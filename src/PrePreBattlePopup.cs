using UnityEngine;

/// <summary>
/// The popup a tapped island opens before the battle screen: the island's number, who holds it, its
/// strongest enemy and the dragon born there. The enemy's button is named after the enemy, so the
/// guide book it opens knows whom to show. The battle button goes on to the battle screen; closing
/// the popup gives the map back its taps.
/// </summary>
public class PrePreBattlePopup : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel statusLabel;
	public UILabel dragonLabel;
	public UIButton enemyButton;
	public UILabel enemyLabel;

	private PrePrePopupDef shownDef;

	/// <summary>
	/// Opens the popup for an island; the map behind it is darkened and takes no taps.
	/// </summary>
	public void openPanel(PrePrePopupDef def) {
		shownDef = def;

		titleLabel.text = "Island " + def.islandNumber;
		statusLabel.text = def.conquered ? "Reclaimed! Fight here again?" : "Held by the Baron";

		enemyButton.gameObject.name = def.strongestOpponent.name;
		enemyLabel.text = "Strongest enemy: " + def.strongestOpponent.name;

		dragonLabel.gameObject.SetActive(def.dragon != null);
		if (def.dragon != null) {
			dragonLabel.text = "Dragon egg: " + def.dragon.name;
		}

		gameObject.SetActive(true);
		Map.manager.disableClicking();
	}

	/// <summary>
	/// The battle button: the island becomes the current one, the battle screen's lists are built
	/// afresh and the battle screen opens in place of the map.
	/// </summary>
	public void onBattleClickHandler() {
		AudioController.Play("button");

		HQ.center.currentIsland = HQ.center.mapState.islands[shownDef.islandName];

		gameObject.SetActive(false);

		HQ.center.prepareItemDefListsAndCountEnabledItems();
		HQ.center.uiManager.battleScreenGUI.rebuildAllLists();
		HQ.center.uiManager.showBattleScreen();
	}

	/// <summary>
	/// The close button: back to the map, which takes taps again.
	/// </summary>
	public void onCloseClickHandler() {
		AudioController.Play("button");

		gameObject.SetActive(false);

		Map.manager.anyIslandTapped = false;
		Map.manager.enableClicking();
	}
}
