using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle screen between the map and a battle: it lists the hero, floors and powers going into
/// the battle, lets the player pick the floors, and once the battle button has put up the battle
/// loading screen it loads the level.
/// </summary>
public class BattleScreenGUI : MonoBehaviour {

	public GameObject scrollViewHeroes;
	public GameObject floorSelectionTutorialArrow;

	/// <summary>One row for each owned floor, with a NameLabel and a SelectedSprite; the rows past them are hidden.</summary>
	public GameObject[] floorRows;
	/// <summary>The floors that can go in: the battle's build panel has a button for each.</summary>
	public int maxSelectedFloors = 3;
	public UILabel powersLabel;

	private bool levelLoading = false;

	void Awake() {
		foreach (GameObject row in floorRows) {
			UIEventListener.Get(row).onClick += onFloorRowTapHandler;
		}
	}

	/// <summary>
	/// The hero list refills itself on its next update, and the floors and powers HQ has prepared
	/// for the battle are listed with their shop levels. Until the player picks floors for this
	/// battle, the first ones go in. Powers go in at their shop level; floors are built at level 1
	/// and upgraded in battle up to it.
	/// </summary>
	public void rebuildAllLists() {
		scrollViewHeroes.GetComponent<HeroList>().listRefilled = false;

		PlayerState playerState = HQ.center.playerState;

		if (!playerState.preBattleSelectionsResetDone) {
			playerState.selectedFloors.Clear();
			foreach (ShopItemState state in HQ.center.battlePrepFloorItems) {
				if (playerState.selectedFloors.Count < maxSelectedFloors) {
					selectFloor((Floor.Kind)state.definition.kind);
				}
			}
			playerState.preBattleSelectionsResetDone = true;
		}
		refreshFloorRows();

		playerState.selectedPowers.Clear();
		List<string> powerNames = new List<string>();
		foreach (ShopItemState state in HQ.center.battlePrepPowerItems) {
			BattlePower power = new BattlePower();
			power.kind = (PowerSheet.Kind)state.definition.kind;
			power.level = state.currentLevel;
			playerState.selectedPowers.Add(power);
			powerNames.Add(state.definition.name + " " + state.currentLevel);
		}

		powersLabel.text = string.Join("\n", powerNames.ToArray());
	}

	/// <summary>A tap on a floor's row leaves the floor out, or takes it in while there is a build button for it.</summary>
	public void onFloorRowTapHandler(GameObject row) {
		AudioController.Play("button");
		Floor.Kind kind = (Floor.Kind)HQ.center.battlePrepFloorItems[System.Array.IndexOf(floorRows, row)].definition.kind;
		BattleFloor selected = selectedFloor(kind);
		if (selected != null) {
			HQ.center.playerState.selectedFloors.Remove(selected);
		} else if (HQ.center.playerState.selectedFloors.Count < maxSelectedFloors) {
			selectFloor(kind);
		}
		refreshFloorRows();
	}

	void selectFloor(Floor.Kind kind) {
		BattleFloor floor = new BattleFloor();
		floor.kind = kind;
		floor.level = 1;
		HQ.center.playerState.selectedFloors.Add(floor);
	}

	BattleFloor selectedFloor(Floor.Kind kind) {
		foreach (BattleFloor floor in HQ.center.playerState.selectedFloors) {
			if (floor.kind == kind) {
				return floor;
			}
		}
		return null;
	}

	/// <summary>Each owned floor's row shows its name, shop level and whether it goes in.</summary>
	void refreshFloorRows() {
		for (int i = 0; i < floorRows.Length; i++) {
			bool shown = i < HQ.center.battlePrepFloorItems.Count;
			floorRows[i].SetActive(shown);
			if (shown) {
				ShopItemState state = HQ.center.battlePrepFloorItems[i];
				floorRows[i].transform.Find("NameLabel").GetComponent<UILabel>().text = state.definition.name + " " + state.currentLevel;
				floorRows[i].transform.Find("SelectedSprite").gameObject.SetActive(selectedFloor((Floor.Kind)state.definition.kind) != null);
			}
		}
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
