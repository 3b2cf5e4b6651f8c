using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of hero buttons (the shop's heroes tab and the battle screen): one per MapSheet hero,
/// cloned from the template row. Tapping a hero selects it; an unlocked hero also becomes the
/// player's hero. A hero is unlocked once its own power (HeroDef.defaultPowerKind) is owned.
/// </summary>
public class HeroList : MonoBehaviour {

	/// <summary>The first hero button: SelectableItemGUI, with IconSprite, NameLabel, Lock, SelectedSprite and AlertSprite children.</summary>
	public GameObject heroItemTemplate;
	/// <summary>Distance between two hero buttons.</summary>
	public float itemSpacing = 120f;

	[HideInInspector]
	public HeroItemDefinition selectedHeroDef;
	/// <summary>The listed heroes, in MapSheet order.</summary>
	[HideInInspector]
	public List<HeroItemDefinition> itemDefList = new List<HeroItemDefinition>();
	/// <summary>False asks for the list to be filled again (next Update); true once it has been.</summary>
	[HideInInspector]
	public bool listRefilled;

	List<GameObject> heroItems = new List<GameObject>();

	void Awake() {
		fillList();
	}

	void Update() {
		if (!listRefilled) {
			fillList();
		}
	}

	/// <summary>
	/// Makes one button per hero with its lock state, keeping the selected hero (else the player's
	/// hero, else the first unlocked one).
	/// </summary>
	public void fillList() {
		string heroToSelect = selectedHeroDef != null ? selectedHeroDef.heroID : HQ.center.playerState.selectedHero;
		itemDefList.Clear();
		foreach (HeroDef heroDef in Sheets.mapSheet.heroDefs.Values) {
			HeroItemDefinition itemDef = new HeroItemDefinition(heroDef.prefabName);
			itemDef.locked = HQ.center.mapState.powerItemStates[(int)heroDef.defaultPowerKind].currentLevel == 0;
			itemDefList.Add(itemDef);
		}

		for (int i = 1; i < heroItems.Count; i++) {
			UIEventListener.Get(heroItems[i]).onClick -= onHeroTapHandler;
			Destroy(heroItems[i]);
		}
		heroItems.Clear();
		for (int i = 0; i < itemDefList.Count; i++) {
			GameObject item = heroItemTemplate;
			if (i > 0) {
				item = Instantiate(heroItemTemplate, heroItemTemplate.transform.position, heroItemTemplate.transform.rotation) as GameObject;
				item.transform.parent = heroItemTemplate.transform.parent;
				item.transform.localScale = heroItemTemplate.transform.localScale;
				item.transform.localPosition = heroItemTemplate.transform.localPosition + new Vector3(i * itemSpacing, 0f, 0f);
				item.name = "HeroItem" + (i + 1);
			}
			// Added once, also on a refill of the template.
			UIEventListener.Get(item).onClick -= onHeroTapHandler;
			UIEventListener.Get(item).onClick += onHeroTapHandler;
			item.GetComponent<SelectableItemGUI>().itemDefinition = itemDefList[i];
			heroItems.Add(item);
		}

		selectedHeroDef = null;
		foreach (HeroItemDefinition itemDef in itemDefList) {
			if (itemDef.heroID == heroToSelect) {
				selectHero(heroToSelect);
			}
		}
		listRefilled = true;
		if (selectedHeroDef == null && itemDefList.Count > 0) {
			selectFirstUnlockedHero();
		}
	}

	/// <summary>Selects the first unlocked hero (the first hero when none is) and makes it the player's hero.</summary>
	public void selectFirstUnlockedHero() {
		if (itemDefList.Count == 0) {
			fillList();
		}
		HeroItemDefinition first = itemDefList[0];
		foreach (HeroItemDefinition itemDef in itemDefList) {
			if (!itemDef.locked) {
				first = itemDef;
				break;
			}
		}
		HQ.center.playerState.selectedHero = first.heroID;
		selectHero(first.heroID);
	}

	/// <summary>
	/// Marks the hero selected. An unlocked hero becomes the player's hero, and the shop's heroes
	/// tab shows it; a locked one is only shown.
	/// </summary>
	public void selectHero(string heroID) {
		foreach (HeroItemDefinition itemDef in itemDefList) {
			itemDef.selected = itemDef.heroID == heroID;
			if (itemDef.selected) {
				selectedHeroDef = itemDef;
			}
		}
		refreshItems();
		if (!selectedHeroDef.locked && HQ.center.playerState.selectedHero != heroID) {
			HQ.center.playerState.selectedHero = heroID;
			ItemShopGUI itemShopGUI = shopOfThisList();
			if (itemShopGUI != null) {
				itemShopGUI.setIconToSelectedHero();
			}
		}
	}

	/// <summary>A tap on a hero button.</summary>
	public void onHeroTapHandler(GameObject heroItem) {
		AudioController.Play("button");
		HeroItemDefinition itemDef = heroItem.GetComponent<SelectableItemGUI>().itemDefinition;
		HeroDef heroDef = Sheets.mapSheet.heroDefs[itemDef.heroID];
		TutorialState tutorialState = HQ.center.tutorialState;
		// The wizard unlock tutorial waits for the wizard to be picked.
		if (tutorialState.mageUnlockSelectStarted && !tutorialState.mageUnlockSelectDone) {
			if (heroDef.defaultPowerKind != PowerSheet.Kind.WIZARD) {
				PrincessBubbleMap.Show("Don't fool around, just tap the Wizard icon!", false, -1f);
				return;
			}
			tutorialState.mageUnlockSelectDone = true;
			PrincessBubbleMap.Hide();
			HQ.center.uiManager.mapTutorialPanel.mageUnlockSelectFinger.SetActive(false);
		}
		selectHero(itemDef.heroID);
		ItemShopGUI itemShopGUI = shopOfThisList();
		if (itemShopGUI != null && itemShopGUI.isOpen() && itemShopGUI.tabAlertKind == Alert.Kind.STATS) {
			itemShopGUI.switchTabTo(Alert.Kind.STATS, 0);
		}
		HQ.center.SaveGame();
	}

	/// <summary>The player has seen the selected hero: its "unlocked" alert goes.</summary>
	public void removeUnlockedHeroAlertIfAny() {
		if (selectedHeroDef == null) {
			return;
		}
		Alert alert = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED, selectedHeroDef.heroID, selectedHeroDef.heroID);
		if (alert != null) {
			HQ.center.alerts.Remove(alert);
			refreshAllHeroAlerts();
		}
	}

	/// <summary>Each hero's dot shows while the hero has an unlock, stat or own-power alert.</summary>
	public void refreshAllHeroAlerts() {
		for (int i = 0; i < heroItems.Count && i < itemDefList.Count; i++) {
			string heroID = itemDefList[i].heroID;
			HeroDef heroDef = Sheets.mapSheet.heroDefs[heroID];
			string powerName = Sheets.powerItemSheet.shopItemDefinitions[heroDef.defaultPowerKind.ToString()].name;
			bool alert = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED, heroID, heroID) != null
				|| HQ.center.checkAlerts(Alert.Kind.STATS, string.Empty, heroID) != null
				|| HQ.center.checkAlerts(Alert.Kind.POWER, powerName, heroID) != null;
			heroItems[i].transform.Find("AlertSprite").gameObject.SetActive(alert);
		}
	}

	/// <summary>Shows each hero button's icon, name, lock and selection.</summary>
	void refreshItems() {
		for (int i = 0; i < heroItems.Count && i < itemDefList.Count; i++) {
			HeroItemDefinition itemDef = itemDefList[i];
			HeroDef heroDef = Sheets.mapSheet.heroDefs[itemDef.heroID];
			Transform item = heroItems[i].transform;
			item.Find("IconSprite").GetComponent<UISprite>().spriteName = "hero_" + heroDef.iconName + (itemDef.locked ? "_gray" : string.Empty);
			item.Find("NameLabel").GetComponent<UILabel>().text = heroDef.name;
			item.Find("Lock").gameObject.SetActive(itemDef.locked);
			item.Find("SelectedSprite").gameObject.SetActive(itemDef.selected);
		}
		refreshAllHeroAlerts();
	}

	/// <summary>The item shop, when this is its heroes list.</summary>
	ItemShopGUI shopOfThisList() {
		ItemShopGUI itemShopGUI = HQ.center.uiManager != null ? HQ.center.uiManager.itemShopGUI : null;
		return itemShopGUI != null && itemShopGUI.heroList == this ? itemShopGUI : null;
	}
}
