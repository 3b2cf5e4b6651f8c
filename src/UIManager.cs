/*
 * Controls the menu scene's UI: it registers itself on HQ.center in Awake, wires up the map, shop,
 * battle-prep screen and zeppelin locator in Start, and switches between them in button handlers.
 * The map view, the battle screen and the item shop are toggled as groups. showBattleScreen and
 * onBackClickHandler move between the map and the battle screen, while onUpgradesClickHandler and
 * TryToCloseShop move into and out of the shop, with backToBattleScreen recording where to return.
 * The shop is forced hidden at the end of every frame until makeShopAccessible is called. Several
 * handlers add or remove onBackClickHandler on EventManager's back-button event, and the currency
 * buttons open the shop's real-money tab behind tutorial gates.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public GameObject headerPanel;
	public GameObject mainPanel;
	public GameObject cornerElements;
	public GameObject itemShop;
	public GameObject anchor;
	public GameObject winButton;
	public GameObject zeppelinButton;
	public GameObject mapScrollPanel;
	public GameObject kingIcon;
	public GameObject map;
	public GameObject lowClouds;
	public GameObject highClouds;
	public GameObject skyPanel;
	public GameObject battleScreen;
	public GameObject battleLoadingScreen;
	public GameObject uiCamera;
	public GameObject settingsButton;
	public GameObject gameServicesButton;

	public PrePreBattlePopup prePreBattlePopup;
	public GameObject credits;
	public UIButton battleButton;
	public GameObject navBar;
	public GameObject menuBottomMainTabs;
	public GameObject navBarBack;
	public GameObject GPGSPanel;

	public GameObject gameCenterPanel;
	public MapTutorialPanel mapTutorialPanel;
	public GameObject DarkBlockBackground;

	[HideInInspector]
	public ItemShopConfirmPanelGUI itemShopConfirmPanelGUI;
	[HideInInspector]
	public ItemShopGUI itemShopGUI;
	[HideInInspector]
	public UIScrollView uiScrollViewMap;
	[HideInInspector]
	public UIScrollMap uiScrollMap;
	[HideInInspector]
	public UIRoot uiRoot;
	[HideInInspector]
	public UIPanel uiRootPanel;
	[HideInInspector]
	public UISprite screenSprite;
	[HideInInspector]
	public MapUI mapUI;
	[HideInInspector]
	public Map mapScript;
	/// <summary>
	/// When true, showZeppelinLocator treats every request as a request to hide.
	/// </summary>
	[HideInInspector]
	public bool surpressZeppelinLocator;
	[HideInInspector]
	public BattleScreenGUI battleScreenGUI;
	/// <summary>
	/// Bounds of the ScreenBounds sprite relative to the UI camera, computed once in Start.
	/// </summary>
	[HideInInspector]
	public Bounds screenBounds;
	/// <summary>
	/// Set on entering the battle-prep screen and cleared by each handler that leaves it; being
	/// static, it is shared by every instance.
	/// </summary>
	public static bool enterInBattleScreen = false;

	private GameObject mapPanel;
	private Zeppelin zeppelin;
	private GameObject zeppelinLocatorBlinkingSprite;
	/// <summary>
	/// Set when the shop is opened from the battle screen; TryToCloseShop then skips re-showing the
	/// map, and openBSAfterReturnFromShop clears it.
	/// </summary>
	private bool backToBattleScreen;
	private bool shopInitialized = false;
	/// <summary>
	/// While false, LateUpdate hides the shop every frame and onUpgradesClickHandler ignores taps;
	/// makeShopAccessible sets it.
	/// </summary>
	[HideInInspector]
	public bool shopAccesible = false;
	private bool upgradeIsOpen = false;

	private void Awake()
	{
		// Registering here makes this manager reachable as HQ.center.uiManager before Start runs,
		// which Start relies on when it computes screenBounds through that path.
		HQ.center.SayHi();
		HQ.center.uiManager = this;
		this.uiRoot = GetComponent<UIRoot>();
		this.uiRootPanel = GetComponent<UIPanel>();
		this.battleButton.isEnabled = true;
	}

	private void Start()
	{
		// Each saved volume is read and written back, which applies it through the setter.
		float sfxVolume = HQ.GetLevelSFXVolume();
		HQ.SetLevelSFXVolume(sfxVolume);

		float musicVolume = HQ.GetLevelMusicVolume();
		HQ.SetLevelMusicVolume(musicVolume);

		this.map.SetActive(true);
		// The map's parent is the map panel, which also carries the scroll components used to
		// scroll to and mark map targets.
		this.mapPanel = this.map.transform.parent.gameObject;
		this.mapScript = this.map.GetComponent<Map>();

		this.uiScrollMap = this.mapPanel.GetComponent<UIScrollMap>();
		this.uiScrollViewMap = this.mapPanel.GetComponent<UIScrollView>();
	
		this.showMap(true);
		this.mapUI = uiCamera.GetComponent<MapUI>();
		this.mainPanel.SetActive(true);
		this.cornerElements.SetActive(true);
		this.anchor.SetActive(true);
		this.itemShop.SetActive(false);
		this.kingIcon.SetActive(false);
		this.battleScreen.SetActive(false);

		this.showZeppelinLocator(false);
		this.zeppelin = this.mapPanel.transform.Find("Zeppelin").gameObject.GetComponent<Zeppelin>();

		this.winButton.SetActive(false);
		this.battleScreen.SetActive(false);
		this.battleLoadingScreen.SetActive(false);
		this.prePreBattlePopup.gameObject.SetActive(false);

		this.itemShopGUI = this.itemShop.GetComponent<ItemShopGUI>();
        
		this.itemShopConfirmPanelGUI = this.itemShopGUI.confirmPanel.GetComponent<ItemShopConfirmPanelGUI>();

		// The ScreenBounds sprite is only measured: its bounds are taken relative to the UI
		// camera, and the sprite is then hidden.
		this.screenSprite = this.uiCamera.transform.Find("ScreenBounds").GetComponent<UISprite>();
		this.screenBounds = HQ.center.uiManager.screenSprite.CalculateBounds(this.uiCamera.transform);
		this.screenSprite.gameObject.SetActive(false);

		this.battleScreenGUI = this.battleScreen.GetComponent<BattleScreenGUI>();

		this.refreshAllAlerts();

		// Cached so showZeppelinLocator can switch the blink on when the button reappears.
		this.zeppelinLocatorBlinkingSprite = this.zeppelinButton.transform.FindChild("AlertSprite").gameObject;

		this.surpressZeppelinLocator = false;

		DailyReward.OpenDailyReward();
		var sprite = this.gameServicesButton.GetComponent<UISprite>();
		sprite.spriteName = "topbar_btn_googleplay";
		// The on/off pair leaves the panel hidden, but it has been activated once, so any Awake on
		// its components has already run.
		this.GPGSPanel.SetActive(true);
		this.GPGSPanel.SetActive(false);

	}

	void Update()
	{
		// On the first frame the shop is activated once; unless it is already accessible,
		// LateUpdate switches it off again before the frame ends.
		if (!this.shopInitialized)
		{
			this.itemShop.SetActive(true);

			this.shopInitialized = true;
		}
	}

	void LateUpdate()
	{
		// Runs every frame: while the shop is not accessible it is forced inactive, which also
		// undoes any SetActive(true) on itemShop made earlier in the same frame, such as the one
		// in onBackClickHandler.
		if (this.shopInitialized && !this.shopAccesible)
		{
			this.itemShop.SetActive(false);
		}
	}

	/// <summary>
	/// Lifts the LateUpdate hiding and shows the shop at once.
	/// </summary>
	public void makeShopAccessible()
	{
		this.shopAccesible = true;
		this.itemShop.SetActive(true);
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Tab alerts are refreshed only while the shop GUI exists and is active; the shop-button check
	/// runs in every case.
	/// </summary>
	public void refreshAllAlerts()
	{
		if (this.itemShopGUI != null && this.itemShopGUI.gameObject.activeSelf)
		{
			this.itemShopGUI.refreshAllTabAlerts();
		}

		this.refreshShopButtonAlert();
	}

	/// <summary>
	/// ORs together whether HQ.center.checkAlerts returns a non-null result for stats, for the
	/// default power item of each hero in the map sheet, for floors and for powers in general; once
	/// the value becomes true it stays true.
	/// </summary>
	public void refreshShopButtonAlert()
	{
		bool showShopAlert = HQ.center.checkAlerts(Alert.Kind.STATS, string.Empty, string.Empty) != null;

		foreach (KeyValuePair<string, HeroDef> kvp in Sheets.mapSheet.heroDefs)
		{
			HeroDef heroDef = kvp.Value;
			// Each hero's default power kind, turned into a string, is the key into the power item
			// sheet, and the item name plus the hero prefab name narrow the POWER alert check.
			ShopItemDefinition shopItemDef = Sheets.powerItemSheet.shopItemDefinitions[heroDef.defaultPowerKind.ToString()];
			bool showPowerAlert = HQ.center.checkAlerts(Alert.Kind.POWER, shopItemDef.name, heroDef.prefabName) != null;

			showShopAlert = showShopAlert || showPowerAlert;
		}

		showShopAlert = showShopAlert || HQ.center.checkAlerts(Alert.Kind.FLOOR, string.Empty, string.Empty) != null;
		showShopAlert = showShopAlert || HQ.center.checkAlerts(Alert.Kind.POWER, string.Empty, string.Empty) != null;

	}

	/// <summary>
	/// The panel is fetched with inactive children included, because it deactivates itself after
	/// the last entry; indexing [0] requires at least one such panel under this object.
	/// </summary>
	public void announce(string announcement, string targetName, Alert.Kind alertKind)
	{
		UIAnnouncement announcementPanel = this.GetComponentsInChildren<UIAnnouncement>(true)[0];
		announcementPanel.enqueueAnnouncement(announcement, targetName, alertKind);
		announcementPanel.showAnnouncementsFromThisTurn();
	}

	/// <summary>
	/// The three close handlers differ only in the flag passed to TryToCloseShop, which matters
	/// only on the real-money tab; the map's own close step runs only when closing was allowed.
	/// </summary>
	public void onShopCloseClickHandlerThatAlwaysClosesShop()
	{
		if (this.TryToCloseShop(false))
		{
			this.mapScript.closeShopOnCloseButton();
		}
	}

	public void onBackButtonClickHandlerThatDecidesHowToClose()
	{
		if (this.TryToCloseShop(true))
		{
			this.mapScript.closeShopOnCloseButton();
		}
	}

	public void onBackButtonClickHandlerThatAlwaysClosesShop()
	{
		if (this.TryToCloseShop(false))
		{
			this.mapScript.closeShopOnCloseButton();
		}
	}

	/// <summary>
	/// Returns true when the shop is missing or already hidden, and false while the shop or
	/// mage-unlock tutorial is midway, leaving the shop open. Otherwise it starts closing and
	/// returns true. Only closes that go back to the map re-enable map clicks and show the map; a
	/// shop opened from the battle screen leaves the map hidden.
	/// </summary>
	public bool TryToCloseShop(bool decideHowToClose)
	{
		if (this.itemShop == null || !this.itemShop.activeSelf)
		{
			return true;
		}

		if (HQ.center.tutorialState.shopOpenTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone)
		{
			return false;
		}

		if (HQ.center.tutorialState.mageUnlockOpenShopStarted && !HQ.center.tutorialState.mageUnlockSelectDone)
		{
			return false;
		}
		// The real-money tab has its own leave path, which receives decideHowToClose; every other
		// tab closes through startClosingShop.
		if (itemShopGUI.tabAlertKind == Alert.Kind.RM_STORE)
		{
			itemShopGUI.leaveRMStore(decideHowToClose);
		}
		else
		{
			itemShopGUI.startClosingShop(false);

		}

		if (this.backToBattleScreen)
		{
			return true;
		}

		Map.manager.enableClicking();
		this.showMap(true);
		return true;
	}

	/// <summary>
	/// Re-enters the battle-prep screen after a shop visit, rebuilding its lists from fresh item
	/// counts before showing it, and clears backToBattleScreen so the next shop close returns to
	/// the map.
	/// </summary>
	public void openBSAfterReturnFromShop()
	{
		BackButtonMenager.handleBackButton = true;
		enterInBattleScreen = true;
		this.mainPanel.SetActive(false);
		HQ.center.prepareItemDefListsAndCountEnabledItems();
		this.battleScreenGUI.rebuildAllLists();
		this.battleScreen.SetActive(true);

		backToBattleScreen = false;
	}

	public void onWinButtonClickHandler()
	{
		
	}

	/// <summary>
	/// Switches from the map to the battle-prep screen and subscribes onBackClickHandler to the
	/// back-button event; each call adds one subscription, and each leaving handler removes one.
	/// </summary>
	public void showBattleScreen()
	{
		Debug.Log("2 - ovde!");
        EventManager.manager.onBackButtonClick += new EventManager.BackButtonDelegate(this.onBackClickHandler);
		BackButtonMenager.handleBackButton = true;
		enterInBattleScreen = true;
		this.mainPanel.SetActive(false);
		this.navBar.SetActive(false);
        this.menuBottomMainTabs.SetActive(false);
		this.itemShop.SetActive(false);
		this.battleScreen.SetActive(true);
		this.skyPanel.SetActive(false);
		this.showMap(false);
	}

	/// <summary>
	/// Toggles the clouds, the map panel and the zeppelin locator together; the locator still obeys
	/// surpressZeppelinLocator.
	/// </summary>
	public void showMap(bool enable)
	{
		this.lowClouds.SetActive(enable);
		this.highClouds.SetActive(enable);
		this.mapPanel.SetActive(enable);
		this.showZeppelinLocator(enable);
	}

	/// <summary>
	/// The battle button stays disabled from here on, and only Awake enables it again.
	/// </summary>
	public void onBattleClickHandler()
	{
		AudioController.Play("button");
		this.battleButton.isEnabled = false;
		Debug.Log("BRRRRR!!!");
		// Removing a newly created delegate works because delegates compare equal by target and
		// method, so this removes the one added in showBattleScreen.
		EventManager.manager.onBackButtonClick -= new EventManager.BackButtonDelegate(this.onBackClickHandler);
		enterInBattleScreen = false;
		HQ.center.showBSTutorialArrow = false;
		this.goToBattleAndDontLookBack();
	}

	/// <summary>
	/// Commits the battle-prep selection, picks the island to attack, saves the map state, records
	/// gold and zeroes the per-level counters, then shows the loading screen.
	/// </summary>
	public void goToBattleAndDontLookBack()
	{
        HQ.center.gameAnalyticsEvents.incLevelAttempts();
		HQ.center.playerState.preBattleSelectionsResetDone = false;
		HQ.center.pourBattlePrepSelectionIntoBattle();
        HQ.center.gameAnalyticsEvents.levelPowersChosen();
        HQ.center.gameAnalyticsEvents.levelFloorsChosen();
        MapIsland zeppelinIsland = this.zeppelin.currentIsland.GetComponent<MapIsland>();
		MapIsland destinationIsland = null;

		// The zeppelin's island is used when its state object is the current island; otherwise the
		// island is looked up on the map by the current island's name.
		if (zeppelinIsland.myState == HQ.center.currentIsland)
		{
			destinationIsland = zeppelinIsland;
		}
		else
		{
			Map map = this.map.GetComponent<Map>();
			destinationIsland = map.findIsland(HQ.center.currentIsland.name);
		}

		HQ.center.islandType = destinationIsland.getIslandType();
		destinationIsland.doAttackBookkeeping();
		HQ.center.prepareSelectedHeroStatsForTheBattle();
		HQ.center.saveCurrentMapState(destinationIsland.myState);

		// Example: with 250 gold on entry, coinsOnLevelStart becomes 250 and both per-level
		// collection counters start from 0.
		HQ.center.coinsOnLevelStart = HQ.center.currency.gold;
		HQ.center.coinsColletedInLevel = 0;
		HQ.center.gemsCollectedInLevel = 0;

		this.battleLoadingScreen.SetActive(true );
    }

	/// <summary>
	/// Returns from battle prep to the map and reopens the pre-battle popup for the island named by
	/// HQ.center.tappedIslandName, so that island must exist on the map. The shop is reactivated
	/// here, but LateUpdate hides it again unless it is accessible.
	/// </summary>
	public void onBackClickHandler()
	{
		AudioController.Play("button");
		EventManager.manager.onBackButtonClick -= new EventManager.BackButtonDelegate(this.onBackClickHandler);
		enterInBattleScreen = false;
		HQ.center.pourBattlePrepSelectionIntoBattle();
		mapScript.anyIslandTapped = false;
		this.skyPanel.SetActive(true);
		this.itemShop.SetActive(true);
		this.battleScreenGUI.hideTutorialObjects();
        HQ.center.uiManager.menuBottomMainTabs.SetActive(true);
        HQ.center.uiManager.navBar.SetActive(true);
        this.battleScreen.SetActive(false);
        this.showMap(true);
		PrePrePopupDef def = this.mapScript.findIsland (HQ.center.tappedIslandName).fillPrePrePopupDef ();
		this.prePreBattlePopup.openPanel (def);
		this.gameServicesButton.SetActive(true);
	}


	/// <summary>
	/// The back handler is removed after the accessibility check, so a blocked tap leaves the
	/// battle screen's back button working.
	/// </summary>
	public void onUpgradesClickHandler()
	{
		AudioController.Play("button");
		if (!this.shopAccesible)
		{
			return;
		}
		EventManager.manager.onBackButtonClick -= new EventManager.BackButtonDelegate(this.onBackClickHandler);
		enterInBattleScreen = false;
		this.mainPanel.SetActive(true);
        this.itemShop.SetActive(true);

		this.winButton.SetActive(false);
	
		ItemShopGUI itemShopGUI = this.itemShop.GetComponent<ItemShopGUI>();

		this.battleScreenGUI.hideTutorialObjects();
		this.battleScreenGUI.gameObject.SetActive(false);

		// Records the return target, so TryToCloseShop does not show the map when this shop
		// closes.
		this.backToBattleScreen = true;
		itemShopGUI.openShopFromBattleScreen();
	}

	public void onAnnouncementsClickHandler()
	{
		AudioController.Play("button");
	}

	public void onZeppelinTapHandler()
	{
	}

	/// <summary>
	/// Ignored while a map scroll has started but not reached its target; otherwise it hides the
	/// locator's alert sprite and scrolls the map to the zeppelin.
	/// </summary>
	public void onZeppelinButtonClickHandler()
	{
		AudioController.Play("button");
		if (this.uiScrollMap.scrollingStarted && !this.uiScrollMap.reachedTarget)
		{
			return;
		}
		this.zeppelinButton.transform.FindChild("AlertSprite").gameObject.SetActive(false);
		this.uiScrollMap.scrollMap(this.zeppelin.gameObject, false, true);
	}

	/// <summary>
	/// Gate order: any open princess bubble is hidden, then the tap is refused with a bubble
	/// between the first and second island, then during the mage-unlock tutorial until its
	/// selection is done. Only after all gates pass does the real-money tab open with the coin
	/// sheet.
	/// </summary>
	public void onCoinPlusButtonClickHandler()
	{
		AudioController.Play("button");

		if(PrincessBubbleMap.IsShown()){
			PrincessBubbleMap.Hide();
		}

		if(mapScript.betweenFirstAndSecondIsland() ){
			PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
			return;
		}

		if (mapScript.justConqueredWizardUnlockIsland() || HQ.center.tutorialState.mageUnlockOpenShopStarted || HQ.center.tutorialState.mageUnlockSelectStarted)
        {
			if (!HQ.center.tutorialState.mageUnlockSelectDone)
			{
				PrincessBubbleMap.Show("Don't fool around, tap the wizard!", false, 4f);
				return;
			}
		}
		SendGAEvents.instanc.OpenRMStore("counter");
		HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions,RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON,true,"coins",false);       
        HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.RM_STORE, 2);        
	}

	/// <summary>
	/// Same gates as the coin button, plus one for the shop-unlock island before the upgrade
	/// tutorial has started; on success the real-money tab opens with the gem sheet.
	/// </summary>
	public void onGemPlusButtonClickHandler()
	{
		AudioController.Play("button");

		if(PrincessBubbleMap.IsShown()){
			PrincessBubbleMap.Hide();
		}

		if(mapScript.betweenFirstAndSecondIsland() ){
			PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
			return;
		}
		if(mapScript.justConqueredShopUnlockingIsland() && !HQ.center.tutorialState.shopUpgradeTutorialStarted){
			PrincessBubbleMap.Show("Not there, look where the finger is pointing!", false, 4f);
			return;
		}
		if (mapScript.justConqueredWizardUnlockIsland() || HQ.center.tutorialState.mageUnlockOpenShopStarted || HQ.center.tutorialState.mageUnlockSelectStarted)
        {
			if (!HQ.center.tutorialState.mageUnlockSelectDone)
			{
				PrincessBubbleMap.Show("Don't fool around, tap the wizard!", false, 4f);
				return;
			}
		}	
		SendGAEvents.instanc.OpenRMStore("counter");
		HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions,RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON,true,"coins",false);        
        HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.RM_STORE, 3);        
	}

	public void onGameServicesClickHandler()
	{
		AudioController.Play("button");
		onGooglePlayButtonClickHandler();
	}

	/// <summary>
	/// Each call adds the panel's close handler to the back-button event one more time.
	/// </summary>
	public void onGooglePlayButtonClickHandler()
	{
		this.GPGSPanel.SetActive(true);
		EventManager.manager.onBackButtonClick += new EventManager.BackButtonDelegate(this.GPGSPanel.GetComponent<GPGSPanel>().closeClickHandler);

	}

	/// <summary>
	/// Unauthenticated players get the panel held in gameCenterPanel, while authenticated players
	/// go straight to achievements.
	/// </summary>
	public void onAppleGameCenterClickHandler()
	{
		if (!HQ.center.socialService.IsAuthenticated) 
		{
			this.gameCenterPanel.SetActive (true);
		} 
		else 
		{
			HQ.center.socialService.ShowAchievements ();
		}
	}

	public void onSettingsButtonClickHandler()
	{
		AudioController.Play("button");
		SettingPanelGUI.OpenSettingPanel();

	}

	/// <summary>
	/// Suppression overrides enable. The blinking alert sprite is switched on only when the button
	/// goes from inactive to active; if the button is already showing, the sprite keeps its state.
	/// Example: when the button is hidden, showMap(true) restarts the blink, and a second
	/// showMap(true) leaves it as it is.
	/// </summary>
	public void showZeppelinLocator(bool enable)
	{
		if (this.surpressZeppelinLocator)
		{
			enable = false;
		}

		bool enablingZeppelinLocator = false;
		if (enable && !this.zeppelinButton.activeSelf)
		{
			enablingZeppelinLocator = true;
		}

		this.zeppelinButton.SetActive(enable);
		if (enablingZeppelinLocator)
		{
			this.zeppelinLocatorBlinkingSprite.SetActive(enable);
		}
			
	}

	/// <summary>
	/// Only shows a princess bubble; the tab stays locked.
	/// </summary>
	public void lockedShopTabButtonClickHandler()
	{
		PrincessBubbleMap.Show("Conquer island 3 to unlock these!", false, 3f);
	}
}
