using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle screen between the map and a battle: it lists the hero, floors and powers going into
/// the battle, and once the battle button has put up the battle loading screen it loads the level.
/// </summary>
public class BattleScreenGUI : MonoBehaviour {

	public GameObject scrollViewHeroes;
	public GameObject floorSelectionTutorialArrow;

	public UILabel floorsLabel;
	public UILabel powersLabel;

	private bool levelLoading = false;

	/// <summary>
	/// The hero list refills itself on its next update, and the floors and powers HQ has prepared
	/// for the battle become the player's picks and are listed with their shop levels. Powers go
	/// in at their shop level; floors are built at level 1 and upgraded in battle up to it.
	/// </summary>
	public void rebuildAllLists() {
		scrollViewHeroes.GetComponent<HeroList>().listRefilled = false;

		PlayerState playerState = HQ.center.playerState;

		playerState.selectedFloors.Clear();
		List<string> floorNames = new List<string>();
		foreach (ShopItemState state in HQ.center.battlePrepFloorItems) {
			BattleFloor floor = new BattleFloor();
			floor.kind = (Floor.Kind)state.definition.kind;
			floor.level = 1;
			playerState.selectedFloors.Add(floor);
			floorNames.Add(state.definition.name + " " + state.currentLevel);
		}

		playerState.selectedPowers.Clear();
		List<string> powerNames = new List<string>();
		foreach (ShopItemState state in HQ.center.battlePrepPowerItems) {
			BattlePower power = new BattlePower();
			power.kind = (PowerSheet.Kind)state.definition.kind;
			power.level = state.currentLevel;
			playerState.selectedPowers.Add(power);
			powerNames.Add(state.definition.name + " " + state.currentLevel);
		}

		floorsLabel.text = string.Join("\n", floorNames.ToArray());
		powersLabel.text = string.Join("\n", powerNames.ToArray());
	}

	public void hideTutorialObjects() {
		floorSelectionTutorialArrow.SetActive(false);
	}

	/// <summary>
	/// The battle button's last step shows the battle loading screen; the level is then loaded,
	/// once.
	/// </summary>
	void Update() {
		if (!levelLoading && HQ.center.uiManager.battleLoadingScreen.activeSelf) {
			levelLoading = true;
			LevelLoader.LoadLevel();
		}
	}
}
