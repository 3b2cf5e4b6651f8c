using UnityEngine;

/// <summary>
/// The build panel of the battle HUD: one button for each floor taken into battle
/// (playerState.battleFloors, up to three), with the floor's icon and its ore price. A tap builds
/// that floor on top of the tower for its price; the price rises with each floor the tower has.
/// </summary>
public class BuildFloorMenu : MonoBehaviour {

	/// <summary>The buttons "Floor1Button".."Floor3Button", their icons and their "price" labels.</summary>
	public UIButton[] floorButtons;
	public UISprite[] floorIcons;
	public UILabel[] floorPrices;

	private int FloorCount {
		get { return Mathf.Min(floorButtons.Length, HQ.center.playerState.battleFloors.Count); }
	}

	/// <summary>Shows a button for each battle floor, with its icon and price; hides the others.</summary>
	public void SetupIcons() {
		for (int i = 0; i < floorButtons.Length; i++) {
			bool shown = i < FloorCount;
			floorButtons[i].gameObject.SetActive(shown);
			if (shown) {
				BattleFloor battleFloor = HQ.center.playerState.battleFloors[i];
				ShopItemDefinition shopDef = Sheets.floorItemSheet.shopItemDefinitions[battleFloor.kind.ToString()];
				floorIcons[i].spriteName = shopDef.levels[battleFloor.level - 1].iconName;
				floorPrices[i].text = Price(i).ToString();
			}
		}
	}

	/// <summary>Takes the build panel away.</summary>
	public void DisableIcons() {
		gameObject.SetActive(false);
	}

	/// <summary>Ore price of the i-th battle floor on the tower as it is now.</summary>
	public int Price(int index) {
		BattleFloor battleFloor = HQ.center.playerState.battleFloors[index];
		ShopItemDefinition shopDef = Sheets.floorItemSheet.shopItemDefinitions[battleFloor.kind.ToString()];
		return shopDef.levels[battleFloor.level - 1].costOre + Tower.sharedTower.floors.Count * Sheets.gameSheet.floorPriceStep;
	}

	public bool AnyFloorAffordable() {
		for (int i = 0; i < FloorCount; i++) {
			if (Price(i) <= Game.manager.Ore) {
				return true;
			}
		}
		return false;
	}

	/// <summary>Prices follow the tower's height; a button works only while its floor can be paid for.</summary>
	void Update() {
		for (int i = 0; i < FloorCount; i++) {
			int price = Price(i);
			floorPrices[i].text = price.ToString();
			floorButtons[i].isEnabled = price <= Game.manager.Ore;
		}
	}

	public void BuildFloor1() {
		BuildFloor(0);
	}

	public void BuildFloor2() {
		BuildFloor(1);
	}

	public void BuildFloor3() {
		BuildFloor(2);
	}

	/// <summary>Pays the floor's price and builds it on top of the tower.</summary>
	public void BuildFloor(int index) {
		if (index >= FloorCount || Game.manager.thePlayer.isDead) {
			return;
		}
		int price = Price(index);
		if (price > Game.manager.Ore) {
			return;
		}
		BattleFloor battleFloor = HQ.center.playerState.battleFloors[index];
		Game.manager.SpendOre(price);
		Tower.sharedTower.AddFloor(battleFloor.kind, battleFloor.level);
		InGameUI.manager.incrementUsedFloorForGA(battleFloor.kind.ToString(), index + 1);
		Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();
	}
}
