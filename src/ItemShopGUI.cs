/*
 * Runs a sliding shop panel with five tabs: towers, powers, hero stats, the real-money store and
 * the guide book. Opening runs startOpeningShop, then the slide in Update, then
 * finalizeShopOpening; closing mirrors it and ends in finalizeShopClosing, which usually clears
 * the item rows. Every tab change passes through switchTabTo, which clears rows, re-anchors the
 * scroll view, clones the template row per card via fillShop and FillButtonData, and restyles the
 * tab buttons. Buy taps go through onBuyTapHandler and softPurchase, which spend currency, level
 * the item and refill rows. Back-button handlers are swapped as the shop opens, closes or visits
 * the store.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;



public class ItemShopGUI : MonoBehaviour {

	/// <summary>
	/// Rows currently shown, in top-to-bottom order, the template row included. fillShop appends to
	/// it and clearShop empties it; RefreshItems, SetEnabledForAllButtons and enableScrolling walk
	/// it, so it must match the rows under the scroll view.
	/// </summary>
	private ArrayList itemButtons = new ArrayList();
	public GameObject confirmPanel;
	public GameObject tabsPanel;
	public UILabel tabLabel;
	public UISprite tabLabelBg;
	private GameObject tabSelectorDecoration;
	public GameObject heroPanel;
	public GameObject heroSelector;
	public UILabel heroDescLabel;
	public UILabel heroNameLabel;
	public GameObject templateItem;
	public GameObject scrollView;
	public GameObject alertArrowUp;
	public GameObject alertArrowDown;
	public GameObject continueToMapButton;
	
	public GameObject parchmentShort;
	public GameObject parchmentFull;
	public GameObject locatorOpenPosition;
	public GameObject locatorClosedPosition;
	public GameObject levelBarLocator;
	public GameObject shopTutorialArrow;
	public PrincessBubbleMap bubbleMap;
	public GameObject backgroundPanel;

	public GameObject statsButton;
	public GameObject floorsButton;
	public GameObject powersButton;
	public GameObject guideBookButton;
	public GameObject rmStoreButton;

	public GameObject threeInOnePage;
	public GameObject guideBookPage;
	public GameObject rmShopPage;
	public GameObject guideBookInStore;
	public GameObject rmShopInStore;

	public GameObject slidingCoverPanel;
	[HideInInspector]
	public HeroList heroList;
	UIScrollView uiScroll;
	
	private UIWidget templateItemWidget;
	/// <summary>
	/// Collapsed height of one row, measured once in Start from the template's bounds. fillShop
	/// steps each row down by exactly this amount, and row-height math in
	/// calculateItemHeightDependingOnDescription scales from it.
	/// </summary>
	private float templateItemHeight;
	/// <summary>
	/// Relative top anchor of the scroll view as laid out in the scene. switchTabTo uses it only
	/// for the STATS tab, which leaves room above the list for the hero panel; the other item tabs
	/// use the full value below.
	/// </summary>
	private float scrollViewShortTopAnchorValue;
	private float scrollViewShortBottomAnchorValue;
	/// <summary>
	/// Relative top anchor applied to the scroll view panel on the tower and power tabs, so the
	/// list starts higher than on the STATS tab.
	/// </summary>
	private float scrollViewFullTopAnchorValue = 0.9f;
	private float scrollViewFullBottomAnchorValue;
	private float itemTopAnchorInitValue;

	[HideInInspector]
	public ItemShopAlertArrow alertArrowUpGUI;
	[HideInInspector]
	public ItemShopAlertArrow alertArrowDownGUI;

	[HideInInspector]
	public GameObject lastBuyButtonClicked;

	public Alert.Kind tabToReturnToFromRMStoreWhenItWasOpenedFromUpgrades;

	private Color rushButtonLabelColor;
	
	[HideInInspector]
	public bool scrollViewInitialized = false;
	[HideInInspector]
	public float descYExpandFactor = 4f;
	[HideInInspector]
	public Bounds currentScrollViewBounds;
	private Bounds scrollViewBoundsShort;
	private Bounds scrollViewBoundsFull;

	/// <summary>
	/// Four slide-state flags. They start closed; startOpeningShop sets opening and clears closed,
	/// Update sets open when the slide reaches the top, startClosingShop sets closing, and Update
	/// sets closed when it reaches the bottom. Mid-slide, open and closed are both false.
	/// </summary>
	private bool open = false;
	private bool opening = false;
	private bool closing = false;
	private bool closed = true;
	[HideInInspector]
	public bool openedFromBattleScreen = false;
	private bool switchingTabDueToOpeningFromBattleScreen = false; // Optimization to avoid doing it on OnEnable.

	private bool framePassedBeforeOpeningFromRealMoneyShop = false;

	private
	int numOpeningFrames = 10;
	/// <summary>
	/// When set, the next opening or closing frame in Update jumps straight to the target position
	/// and then clears the flag, so only one slide is skipped.
	/// </summary>
	private bool openingWithoutASlide;
	private bool closingWithoutASlide;
	private Vector3 closedPosition;
	private Vector3 openPosition;
	/// <summary>
	/// Per-frame vertical step of the slide, computed in Start from the two locator positions.
	/// </summary>
	private float yDistance;
	[HideInInspector]
	private UIWidget openPositionWidget;
	[HideInInspector]
	private UIWidget closedPositionWidget;
	/// <summary>
	/// Hold the slide in Update until the shop has settled: at least one frame must pass after
	/// fillShop, and on the STATS tab the hero list must also report listRefilled.
	/// </summary>
	private bool waitForSubPanels;
	private bool framePassedAfterFilling;
	
	[HideInInspector]
	public int heroTabIndex = 2;
	/// <summary>
	/// Index of the selected tab, or -1 before the first switchTabTo; setIconToSelectedHero only
	/// restyles the selected tab once it is set.
	/// </summary>
	int tabIndex = -1;
	/// <summary>
	/// Four parallel lists indexed by tab position. Start fills all of them in the same floors,
	/// powers, stats, store, guide order, and toggleTabButton reads them by that index.
	/// </summary>
	List<GameObject> tabButtons = new List<GameObject>();
	List<string> tabButtonSpriteNames = new List<string>();
	List<string> tabButtonBgSpriteNames = new List<string>();
	List<float> tabButtonYs = new List<float>();

	[HideInInspector]
	public Alert.Kind tabAlertKind = Alert.Kind.STATS;
	
	private Color buyButtonLabelColor;
	private Color buyButtonLabelEffectColor;
	private Color navbarButtonLabelColor;

	private GameObject navBarBackButton;
	
	[HideInInspector]
	private Color priceColorInsufficient = new Color(0.77254f, 0.101f, 0.101f, 1f);
	[HideInInspector]
	private Color priceGreyedOut = new Color(102/255f, 102/255f, 102/255f, 1f);
	
	/// <summary>
	/// Sub-tab handed to the real-money store's switchToTab whenever the store was not called from
	/// the map plus button.
	/// </summary>
	public int lastTabClict;
	/// <summary>
	/// Snapshot of the guide book's matrix tab and selected class names, taken and restored around
	/// ReloadAllElementsInEachMatrix in finalizeShopClosing so the reload leaves the player's
	/// selection in place.
	/// </summary>
	int clikedTabBeforeGuideBookReload;
	
	string clickedEnemyBeforeReload = string.Empty;
	string clickedFloorBeforeReload = string.Empty;
	string clickedPowerBeforeReload = string.Empty;

	[HideInInspector]
	public Vector3 topPrincessPositionMapTutorial;
	[HideInInspector]
	public Transform topPrincessBottomAnchor;
	[HideInInspector]
	public Transform topPrincessTopAnchor;
	
	/// <summary>
	/// Guide book entry to open directly. When non-null, switchTabTo shows the guide book on that
	/// entry; when null it opens the book's default view. Hiding the shop contents resets it.
	/// </summary>
	UIButton currentGuideBookButtonInMatrix;
	/// <summary>
	/// Depth of the unselected tab background, read from the floors button in Start;
	/// toggleTabButton lifts a selected tab seven above it.
	/// </summary>
	int defaultButtonDepth = 0;
	/// <summary>
	/// Set by startClosingShop(true). While set, hideShopContents only hides the scroll view
	/// instead of destroying rows; startOpeningShop clears it when returning from the store.
	/// </summary>
	bool visitingRealMoneyStore;
	/// <summary>
	/// Set by openLastTabWhenReturningFromRMStore and consumed by finalizeShopOpening, which then
	/// reopens tabToOpenWhenReturningFromRealMoneyStore.
	/// </summary>
	bool returningFromRealMoneyStore = false;
	Alert.Kind tabToOpenWhenReturningFromRealMoneyStore;
	/// <summary>
	/// Hero selected on the battle screen; while openedFromBattleScreen is set, the STATS tab and
	/// FillButtonData use it in place of heroList.selectedHeroDef.
	/// </summary>
	HeroItemDefinition selectedHeroDefFromBS;

	/// <summary>
	/// Cleared when the tutorial crossbow purchase is made; softPurchase then skips the floor
	/// achievement event once for that upgrade and sets it back to true.
	/// </summary>
	bool towerUpgradForAchivements=true;

	/// <summary>
	/// Arguments stored by SetRealMoneyStore and passed to RealMoneyShop.LoadRealMoneyStore the
	/// next time the RM_STORE tab is shown.
	/// </summary>
	Dictionary<string, RealMoneyItemDefinition> _sheet = Sheets.realCoinsItemSheet.realMoneyItemDefinitions;
	RealMoneyShop.RMCalledFromLocation _loadfromlocation = RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP;
	bool _showTabs = true;
	string _miniShopType = "coins";
	bool _closeShopOnSUCCESS = false;

	/// <summary>
	/// Item sheet that switchTabTo copies into _sheet whenever the store was not called from the
	/// map plus button.
	/// </summary>
	public Dictionary<string, RealMoneyItemDefinition> lastSheetLoaded = Sheets.realCoinsItemSheetClone;
	#region Debugging Methods

	public bool GetOpeningFlag()
	{
		return opening;
	}

    #endregion

	#region FirstAndLastMethods

	void Awake()
	{

		// Resolved in Awake, before Start, from the map tutorial panel's princess bubble.
		bubbleMap = HQ.center.uiManager.mapTutorialPanel.GetComponent<MapTutorialPanel>().princessBubble.GetComponent<PrincessBubbleMap>();
	}
	
	void Start()
	{
		// Found by child name and hidden until needed.
		confirmPanel = transform.Find("ConfirmPanel").gameObject;
		confirmPanel.SetActive(false);
		guideBookPage.SetActive(false);
		currentGuideBookButtonInMatrix = null;
		navBarBackButton = HQ.center.uiManager.navBarBack.transform.FindChild("BackArrow").gameObject;

		rmShopPage.SetActive(false);

		uiScroll = scrollView.GetComponent<UIScrollView>();
		UISprite sprite = backgroundPanel.transform.Find("ItemShopBgYellow").GetComponent<UISprite>();
		
		// Every tab routes taps to onTapHandler, and the three item tabs get their alert dots
		// computed right away.
		UIEventListener.Get(statsButton).onClick += this.onTapHandler;
		checkTabAlerts(statsButton, Alert.Kind.STATS);
		UIEventListener.Get(floorsButton).onClick += this.onTapHandler;
		checkTabAlerts(floorsButton, Alert.Kind.FLOOR);
		UIEventListener.Get(powersButton).onClick += this.onTapHandler;
		checkTabAlerts(powersButton, Alert.Kind.POWER);
		UIEventListener.Get(guideBookButton).onClick += this.onTapHandler;
		UIEventListener.Get(rmStoreButton).onClick += this.onTapHandler;

		// The sprite-name and y lists are appended to by memorizeButtonData, so clearing them
		// keeps each list index equal to the tab index.
		tabButtonSpriteNames.Clear();
		tabButtonBgSpriteNames.Clear();
		tabButtonYs.Clear();

		// Must be set before setIconToSelectedHero, which may call selectFirstUnlockedHero on it.
		heroList = heroPanel.transform.Find("ScrollViewHeroes").GetComponent<HeroList>();
		// We load sprite names from unlocked (unselectable) tab buttons
		setIconToSelectedHero();
		// Runs after setIconToSelectedHero: the lists are still empty at that point, so its Count
		// >= heroTabIndex check (0 >= 2) fails and it only sets the stats icon, which
		// memorizeButtonData then records as entry 2. The call order here fixes each tab's index.
		memorizeButtonData(floorsButton);
		memorizeButtonData(powersButton);
		memorizeButtonData(statsButton);
		memorizeButtonData(rmStoreButton);
		memorizeButtonData(guideBookButton);

		defaultButtonDepth = floorsButton.GetComponent<UISprite>().depth;

		UILabel label = floorsButton.transform.FindChild("Label").GetComponent<UILabel>();
		navbarButtonLabelColor = label.color;
		
		// Needs the sprite-name lists filled above, since toggleTabButton reads
		// tabButtonSpriteNames by index.
		toggleAllTabsButtonToOff();
		heroDescLabel = heroDescLabel.GetComponent<UILabel>();
		heroNameLabel = heroNameLabel.GetComponent<UILabel>();

		tabButtons.Clear();
		tabButtons.Add(floorsButton);
		tabButtons.Add(powersButton);
		tabButtons.Add(statsButton);
		tabButtons.Add(rmStoreButton);
		tabButtons.Add(guideBookButton);

		// Handlers for the template row only. fillShop subscribes each cloned row itself, and
		// clearShop removes those before destroying the clones while leaving the template's
		// subscriptions in place.
		UIEventListener.Get(templateItem.transform.FindChild("BuyButton").gameObject).onClick += this.onBuyTapHandler;
		UIEventListener.Get(templateItem.transform.FindChild("DescButton").gameObject).onClick += this.onDescTapHandler;

		// Bounds are taken relative to the template's parent, giving the collapsed row height in
		// the scroll view's local units.
		templateItemWidget = templateItem.GetComponent<UIWidget>();
		Bounds templateBounds = templateItemWidget.CalculateBounds(templateItemWidget.parent.transform);
		templateItemHeight = templateBounds.size.y;

		// We memorize colors of some labels:
		UILabel rushButtonLabel = templateItem.transform.Find("BuyButton").Find("UpgradeBar").Find("RushLabel").gameObject.GetComponent<UILabel>();
		rushButtonLabelColor = rushButtonLabel.color;
		UILabel buyButtonLabel = templateItem.transform.Find("BuyButton").Find("Label").GetComponent<UILabel>();
		buyButtonLabelColor = buyButtonLabel.color;
		buyButtonLabelEffectColor = buyButtonLabel.effectColor;

		// Runs once; the flag keeps a later Start from recomputing bounds that switchTabTo already
		// relies on.
		if(!scrollViewInitialized)
		{
			calculateInitialScrollViewBounds();
			scrollViewInitialized = true;
		}
		alertArrowUpGUI = alertArrowUp.GetComponent<ItemShopAlertArrow>();
		alertArrowDownGUI = alertArrowDown.GetComponent<ItemShopAlertArrow>();
		
		openPositionWidget = locatorOpenPosition.GetComponent<UIWidget>();
		closedPositionWidget = locatorClosedPosition.GetComponent<UIWidget>();
		// Clearing the anchor target stops NGUI from re-anchoring the yellow background's top edge
		// while the panel moves.
		sprite.topAnchor.target = null;
		
		// The open position is the current position, and the closed one keeps the same offset from
		// its locator. Shop at y=1, open locator y=-1, closed locator y=-5: offset 2, open y=1,
		// closed y=-3, yDistance 4/10 = 0.4.
		float halfItemShopHeight = transform.position.y - openPositionWidget.transform.position.y;
		openPosition = new Vector3(transform.position.x, openPositionWidget.transform.position.y + halfItemShopHeight, transform.position.z);
		closedPosition = new Vector3(transform.position.x, closedPositionWidget.transform.position.y + halfItemShopHeight, transform.position.z);
		transform.position = closedPosition;
		yDistance = (openPosition.y - closedPosition.y)/numOpeningFrames;

		// We hide content of shop:
		backgroundPanel.SetActive(false);

		// Raises the default tutorial floor and the crossbow to level 1 if they are still at level
		// 0, so both can be used from the start.
		unlockDefaultFloors();

		lockOrUnlockShopTabs();
	}



	/// <summary>
	/// Shows the chosen hero's icon on the stats tab, first picking the first unlocked hero when
	/// none is chosen. After Start it also records the new icon as the tab's base sprite name and
	/// restyles the tab bar so lock and selection suffixes apply to the new icon.
	/// </summary>
	public void setIconToSelectedHero()
	{
		// If user has not selected his hero yet, we select first:
		if(HQ.center.playerState.selectedHero == string.Empty)
		{
			heroList.selectFirstUnlockedHero();
		}
		string selectedHeroIconName = Sheets.mapSheet.heroDefs[HQ.center.playerState.selectedHero].iconName;
		UISprite iconSprite = statsButton.transform.FindChild("IconSprite").GetComponent<UISprite>();
		iconSprite.spriteName = "nav_hero_" + selectedHeroIconName;
		
		if(tabButtonSpriteNames.Count >= heroTabIndex)
		{
			tabButtonSpriteNames[heroTabIndex] = iconSprite.spriteName;
			lockOrUnlockShopTabs();
			if(tabIndex != -1)
			{
				toggleTabButton(tabIndex, tabButtons[tabIndex], true);
			}
		}
	}
	
	/// <summary>
	/// Resets all five tabs to their unselected look and puts the guide tab back to its "Guide"
	/// icon and label.
	/// </summary>
	public void toggleAllTabsButtonToOff()
	{
		toggleTabButton(0, floorsButton, false);
		toggleTabButton(1, powersButton, false);
		toggleTabButton(2, statsButton, false);
		toggleTabButton(3, rmStoreButton, false);
		toggleTabButton(4, guideBookButton, false);
		showCloseButton(false);
	}
	
	/// <summary>
	/// Records a tab's base icon sprite, background sprite and resting local y. toggleTabButton
	/// appends "_on" or "_lit" to these names and raises the tab from this y when selected.
	/// </summary>
	void memorizeButtonData(GameObject button)
	{		
		UISprite iconSprite = button.transform.FindChild("IconSprite").GetComponent<UISprite>();
		UISprite bgSprite = button.transform.GetComponent<UISprite>();
		tabButtonSpriteNames.Add(iconSprite.spriteName);
		tabButtonBgSpriteNames.Add(bgSprite.spriteName);
		tabButtonYs.Add(button.transform.localPosition.y);
	}

	/// <summary>
	/// Since &amp;&amp; binds tighter than ||, the shop is locked whenever the zeppelin is at
	/// "playerBase", and at "Island_2" only while the upgrade tutorial island has never been
	/// conquered; everywhere else it is unlocked.
	/// </summary>
	public bool isShopUnlocked()
	{
		bool shopUnlocked = true;
		Location upgradeTutorialIslandLoc = HQ.center.uiManager.mapScript.upgradeTutorialIslandLoc;
		if(HQ.center.playerState.zeppelinIslandName == "playerBase" 
		                   || HQ.center.playerState.zeppelinIslandName == "Island_2"  
		                   && HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialIslandLoc))
		{
			shopUnlocked = false;
		}
		return shopUnlocked;
	}

	/// <summary>
	/// Locks or unlocks only the first three tabs (floors, powers, stats); the store and guide tabs
	/// stay usable. Locked tabs get the "_off" icon, a visible Lock child and a gray label, which
	/// toggleTabButton preserves.
	/// </summary>
	public void lockOrUnlockShopTabs()
	{
		bool shopUnlocked = isShopUnlocked();

		// We unlock shop main tabs before tutorial:
		if(shopUnlocked)
		{
			HQ.center.uiManager.makeShopAccessible();
		}
		// We lock/unlock tabs according to if shop is unlocked.
		for(int i = 0; i < 3; i++)
		{
			UISprite iconSprite = tabButtons[i].transform.FindChild("IconSprite").gameObject.GetComponent<UISprite>();
			UILabel buttonLabel = tabButtons[i].transform.FindChild("Label").gameObject.GetComponent<UILabel>();
			// Example: a locked floors tab gets its base icon name plus "_off"; unlocking restores
			// the base name and the remembered label color.
			string suffix = shopUnlocked ? string.Empty : "_off";
			iconSprite.spriteName = tabButtonSpriteNames[i] + suffix;
			tabButtons[i].transform.FindChild("Lock").gameObject.SetActive(!shopUnlocked);
			if(!shopUnlocked)
			{
				buttonLabel.color = Color.gray;
			}
			else
			{
				buttonLabel.color = navbarButtonLabelColor;
			}
		}
	}

	/// <summary>
	/// Walks every floor state and levels up the default tutorial floor and the crossbow if each is
	/// still at level 0; states already above 0 are left as they are.
	/// </summary>
	void unlockDefaultFloors()
	{
		foreach(KeyValuePair<int, ShopItemState> pair in HQ.center.mapState.floorItemStates)
		{
			ShopItemState itemState = pair.Value;
			if(itemState.definition.kind == (int)TutorialFloor.defaultFloor && itemState.currentLevel == 0)
			{
				itemState.LevelUp();
			}
			if(itemState.definition.kind == (int)Floor.Kind.CROSSBOW && itemState.currentLevel == 0)
			{
				itemState.LevelUp();
			}

		}
	}
	
	/// <summary>
	/// Removes the buy and description tap handlers from every child of the scroll view that has an
	/// ItemShopButtonGUI; other children are skipped.
	/// </summary>
	void Destroy()
	{
		Transform scrollTransform = scrollView.transform;
		int numChildren = scrollTransform.childCount;
		for(int i = 0; i < numChildren; i++)
		{
			GameObject itemButton = scrollTransform.GetChild(i).gameObject;
			
			ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
			if(itemGUI == null)
			{ 
				continue;
			}

			UIEventListener.Get(itemGUI.transform.FindChild("BuyButton").gameObject).onClick -= onBuyTapHandler;
			UIEventListener.Get(itemGUI.transform.FindChild("DescButton").gameObject).onClick -= onDescTapHandler;
		}
	}
	
	/**
	 * We calculate scrollView initial bounds to clip my scrollview
	 * according to if items are shown or not.
	 */
	void calculateInitialScrollViewBounds()
	{
		// Bounds of the scroll view and of the whole shop are both measured relative to the UI
		// camera so they can be compared in one space.
		UIPanel scrollViewPanel = scrollView.GetComponent<UIPanel>();
		Bounds relativeBoundsOfScrollViewInHQ = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, scrollViewPanel.transform);
		Bounds relativeBoundsOfItemShopInHQ = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, transform);
		// The bottom holder is hidden before the anchor values are read.
		uiScroll.transform.Find("BottomHolder").gameObject.SetActive(false);
		
		// The scene's top anchor becomes the STATS tab value, and the scene's bottom anchor is
		// reused for every tab.
		scrollViewShortTopAnchorValue = scrollViewPanel.topAnchor.relative;
		scrollViewFullBottomAnchorValue = scrollViewPanel.bottomAnchor.relative;
		itemTopAnchorInitValue = templateItemWidget.topAnchor.relative;
		scrollViewBoundsShort = relativeBoundsOfScrollViewInHQ;
		scrollViewBoundsFull = relativeBoundsOfScrollViewInHQ;

		// The full bounds are the shop bounds inset by the gap between the scroll view's bottom
		// and the shop's bottom. Shop y from -10 to 10 with scroll bottom at -8 gives a gap of 2,
		// so full bounds span -8 to 8.
		float halfCoverPanelOffsetYInItemShopUnits = relativeBoundsOfScrollViewInHQ.min.y - relativeBoundsOfItemShopInHQ.min.y;
		Vector3 newMin = new Vector3(scrollViewBoundsFull.min.x, relativeBoundsOfItemShopInHQ.min.y + halfCoverPanelOffsetYInItemShopUnits, scrollViewBoundsFull.min.z);
		Vector3 newMax = new Vector3(scrollViewBoundsFull.max.x, relativeBoundsOfItemShopInHQ.max.y - halfCoverPanelOffsetYInItemShopUnits, scrollViewBoundsFull.max.z);
		scrollViewBoundsFull.SetMinMax(newMin, newMax);
		
		// Set initial value:
		currentScrollViewBounds = scrollViewBoundsFull;
	}
	
    #endregion
	
	#region RandomMethods
	
	/// <summary>
	/// Opens the shop over the battle screen and reroutes both the nav-bar back arrow and the
	/// Android back button to return there; backToBSFromShopForAndoridBack undoes both
	/// subscriptions.
	/// </summary>
	public void openShopFromBattleScreen()
	{
		openedFromBattleScreen = true;

		UIEventListener.Get(navBarBackButton).onClick += backToBSFromShop;
		// The global back handler is taken off here and put back in
		// backToBSFromShopForAndoridBack, so only one back action runs at a time.
		EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackClickHandler;
		EventManager.manager.onBackButtonClick += backToBSFromShopForAndoridBack;

		// Captured now so the STATS tab shows the hero picked on the battle screen rather than the
		// shop's own hero list selection.
		selectedHeroDefFromBS = HQ.center.uiManager.battleScreen.GetComponent<BattleScreenGUI>().scrollViewHeroes.GetComponent<HeroList>().selectedHeroDef;
		
		HQ.center.uiManager.navBar.SetActive(true);
		HQ.center.uiManager.navBarBack.SetActive(true);
		
		// We need to enable items for when shop is opened.
		HQ.center.uiManager.showMap(true);
		HQ.center.uiManager.skyPanel.SetActive(true);
		startOpeningShop();
	}


	public void backToBSFromShop(GameObject buttonClicked)
	{
		backToBSFromShopForAndoridBack();
	}

	/// <summary>
	/// Both back paths from a battle-screen visit end here. It restores the global back handler,
	/// shows the battle screen again and closes the shop without sliding.
	/// </summary>
	public void backToBSFromShopForAndoridBack()
	{
		HQ.center.uiManager.openBSAfterReturnFromShop();
		UIEventListener.Get(navBarBackButton).onClick -= backToBSFromShop;
		EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackClickHandler;
		EventManager.manager.onBackButtonClick -= backToBSFromShopForAndoridBack;
		HQ.center.uiManager.battleScreen.SetActive(true);
		HQ.center.uiManager.navBar.SetActive(false);
		HQ.center.uiManager.navBarBack.SetActive(false);
		startClosinShopWithoutSlide();
		openedFromBattleScreen = false;
		selectedHeroDefFromBS = null;
	}
	
	/// <summary>
	/// Sends the player to the coins page of the real-money store after a buy they cannot afford,
	/// remembering the current tab so leaving the store can return to it.
	/// </summary>
	public void openRMStoreFromUpgradeWithInsufficientFunds()
	{
		RealMoneyShop.openedFromUpgradeStore = true;
		
		lastSheetLoaded = Sheets.realCoinsItemSheet.realMoneyItemDefinitions;
		lastTabClict = (int)RealMoneyShopGUI.Tab.COINS;
		SendGAEvents.instanc.OpenRMStore("insufficient_funds");
		// The coins tab is stored in lastTabClict. switchTabTo passes it to the store as its sub-tab
		// unless the store was called from the map plus button.
		SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.SHOP, true, "coins", true);
		// Read by switchFromRMSToTabWithInsufficientFunds and switchToLastTabAfterPurchase to
		// return the player to the tab they were buying from.
		tabToOpenWhenReturningFromRealMoneyStore = tabAlertKind;

		// Make closing not check if it was opened from upgrade store:
		EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackButtonClickHandlerThatAlwaysClosesShop;
		EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackButtonClickHandlerThatDecidesHowToClose;
		// The location was set to SHOP just above, so switchTabTo takes the sub-tab from
		// lastTabClict and the sheet from lastSheetLoaded.
		switchTabTo(Alert.Kind.RM_STORE, lastTabClict);
	}

	/// <summary>
	/// Reopens the shop instantly after the store; the remembered tab is switched to in
	/// finalizeShopOpening once the opening completes.
	/// </summary>
	public void openLastTabWhenReturningFromRMStore()
	{
		returningFromRealMoneyStore = true;
		openingWithoutASlide = true;
		startOpeningShop();
	}
	
	/// <summary>
	/// With a slide, always opens on the towers tab. Without one, the tab follows what was just
	/// unlocked: nothing recorded or a hero opens STATS, a floor opens towers, a power or dragon
	/// opens powers; any other kind keeps the previous tab.
	/// </summary>
	public void openShopAutomaticallyOnLevelEntrance(bool slide)
	{
		openingWithoutASlide = !slide;
		closingWithoutASlide = false;
		
		if(slide)
		{
			switchTabTo(Alert.Kind.FLOOR, 0);
		}
		else
		{
			// Open new tab depending of what was unlocked:
			if(HQ.center.justUnlockedItemData == null)
			{
				// switchTabTo can start the opening itself; the later startOpeningShop call only
				// sets the same flags again, and the back handler is removed before it is re-added
				// there.
				switchTabTo(Alert.Kind.STATS, 0);
			}
			else
			{
				switch(HQ.center.justUnlockedItemData.kind)
				{
				case UnlockedItemData.Kind.HERO:
					switchTabTo(Alert.Kind.STATS, 0);
					break;
				case UnlockedItemData.Kind.FLOOR:
					switchTabTo(Alert.Kind.FLOOR, 0);
					break;
				case UnlockedItemData.Kind.POWER:
				case UnlockedItemData.Kind.DRAGON:
					switchTabTo(Alert.Kind.POWER, 0);
					break;
				}
			}
			
		}
		startOpeningShop();
	}

	/// <summary>
	/// Both pre-battle entry points record where the book was opened from before switching, because
	/// switchTabTo reads openedFrom to choose which back-arrow handler to attach.
	/// </summary>
	public void openGuideBookFromPreBattleOnEnemy(UIButton buttonClicked)
	{
		GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();
		guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY;
		openGuideBookFromPreBattle(buttonClicked);
	}

	public void openGuideBookFromPreBattleOnBottom()
	{
		GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();
		guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_BOTTOM;
		openGuideBookFromPreBattle(null);
	}

	/// <summary>
	/// A null button opens the book's default view instead of a specific entry.
	/// </summary>
	void openGuideBookFromPreBattle(UIButton button)
	{
		currentGuideBookButtonInMatrix = button;
		HQ.center.uiManager.cornerElements.SetActive(true);
		HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive(false);
		switchTabTo(Alert.Kind.GUIDE_BOOK, 0);
	}

	/// <summary>
	/// Refused while the floor-selection tutorial arrow is showing; otherwise hides the battle
	/// screen, shows the map and shop, and opens the guide tab, which in turn starts the opening
	/// because the battle screen is now inactive.
	/// </summary>
	public void openGuideBookFromBS()
	{
		UIManager uiManager = HQ.center.uiManager;

		if(uiManager.battleScreen.GetComponent<BattleScreenGUI>().floorSelectionTutorialArrow.activeSelf && !HQ.center.tutorialState.floorSelectionTutorialDone)
		{
			PrincessBubbleMap.Show("Leave book for now and just follow the instructions!", false, -1f);
			return;
		}
		
		uiManager.battleScreen.SetActive(false);
		uiManager.skyPanel.SetActive(true);
		uiManager.showMap(true);
		uiManager.itemShop.SetActive(true);
		uiManager.cornerElements.SetActive(true);
		
		GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();
		guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_BS_BOTTOM;
		currentGuideBookButtonInMatrix = null;
		switchTabTo(Alert.Kind.GUIDE_BOOK, 0);
	}

	/// <summary>
	/// One-shot back-arrow handler attached by switchTabTo for the battle-screen case; it
	/// unsubscribes itself and closes the shop without a slide.
	/// </summary>
	void backToBSFromGuideBook(GameObject buttonClicked)
	{
		openingWithoutASlide = false;
		HQ.center.uiManager.battleScreen.SetActive(true);
		HQ.center.uiManager.navBar.SetActive(false);

		UIEventListener.Get(navBarBackButton).onClick -= backToBSFromGuideBook;
		HQ.center.uiManager.navBarBack.SetActive(false);
		startClosinShopWithoutSlide();
	}

	/// <summary>
	/// One-shot back-arrow handler for the pre-battle cases; it refills the pre-battle popup,
	/// unsubscribes itself and closes without a slide.
	/// </summary>
	void backToPreBattleFromGuideBook(GameObject buttonClicked)
	{
		openingWithoutASlide = false;
		HQ.center.refillprePreBattlePopupForBack();
		HQ.center.uiManager.navBar.SetActive(false);
		UIEventListener.Get(navBarBackButton).onClick -= backToPreBattleFromGuideBook;
		HQ.center.uiManager.navBarBack.SetActive(false);
		startClosinShopWithoutSlide();
	}

	#endregion

	#region Opening
	
	/// <summary>
	/// Note this method is called from battle screen when shop and guide buttons are touched.
	/// </summary>
	public void startOpeningShop()
	{
		// The cover hides the panel while it moves; WaitForFrame removes it after opening.
		// Openings from the battle screen skip it.
		if(!openedFromBattleScreen)
		{
			slidingCoverPanel.SetActive(true);
		}

		// Any leftover store instance is destroyed and the field cleared; finalizeShopOpening
		// points it at the current RealMoneyShop.realMoneyShop again.
		if(rmShopInStore != null)
		{
			Destroy(rmShopInStore);
			rmShopInStore = null;
		}

		// Coming back from the store, the scroll view hidden by hideShopContents is shown again.
		if(returningFromRealMoneyStore)
		{
			visitingRealMoneyStore = false;
			scrollView.SetActive(true);
		}



		// Added on each opening (removed first, so that an opening that runs twice adds it once) and
		// removed in finalizeShopClosing, so each open/close pair leaves the back-button handler list unchanged.
		EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackButtonClickHandlerThatAlwaysClosesShop;
		EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackButtonClickHandlerThatAlwaysClosesShop;

		// From here Update drives the slide, after the waitForSubPanels hold.
		opening = true;
		closed = false;
		waitForSubPanels = true;
		// The STATS switch is deferred to LateUpdate so it happens in the same frame but after
		// other updates.
		if(openedFromBattleScreen)
		{
			switchingTabDueToOpeningFromBattleScreen = true;
		}
		if(continueToMapButton != null)
		{
			continueToMapButton.SetActive(true);
		}
		
		// Suppressed while the shop is up and restored in finalizeShopClosing.
		HQ.center.uiManager.surpressZeppelinLocator = true;
		
		showShopContents();

		GuideBookBottom.manager.EnableUnlockedElementsInAllMatrix();
	}
	
	/**
	 * We finish shop opening when slide ends.
	 */
	public void finalizeShopOpening()
	{
		// Cleared once the slide ends, so the STATS tab and FillButtonData stop using
		// selectedHeroDefFromBS from here on.
		if(openedFromBattleScreen)
		{
			openedFromBattleScreen = false;
		}

		framePassedBeforeOpeningFromRealMoneyShop = false;

		// actions to do when we open coming back from real money store:
		if(returningFromRealMoneyStore)
		{
			returningFromRealMoneyStore = false;
			// Store return takes priority; otherwise only the three item tabs are rebuilt, since
			// the store and guide tabs are switched to directly by their callers.
			switchTabTo(tabToOpenWhenReturningFromRealMoneyStore, 0);
		}
		else if(tabAlertKind == Alert.Kind.FLOOR || tabAlertKind == Alert.Kind.POWER || tabAlertKind == Alert.Kind.STATS)
		{
			switchToLastTab();
		}

		// Activate tutorial if needed:
		if(isShopUnlocked())
		{
			// First time the unlocked shop finishes opening, the upgrade tutorial starts and list
			// scrolling is frozen; onBuyTapHandler turns scrolling back on when the crossbow is
			// bought.
			if(!HQ.center.tutorialState.shopUpgradeTutorialDone && !HQ.center.tutorialState.shopUpgradeTutorialStarted)
			{
				HQ.center.tutorialState.shopUpgradeTutorialStarted = true;
				PrincessBubbleMap.Show("You won't stand a chance if you don't upgrade!", false, -1f);
				HQ.center.uiManager.mapTutorialPanel.shopUpgradeTutorialArrow.SetActive(true);
				enableScrolling(false);
			}
			// In this case, we are opening shop tutorial, so we start MageUnlockTutorial.
			if(HQ.center.tutorialState.mageUnlockOpenShopStarted
			   && !HQ.center.tutorialState.mageUnlockOpenShopDone)
			{
				// Finishing the open-shop step of the mage tutorial immediately advances it to the
				// select step.
				HQ.center.tutorialState.mageUnlockOpenShopDone = true;
				HQ.center.tutorialState.mageUnlockSelectStarted = true;
				startMageSelectTutorial();
			}
			
			
		}

		if(rmShopInStore == null)
		{
			rmShopInStore = RealMoneyShop.realMoneyShop;
		}

		// Hides the cover a few frames later rather than now.
		StartCoroutine(WaitForFrame());
	}
	/// <summary>
	/// Waits for the end of five frames after the opening completes before removing the sliding
	/// cover.
	/// </summary>
	private IEnumerator WaitForFrame()
	{
		yield return new WaitForEndOfFrame(); 
		yield return new WaitForEndOfFrame(); 
		yield return new WaitForEndOfFrame(); 
		yield return new WaitForEndOfFrame(); 
		yield return new WaitForEndOfFrame(); 
		slidingCoverPanel.SetActive(false);
	}
	
	#endregion
	
	#region Closing
	
	/// <summary>
	/// Closes on the next Update frame with no slide animation.
	/// </summary>
	public void startClosinShopWithoutSlide()
	{
		closingWithoutASlide = true;
		startClosingShop(false);
	}

	/// <summary>
	/// Only sets flags; Update performs the slide and calls finalizeShopClosing. Passing true keeps
	/// the item rows alive for a return from the store.
	/// </summary>
	public void startClosingShop(bool goingToRMStore)
	{
		slidingCoverPanel.SetActive(true);
		visitingRealMoneyStore = goingToRMStore;

		closing = true;
	}
	
	/// <summary>
	/// Runs once the closing slide ends: restores tab state, clears or hides the rows, takes off
	/// the back handler added in startOpeningShop, closes any open store tab and reloads the guide
	/// book.
	/// </summary>
	public void finalizeShopClosing()
	{
		// We need to lock/unlock shop tabs in case we unlock shop for the first time.
		lockOrUnlockShopTabs();
		hideShopContents();
		// When the shop was opened from the battle screen, the whole shop object is deactivated
		// instead of only hiding the continue button.
		if(openedFromBattleScreen)
		{
			gameObject.SetActive(false);
			openedFromBattleScreen = false;
		}
		else
		{
			if(continueToMapButton != null)
			{
				continueToMapButton.SetActive(false);
			}
			HQ.center.uiManager.gameServicesButton.SetActive(true);
		}
		
		EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackButtonClickHandlerThatAlwaysClosesShop;

		if(RealMoneyShop.realMoneyShop != null)
		{
			RealMoneyShopGUI.realShopGUI.ClosingRMtabAfterSlideOut();
		}

		// Reloading the guide book matrices resets their selection, so the chosen tab and class
		// names are saved here and written back after the reload.
		clikedTabBeforeGuideBookReload = GuideBookBottom.manager.typeElementsInMatrix;
		
		clickedEnemyBeforeReload = GuideBookBottom.currentClassNameEnemies;
		clickedFloorBeforeReload = GuideBookBottom.currentClassNameFloors;
		clickedPowerBeforeReload = GuideBookBottom.currentClassNamePowers;

        GuideBookBottom.manager.ReloadAllElementsInEachMatrix();
        
        GuideBookBottom.manager.typeElementsInMatrix = clikedTabBeforeGuideBookReload;
		
		GuideBookBottom.currentClassNameEnemies = clickedEnemyBeforeReload;
		GuideBookBottom.currentClassNameFloors = clickedFloorBeforeReload;
		GuideBookBottom.currentClassNamePowers = clickedPowerBeforeReload;

		// Reset so the next guide tab switch attaches no back-arrow handler unless a new caller
		// sets it.
		guideBookInStore.GetComponent<GuideBook>().openedFrom = GuideBook.GuideBookOpenedFrom.NONE;
		
		HQ.center.uiManager.surpressZeppelinLocator = false;

		slidingCoverPanel.SetActive(false);
		showCloseButton(false);
	}
	#endregion
	
	#region OpenCloseQueries

	/// <summary>
	/// True only after a closing slide has finished, and false from the moment an opening starts.
	/// </summary>
	public bool isClosed()
	{
		return closed;
	}
	
	/// <summary>
	/// True only after an opening slide has finished, and false from the moment a closing slide
	/// ends.
	/// </summary>
	public bool isOpen()
	{
		return open;
	}
	
	#endregion
	
	#region OpenOrCloseItems
	
	public void showShopContents()
	{
		backgroundPanel.SetActive(true);
	}
	
	/// <summary>
	/// Resets the tab bar, hides the background and, unless heading to the store, destroys all
	/// cloned rows; alerts are refreshed either way.
	/// </summary>
	public void hideShopContents()
	{
		toggleAllTabsButtonToOff();
		lockOrUnlockShopTabs();

		backgroundPanel.SetActive(false);
		if(visitingRealMoneyStore)
		{
			scrollView.SetActive(false);
			currentGuideBookButtonInMatrix = null;
		}
		else
		{
			clearShop();
			currentGuideBookButtonInMatrix = null;
		}
		HQ.center.uiManager.refreshAllAlerts();
	}
	#endregion

	#region Tutorial_Methods
	/// <summary>
	/// Shows the princess hint and the pointing finger for selecting the wizard.
	/// </summary>
	private void startMageSelectTutorial()
	{
		PrincessBubbleMap.Show("Tap on the Wizard to select him!", false, -1f);
		
		HQ.center.uiManager.mapTutorialPanel.mageUnlockSelectFinger.SetActive(true);
	}
	#endregion
	
	#region MainUpdate
	
	void Update()
	{
		// ItemShop is not stable when it is just enabled. So it's important that we wait until it is updated in first frame.
		if(waitForSubPanels)
		{
			// fillShop clears this flag, so after each fill one frame is skipped before sliding
			// continues.
			if(!framePassedAfterFilling)
			{
				framePassedAfterFilling = true;
				return;
			}
			// The STATS tab also waits for the hero list to finish refilling; Update returns early
			// each frame until it does.
			if(tabAlertKind == Alert.Kind.STATS)
			{
				if(!heroList.listRefilled)
				{
					return;
				}
				waitForSubPanels = false;
			}
			else
			{
				waitForSubPanels = false;
			}
		}
		
		// Each frame moves up by yDistance and snaps to openPosition once it is reached. From y=-3
		// with step 0.4 and target 1, the tenth frame reaches 1 and finalizes. finalizeShopOpening
		// runs before the final position is set.
		if(opening)
		{
			Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			// A no-slide opening jumps in a single frame and resets the flag, so the following
			// opening slides again.
			if(openingWithoutASlide)
			{
				newPosition.y = openPosition.y;
				openingWithoutASlide = false;
			}
			else
			{
				newPosition.y += yDistance;
			}
			if(newPosition.y >= openPosition.y)
			{
				opening = false;
				open = true;
				finalizeShopOpening();
				transform.position = openPosition;
			}
			else
			{
				transform.position = newPosition;
			}
		}
		else if(closing)
		{
			// Mirror of opening: moves down by yDistance until at or below closedPosition, then
			// sets the flags and finalizes.
			Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			if(closingWithoutASlide)
			{
				newPosition.y = closedPosition.y;
				closingWithoutASlide = false;
			}
			else
			{
				newPosition.y -= yDistance;
			}
			if(newPosition.y <= closedPosition.y)
			{
				closing = false;
				open = false;
				closed = true;
				finalizeShopClosing();
				transform.position = closedPosition;
			}
			else
			{
				transform.position = newPosition;
			}
		}
	}
	
	/// <summary>
	/// Completes the STATS switch requested by startOpeningShop for battle-screen openings, once
	/// per request.
	/// </summary>
	void LateUpdate()
	{
		if(switchingTabDueToOpeningFromBattleScreen)
		{
			switchTabTo(Alert.Kind.STATS, 0);
			switchingTabDueToOpeningFromBattleScreen = false;
		}
	}
	
	#endregion
	
	#region ShopContents
	
	/// <summary>
	/// Empties the list: the template row is reset and kept for reuse as the first row, while every
	/// cloned row has its handlers removed and is destroyed. Each row's item state loses its button
	/// link and seen alerts are removed.
	/// </summary>
	public void clearShop()
	{
		Transform scrollTransform = scrollView.transform;
		int numChildren = scrollTransform.childCount;
		for(int i = 0; i < numChildren; i++)
		{
			GameObject itemButton = scrollTransform.GetChild(i).gameObject;
			Transform buyButtonTransform = itemButton.transform.FindChild("BuyButton");
			// Children without a BuyButton are skipped.
			if(buyButtonTransform == null)
			{
				continue;
			}
			Transform descButtonTransform = itemButton.transform.FindChild("DescButton");
			Transform upgradeBarTransform = buyButtonTransform.FindChild("UpgradeBar");
			
			// We remove itemState from alert list.
			ItemShopUpgradeBarGUI uBarGUI = upgradeBarTransform.GetComponent<ItemShopUpgradeBarGUI>();
			if(uBarGUI != null && uBarGUI.itemState != null)
			{
				HQ.center.removeAlertIfSeen(uBarGUI.itemState);
				uBarGUI.itemState.itemButton = null;
			}
			if(itemButton == templateItem)
			{
				// We ll reset the whole panel when we are refilling it.
				ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
				itemGUI.outOfSight = false;
				itemGUI.descOpen = false;
				
				if(itemGUI.itemState != null)
				{
					itemGUI.itemState.shouldRefreshIcon = true;
				}
				buyButtonTransform.gameObject.SetActive(true);
			}
			else
			{
				UIEventListener.Get(buyButtonTransform.gameObject).onClick -= onBuyTapHandler;
				UIEventListener.Get(descButtonTransform.gameObject).onClick -= onDescTapHandler;
				Destroy(itemButton);
			}
		}
		// Alerts are refreshed after rows are released, since removeAlertIfSeen may have changed
		// them.
		refreshAllTabAlerts();
		itemButtons.Clear();
	}
	
	#endregion
	
	#region TabHandling
	
	/// <summary>
	/// Handles taps on the five tab buttons. Checks run in order: guide-as-close, tutorial gates,
	/// shop lock, per-tab gates, closing on a repeat tap, leaving an insufficient-funds store
	/// visit, syncing the hero list, then switchTabTo. Any gate that fails returns without
	/// switching.
	/// </summary>
	public void onTapHandler(GameObject buttonClicked)
	{
		AudioController.Play("button");

        // While the shop is opening or open, the guide tab shows "Close" (see showCloseButton), so
        // tapping it closes the shop.
        if (buttonClicked == guideBookButton)
		{
			if(opening ||open)
			{
				HQ.center.uiManager.onShopCloseClickHandlerThatAlwaysClosesShop();
				return;
			}
		}

		// Taps are ignored silently right after conquering the shop or wizard island until the
		// matching tutorial has started.
		if(HQ.center.uiManager.mapScript.justConqueredShopUnlockingIsland() && !HQ.center.tutorialState.shopUpgradeTutorialStarted)
		{
			return;
		}
		
		if(HQ.center.uiManager.mapScript.justConqueredWizardUnlockIsland()  
		   && !HQ.center.tutorialState.mageUnlockOpenShopStarted)
		{
			return;
		}

		// During the upgrade tutorial the back button is disabled and only the floors tab gets
		// through.
		if(HQ.center.tutorialState.shopUpgradeTutorialStarted 
		   && !HQ.center.tutorialState.shopUpgradeTutorialDone)
		{
			// If user doesn't upgrade, we don't allow back action.
			BackButtonMenager.handleBackButton=false;
			if(buttonClicked != floorsButton)
			{
				PrincessBubbleMap.Show("You'll browse the shop later, now upgrade by pressing the marked button!", false, -1f);
			    return;
			}
		}
		
		if(HQ.center.tutorialState.mageUnlockSelectStarted
		   && !HQ.center.tutorialState.mageUnlockSelectDone)
		{

			PrincessBubbleMap.Show("Don't fool around, just tap the Wizard icon!", false, -1f);
			return;
		}
		
		// A locked shop blocks only the three item tabs; the store and guide tabs fall through.
		if(!isShopUnlocked())
		{
			if(buttonClicked == floorsButton || buttonClicked == powersButton || buttonClicked == statsButton)
			{
				PrincessBubbleMap.Show("Conquer island 3 to unlock this!", false, 3f);
			    return;
			}
		}
		// Stays NONE for a button that is not one of the five tabs.
		Alert.Kind newAlertKind = Alert.Kind.NONE;
		if(buttonClicked == statsButton)
		{
			newAlertKind = Alert.Kind.STATS;
		}
		else if(buttonClicked == floorsButton)
		{
			newAlertKind = Alert.Kind.FLOOR;
		}
		else if(buttonClicked == powersButton)
		{
			newAlertKind = Alert.Kind.POWER;
		}
		else if(buttonClicked == guideBookButton)
		{
			newAlertKind = Alert.Kind.GUIDE_BOOK;
		}
		else if(buttonClicked == rmStoreButton)
		{
            SendGAEvents.instanc.OpenRMStore("rm_store_button");
			newAlertKind = Alert.Kind.RM_STORE;
		}
		
		// First of all we check if we are in a tutorial that allow only shop tab.
		// In this case, we just set new alert kind to shop and we leave.
		if(newAlertKind == Alert.Kind.GUIDE_BOOK)
		{
			// Between the first and second island the book is blocked; during the open-shop or
			// mage tutorials it is blocked with a hint.
			if(HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland())
			{
				PrincessBubbleMap.Show("You'll read books later, let's first reclaim another island!", false, 4f);
				return;
			}
			else if(HQ.center.tutorialState.shopOpenTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone)
			{
				PrincessBubbleMap.Show("Leave that book alone and follow my instructions! Tap where the finger is tapping!", false, -1f);
				return;
			}
			if(HQ.center.tutorialState.mageUnlockOpenShopStarted 
			   && !HQ.center.tutorialState.mageUnlockSelectDone)
			{
				PrincessBubbleMap.Show("Not that one! See that big finger tapping down there? THAT one!", false, -1f);
				return;
			}
		}
		else if(newAlertKind == Alert.Kind.RM_STORE)
		{
			// Any princess hint is hidden first, so a blocking hint is the only one left showing.
			if(PrincessBubbleMap.IsShown())
			{
				PrincessBubbleMap.Hide();
			}
			if(HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland())
			{
				PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
				return;
			}
		}
		
		// If tab is already opened and we touch it, then we close the shop:
		if(open && newAlertKind == tabAlertKind)
		{
			// Tapping the tab already shown closes the shop, but only once the opening has
			// completed.
			HQ.center.uiManager.onShopCloseClickHandlerThatAlwaysClosesShop();
			return;
		}

		// Leaving the store after an insufficient-funds visit puts the normal back handler back
		// before the switch, and ends that visit.
		if(tabAlertKind == Alert.Kind.RM_STORE && RealMoneyShop.openedFromUpgradeStore)
		{
			// Puts the always-close back handler back in place of the decide-how-to-close one.
			unregisterBackButtonWhenLeavingRMStoreAfterInsufficientFunds();
			RealMoneyShop.openedFromUpgradeStore = false;
		}

		// We mark the first hero in the stat list as selected so then we can select him on the hero list.
		if(newAlertKind == Alert.Kind.STATS && heroList.selectedHeroDef.heroID != HQ.center.playerState.selectedHero)
		{
			// Marks the player's chosen hero as selected in the hero list so its stats appear.
			foreach(HeroItemDefinition heroDef in heroList.itemDefList)
			{
				if(heroDef.heroID == HQ.center.playerState.selectedHero)
				{
					heroDef.selected = true;
					heroList.selectedHeroDef = heroDef;
				}
			}

			heroList.selectHero(heroList.selectedHeroDef.heroID);
		}


        switchTabTo(newAlertKind, 0);
	}
	
	/// <summary>
	/// Stores the store parameters; only RealMoneyShop.rmcalledfromlocation takes effect
	/// immediately, and the rest are applied on the next switch to the RM_STORE tab.
	/// </summary>
	public void SetRealMoneyStore(
		Dictionary<string, RealMoneyItemDefinition> sheet, 
		RealMoneyShop.RMCalledFromLocation loadfromlocation, 
		bool showTabs = true, 
		string miniShopType = "coins", 
		bool closeShopOnSUCCESS = false)
	{
		_sheet = sheet;
		RealMoneyShop.rmcalledfromlocation = loadfromlocation;
		_loadfromlocation = loadfromlocation;
		_showTabs = showTabs;
		_miniShopType = miniShopType;
		_closeShopOnSUCCESS = closeShopOnSUCCESS;
	}
	
	/// <summary>
	/// Returns from the store to the tab remembered before the insufficient-funds detour, restoring
	/// the normal back handler first.
	/// </summary>
	public void switchFromRMSToTabWithInsufficientFunds()
	{
		unregisterBackButtonWhenLeavingRMStoreAfterInsufficientFunds();
		switchTabTo(tabToOpenWhenReturningFromRealMoneyStore, 0);
	}

	/// <summary>
	/// With decideHowToClose, an insufficient-funds visit returns to its tab and any other visit
	/// closes the shop. Without it the shop always closes, restoring the normal back handler first
	/// after an insufficient-funds visit. The insufficient-funds flag is cleared in every case.
	/// </summary>
	public void leaveRMStore(bool decideHowToClose)
	{
		// In this case, RM Store is opened from the menu.
		if(decideHowToClose)
		{
			if(RealMoneyShop.openedFromUpgradeStore)
			{
				switchFromRMSToTabWithInsufficientFunds();
			}
			else
			{
				startClosingShop(false);
			}
		}
		// In this case, RM Store is opened from the upgrade/insufficient funds.
		else
		{
			if(RealMoneyShop.openedFromUpgradeStore)
			{
				// We need to do this cleansing before calling switchTab,
				// because only from this function we get enough information to determine what to do.
				unregisterBackButtonWhenLeavingRMStoreAfterInsufficientFunds();
			}
			startClosingShop(false);
		}
		RealMoneyShop.openedFromUpgradeStore = false;
	}
	
	public void unregisterBackButtonWhenLeavingRMStoreAfterInsufficientFunds()
	{
		// Runs only when at least one back handler is subscribed.
		if(EventManager.manager.onBackButtonClick != null)
		{
			EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackButtonClickHandlerThatDecidesHowToClose;
			EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackButtonClickHandlerThatAlwaysClosesShop;
		}
	}
	
	/// <summary>
	/// After a store purchase, returns to the remembered tab unless the player is between the first
	/// and second island, where a hint is shown and the store stays open.
	/// </summary>
	public void switchToLastTabAfterPurchase()
	{
		if(PrincessBubbleMap.IsShown())
		{
			PrincessBubbleMap.Hide();
		}
		if(HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland())
		{
			PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
			return;
		}
		unregisterBackButtonWhenLeavingRMStoreAfterInsufficientFunds();
		switchTabTo(tabToOpenWhenReturningFromRealMoneyStore, 0);
	}
	
	/// <summary>
	/// Rebuilds whichever tab is current, which also re-reads item states.
	/// </summary>
	public void switchToLastTab()
	{
		switchTabTo(tabAlertKind, 0);
	}

	/// <summary>
	/// Central tab switch: clears rows, applies the STATS-specific anchors, shows the page for the
	/// new kind and fills it, updates the label and alerts, starts an opening if needed and
	/// restyles all tab buttons. indexOfSubTab only matters for the store called from the map plus
	/// button.
	/// </summary>
	public void switchTabTo(Alert.Kind alertKind, int indexOfSubTab = 0)
	{
		// We reposition scrollView and background panel should be adjusted according to fact that new tab should
		// include hero alert arrow as well.
		UIScrollView uiScrollView = scrollView.GetComponent<UIScrollView>(); 
		UIPanel scrollViewPanel = scrollView.GetComponent<UIPanel>();
		
		// Remove old components:
		if(isShopUnlocked())
		{
			// While the shop is locked the rows are neither cleared nor re-anchored here.
			clearShop();
		}
		
		// Checked against the tab being left, since tabAlertKind is reassigned just below.
		if(tabAlertKind == Alert.Kind.STATS)
		{
			heroList.removeUnlockedHeroAlertIfAny();
		}
		
		tabAlertKind = alertKind;
		
		if(isShopUnlocked())
		{
			// STATS uses the short top anchor to leave room for the hero panel; other tabs use the
			// 0.9 full value. The panel is updated immediately so ResetPosition works on the new
			// clip area.
			scrollViewPanel.topAnchor.relative = alertKind == Alert.Kind.STATS ? scrollViewShortTopAnchorValue : scrollViewFullTopAnchorValue;
			scrollViewPanel.bottomAnchor.relative = scrollViewFullBottomAnchorValue;
			scrollViewPanel.UpdateAnchors();
			scrollViewPanel.Update();
			uiScrollView.ResetPosition();
			currentScrollViewBounds = alertKind == Alert.Kind.STATS ? scrollViewBoundsShort
				: scrollViewBoundsFull;
			// The template is re-anchored to the panel's new top so the first row starts there;
			// fillShop then clears each row's anchors and positions rows by hand.
			templateItemWidget.topAnchor.target = scrollViewPanel.transform;
			templateItemWidget.topAnchor.absolute = scrollViewPanel.topAnchor.absolute;
			templateItemWidget.UpdateAnchors();
			
			heroDescLabel.gameObject.SetActive(alertKind == Alert.Kind.STATS);
		}
		
		// We prepare ItemShop to fit selected alert kind.
		tabIndex = 0;
		int storeSubTabIndex = 0;
		
		// Any caller other than the map plus button reuses the last store sub-tab and sheet; the
		// map plus button uses the index passed in.
		if(RealMoneyShop.rmcalledfromlocation != RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON)
		{
			storeSubTabIndex = lastTabClict;
			_sheet = lastSheetLoaded;
		}
		else
		{
			storeSubTabIndex = indexOfSubTab;
		}
		
		
		
		// The scroll view is visible only for the three item tabs.
		scrollView.SetActive(alertKind == Alert.Kind.FLOOR || alertKind == Alert.Kind.POWER || alertKind == Alert.Kind.STATS);
		string newTabLabelText = string.Empty;
		switch(alertKind)
		{
		case Alert.Kind.FLOOR:
			threeInOnePage.SetActive(true);
			guideBookPage.SetActive(false);
			rmShopPage.SetActive(false);
			heroPanel.SetActive(false);
			parchmentShort.SetActive(false);
			parchmentFull.SetActive(true);
			// Towers and powers build cards from their sorted sheets, with hero default powers
			// removed by getShopItems.
			List<ItemShopCardDef> floorItemCards = getShopItems(Sheets.sortedFloors, HQ.center.mapState.floorItemStates, Alert.Kind.FLOOR);
			fillShop(floorItemCards);
			tabIndex = 0;
			newTabLabelText = "TOWERS";
			break;
		case Alert.Kind.POWER:
			threeInOnePage.SetActive(true);
			guideBookPage.SetActive(false);
			rmShopPage.SetActive(false);
			heroPanel.SetActive(false);
			parchmentShort.SetActive(false);
			parchmentFull.SetActive(true);
			List<ItemShopCardDef> powerItemCards = getShopItems(Sheets.sortedPowers, HQ.center.mapState.powerItemStates, Alert.Kind.POWER);
			fillShop(powerItemCards);			
			tabIndex = 1;
			newTabLabelText = "POWERS";
			break;
		case Alert.Kind.STATS:
			threeInOnePage.SetActive(true);
			guideBookPage.SetActive(false);
			rmShopPage.SetActive(false);
			heroPanel.SetActive(true);
			parchmentShort.SetActive(true);
			parchmentFull.SetActive(false);
			// If user has not selected his hero yet, we select first:
			if(HQ.center.playerState.selectedHero == string.Empty)
			{
				heroList.selectFirstUnlockedHero();
			}
			
			// During a battle-screen opening the stats come from the hero selected there, and
			// listRefilled is cleared.
			string heroForStatsInItem = string.Empty;
			if(openedFromBattleScreen)
			{
				heroForStatsInItem = selectedHeroDefFromBS.heroID;
				heroList.listRefilled = false;
			}
			else
			{
				heroForStatsInItem = heroList.selectedHeroDef.heroID;
			}
			List<ItemShopCardDef> statsAndPowerItemCards = getStatsAndPowerItems(heroForStatsInItem);
			fillShop(statsAndPowerItemCards);
			heroNameLabel.text = Sheets.mapSheet.heroDefs[heroForStatsInItem].name;
			heroDescLabel.text = Sheets.mapSheet.heroDefs[heroForStatsInItem].desc;
			
			tabIndex = 2;
			newTabLabelText = "HEROES";
			break;
		case Alert.Kind.RM_STORE:
			threeInOnePage.SetActive(false);
			guideBookPage.SetActive(false);
			rmShopPage.SetActive(true);
			heroPanel.SetActive(false);
			parchmentShort.SetActive(false);
			parchmentFull.SetActive(false);
			// Uses the parameters stored by SetRealMoneyStore or restored from lastSheetLoaded
			// above.
			RealMoneyShop.LoadRealMoneyStore(_sheet, _loadfromlocation, _showTabs, _miniShopType, _closeShopOnSUCCESS);
			
			RealMoneyShop.realMoneyShopGUI.switchToTab((RealMoneyShopGUI.Tab)storeSubTabIndex);
			tabIndex = 3;
			newTabLabelText = "SHOP";
			break;
		case Alert.Kind.GUIDE_BOOK:
			threeInOnePage.SetActive(false);
			guideBookPage.SetActive(true);
			rmShopPage.SetActive(false);
			// The back arrow depends on where the book was opened from: battle screen and
			// pre-battle each get their own one-shot handler and open without a slide, while other
			// openings keep the main tabs.
			GuideBook guideBook = guideBookInStore.GetComponent<GuideBook>();
			// Change navBar for android back when opening guide book from BS bottom:
			if(guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_BS_BOTTOM)
			{
				openingWithoutASlide = true;
				HQ.center.uiManager.menuBottomMainTabs.SetActive(false);
				HQ.center.uiManager.navBar.SetActive(true);
				HQ.center.uiManager.navBarBack.SetActive(true);
				UIEventListener.Get(navBarBackButton).onClick += backToBSFromGuideBook;
			}
			// Change navBar for android back when opening guide book from prebattle:
			else if(guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_BOTTOM
			        || guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY)
			{
				openingWithoutASlide = true;
				HQ.center.uiManager.menuBottomMainTabs.SetActive(false);
				HQ.center.uiManager.navBar.SetActive(true);
				HQ.center.uiManager.navBarBack.SetActive(true);
				UIEventListener.Get(navBarBackButton).onClick += backToPreBattleFromGuideBook;
			}
			else
			{
				HQ.center.uiManager.menuBottomMainTabs.SetActive(true);
				HQ.center.uiManager.navBar.SetActive(true);
			}
			
			// A stored matrix button opens the book on that entry; otherwise the default view.
			if(currentGuideBookButtonInMatrix != null)
			{
				guideBook.ShowGuideBookBattleScreen(currentGuideBookButtonInMatrix);
			}
			else
			{
				guideBook.ShowGuideBook();
			}
			tabIndex = 4;
			newTabLabelText = "GUIDE";
			break;
		}
		tabLabel.text = newTabLabelText;
		refreshAllTabAlerts();
		// Only the item tabs (indices 0 to 2) have their tab alert dot hidden when shown.
		if(tabIndex < 3)
		{
			turnOffTabAlert(tabButtons[tabIndex]);
		}
		uiScrollView.ResetPosition();
		// Switching to a tab while the shop is not open and the battle screen is hidden also
		// starts the opening, which guide book entry points rely on.
		if(!open && !HQ.center.uiManager.battleScreen.activeSelf)
		{
			startOpeningShop();
		}
		
		lockOrUnlockShopTabs();

		// Exactly one tab, the one at tabIndex, gets the selected style.
		for(int i = 0; i < tabButtons.Count; i++)
		{
			toggleTabButton(i, tabButtons[i], i == tabIndex);
		}
		showCloseButton(true);
	}
	/// <summary>
	/// Turns the guide tab into a close button while any tab is shown: the close icon is drawn one
	/// depth above the normal icon, which is hidden, and the label reads "Close"; false restores
	/// the "Guide" look.
	/// </summary>
	private void showCloseButton(bool show)
	{
		UISprite iconSprite = guideBookButton.transform.FindChild("IconSprite").GetComponent<UISprite>();
		UISprite closeIconSprite = guideBookButton.transform.FindChild("CloseIconSprite").GetComponent<UISprite>();
		UILabel buttonLabel = guideBookButton.transform.FindChild("Label").GetComponent<UILabel>();

		if(show)
		{
			closeIconSprite.gameObject.SetActive(true);
			closeIconSprite.depth = iconSprite.depth+1;
			iconSprite.gameObject.SetActive(false);
			buttonLabel.text = "Close";
		}
		else
		{
			closeIconSprite.gameObject.SetActive(false);
			iconSprite.gameObject.SetActive(true);
			buttonLabel.text = "Guide";
		}
	}
	private void turnOffTabAlert(GameObject tabButton)
	{
		GameObject alertSprite = tabButton.transform.FindChild("AlertSprite").gameObject;
		alertSprite.SetActive(false);
	}
	
	private string getTabSpriteName(int index)
	{
		string spriteName = tabButtonSpriteNames[index];
		if(spriteName == "nav_hero_knight")
		{
			spriteName = "nav_hero_" + HQ.center.playerState.selectedHero;
		}
		return spriteName;
	}
	
	/// <summary>
	/// Styles one tab as selected or not: "_on" icon and "_lit" background, raised by half the
	/// CloseBg height, a white label, 1.1 icon scale, and a depth block above the others. With
	/// defaultButtonDepth 10 and all three scratches present, a selected tab gets bg 17, scratches
	/// 18 to 20, icon 21, CloseBg 19, BackArrow 20, label 21.
	/// </summary>
	private void toggleTabButton(int index, GameObject button, bool selected)
	{
		UISprite iconSprite = button.transform.FindChild("IconSprite").GetComponent<UISprite>();
		
		UISprite bgSprite = button.transform.GetComponent<UISprite>();
		
		string suffix = selected ? "_on" : string.Empty;
		// An icon already showing the locked "_off" sprite is left unchanged, so locking survives
		// selection.
		if(iconSprite.spriteName != tabButtonSpriteNames[index] + "_off")
		{
			iconSprite.spriteName = tabButtonSpriteNames[index] + suffix;
		}
		suffix = selected ? "_lit" : string.Empty;
		bgSprite.spriteName = tabButtonBgSpriteNames[index] + suffix;
		
		iconSprite.gameObject.SetActive(true);
		
		Vector3 localPos = button.transform.localPosition;
		UISprite otherBg = button.transform.FindChild("CloseBg").GetComponent<UISprite>();
		UISprite otherIcon = otherBg.transform.FindChild("BackArrow").GetComponent<UISprite>();
		
		// We calculate the other bg bounds to know how far we have to move the tab buttons to see them:
		Bounds otherBounds = otherBg.CalculateBounds(button.transform);
		
		// Selected tabs rise by the CloseBg half-height above their remembered y; unselected tabs
		// return to it.
		localPos.y = selected ? tabButtonYs[index] + otherBounds.extents.y * 1f  : tabButtonYs[index];
		button.transform.localPosition = localPos;
		UILabel buttonLabel = button.transform.FindChild("Label").GetComponent<UILabel>();
		// Gray marks a locked tab (set by lockOrUnlockShopTabs), so its label color is left alone.
		if(buttonLabel.color != Color.gray)
		{
			buttonLabel.color = selected ? Color.white : navbarButtonLabelColor;
		}
		
		float scale = selected ? 1.1f : 1f;
		// Keeps the icon's horizontal flip while scaling it.
		float signX = Mathf.Sign(iconSprite.transform.localScale.x);
		iconSprite.transform.localScale = new Vector3(signX*scale, scale, scale);
		
		bgSprite.depth = (selected ? defaultButtonDepth + 7 : defaultButtonDepth);
		
		int scratchDepth = bgSprite.depth + 1;
		for(int i = 0; i < 3; i++)
		{
			Transform scratchTransform = button.transform.FindChild("Scratch" + i);
			if(scratchTransform != null)
			{
				UISprite scratch = scratchTransform.GetComponent<UISprite>();
				scratch.depth = scratchDepth;
				scratchDepth++;
			}
		}
		
		iconSprite.depth = scratchDepth;
		otherBg.depth = bgSprite.depth + 2;
		otherIcon.depth = bgSprite.depth + 3;
		buttonLabel.depth = bgSprite.depth + 4;
		otherIcon.gameObject.SetActive(selected);
		
		
		// We need to update anchors after making button bigger to adjust position and dimensions of BGs, etc.
		bgSprite.UpdateAnchors();
		otherBg.UpdateAnchors();
		buttonLabel.UpdateAnchors();
		otherBg.UpdateAnchors();
		otherIcon.UpdateAnchors();
	}
	
	/// <summary>
	/// Builds the STATS tab cards for a hero: the hero's default power first, then the hero's stats
	/// in sheet order. The hero must exist in both the map and stats sheets, since Dictionary
	/// indexers throw on a missing key.
	/// </summary>
	private List<ItemShopCardDef> getStatsAndPowerItems(string hero)
	{
		List<ItemShopCardDef> itemCardsList = new List<ItemShopCardDef>();
		
		HeroDef heroDef = Sheets.mapSheet.heroDefs[hero];
		// Specific hero power:
		foreach(KeyValuePair<string, ShopItemDefinition> entry in Sheets.powerItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition itemDef = entry.Value;
			if(itemDef.kind == (int)heroDef.defaultPowerKind)
			{
				ItemShopCardDef ic = new ItemShopCardDef();
				ic.itemDef = itemDef;
				ic.itemState = HQ.center.mapState.powerItemStates[itemDef.kind];
				itemCardsList.Add(ic);
			}
		}
		// Stats:
		foreach(KeyValuePair<int, ShopItemDefinition> entry in Sheets.heroStatsSheet.heroStatsDefs[hero].sortedItemDefs)
		{
			ShopItemDefinition itemDef = entry.Value;
			ItemShopCardDef ic = new ItemShopCardDef();
			ic.itemDef = itemDef;
			ic.itemState = HQ.center.mapState.heroStatsStates[hero].statStates[itemDef.kind];
			itemCardsList.Add(ic);
		}

		return itemCardsList;
	}
	
	/// <summary>
	/// Turns a sorted sheet into cards paired with their states, skipping any power-shop item that
	/// is some hero's default power, since those appear on the STATS tab instead. Every item must
	/// have a state keyed by its kind.
	/// </summary>
	private List<ItemShopCardDef> getShopItems(SortedList<int, ShopItemDefinition> sortedItemDefs
		, Dictionary<int, ShopItemState> shopItemStates, Alert.Kind alertKind)
	{
		List<ItemShopCardDef> itemCardsList = new List<ItemShopCardDef>();
		
		foreach(KeyValuePair<int, ShopItemDefinition> keyValue in sortedItemDefs)
		{
			ShopItemDefinition itemDefinition = keyValue.Value;
			
			bool isHeroPower = false; // we check if it is hero to skip it.
			//If item is a power and it is not hero power:
			foreach(KeyValuePair<string, HeroDef> heroEntry in Sheets.mapSheet.heroDefs)
			{
				HeroDef heroDef = heroEntry.Value;
				if(itemDefinition.shopType == ShopItemSheetUtil.ShopType.POWER_SHOP
				   && ((int)heroDef.defaultPowerKind) == itemDefinition.kind)
				{
					isHeroPower = true;
					break;
				}
			}
			
			if(!isHeroPower)
			{
				ItemShopCardDef itemCard = new ItemShopCardDef();
				itemCard.itemDef = itemDefinition;
				itemCard.itemState = shopItemStates[itemDefinition.kind];
				itemCardsList.Add(itemCard);
			}
		}
		
		return itemCardsList;
	}
	
	public void refreshAllTabAlerts()
	{
		// Returns early when the uiManager, the shop GUI and shop access are present and the tab
		// selector decoration exists but is inactive; otherwise all tab dots and hero list alerts
		// are refreshed.
		if(       HQ.center.uiManager	
			&&HQ.center.uiManager.itemShopGUI	
			&& HQ.center.uiManager.shopAccesible
			&& HQ.center.uiManager.itemShopGUI.tabSelectorDecoration != null
			&& !HQ.center.uiManager.itemShopGUI.tabSelectorDecoration.activeSelf)
		{
			return;
		}

		checkTabAlerts(statsButton, Alert.Kind.STATS);
		checkTabAlerts(floorsButton, Alert.Kind.FLOOR);
		checkTabAlerts(powersButton, Alert.Kind.POWER);
		
		//Refresh all alerts of hero list:
		if(heroList != null)
		{
			heroList.refreshAllHeroAlerts();
		}
	}
	
	/// <summary>
	/// Shows a tab's alert dot when any alert exists for its kind. A locked shop hides it. The
	/// STATS tab also counts, for every hero, a hero-unlocked alert and a power alert for that
	/// hero's default power.
	/// </summary>
	private void checkTabAlerts(GameObject tabButton, Alert.Kind alertKind)
	{
		GameObject alertSprite = tabButton.transform.Find("AlertSprite").gameObject;
		if(!isShopUnlocked())
		{
			alertSprite.SetActive(false);
			return;
		}
		
		bool alertForOthersPresent = HQ.center.checkAlerts(alertKind, string.Empty, string.Empty) != null;

		// We check if tab is hero, we check if a new hero is unlocked:
		if(alertKind == Alert.Kind.STATS)
		{
			foreach(KeyValuePair<string, HeroDef> entry in Sheets.mapSheet.heroDefs)
			{
				HeroDef heroDef = entry.Value;
				//Is there some alert about this new hero other than the hero unlock alert.
				
				bool alertForNewHeroPresent = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED,
				                                                    heroDef.prefabName, heroDef.prefabName) != null;
				alertForOthersPresent = alertForOthersPresent || alertForNewHeroPresent;
				
				// We check to see if his power is from the power tab:
				PowerSheet.Kind powerKind = heroDef.defaultPowerKind;
				string powerDefName = Sheets.powerItemSheet.shopItemDefinitions[powerKind.ToString()].name;
				bool alertForPowerOfUnlockedHeroPresent = HQ.center.checkAlerts(Alert.Kind.POWER,
				                                                                powerDefName, heroDef.prefabName) != null;
				alertForOthersPresent = alertForOthersPresent || alertForPowerOfUnlockedHeroPresent;
			}
		}
		alertSprite.SetActive(alertForOthersPresent);
	}
	
	
	/// <summary>
	/// Lays rows out top-down from the template's y. The template itself is the first row and later
	/// rows are clones of the previous one. Template at y 0 with height 100 puts rows at 0, -100,
	/// -200. Skipped cards advance neither the counter nor y.
	/// </summary>
	public void fillShop(List<ItemShopCardDef> itemCards)
	{
		GameObject lastGameObject = templateItem;
		float nextY = templateItem.transform.localPosition.y;
		int i = 1;
		foreach(ItemShopCardDef itemCard in itemCards)
		{
			// "Standard Stone" and items whose first level requires player level -1 never get a
			// row.
			if (itemCard.itemDef.name == "Standard Stone")
			{
				continue;
			}
			
			ShopItemDefinition itemDefinition = itemCard.itemDef;
			if(itemDefinition.levels[0].playerLevelReq == -1)
			{
				continue;
			}
			ShopItemState itemState = itemCard.itemState;
			GameObject currentItem;
			if(i == 1)
			{
				// We use template as first item of the list because is empty and it has the right style.
				currentItem = templateItem;
			}
			else
			{
				// Clones share the previous row's parent and scale, get names ItemButton2,
				// ItemButton3 and so on, and their own tap handlers.
				currentItem = Instantiate(lastGameObject, lastGameObject.transform.position, lastGameObject.transform.rotation) as GameObject;
				currentItem.transform.parent = lastGameObject.transform.parent;
				currentItem.transform.localScale = lastGameObject.transform.localScale;
				currentItem.name = "ItemButton" + i.ToString();
				
				
				GameObject buyButton = currentItem.transform.FindChild("BuyButton").gameObject;
				GameObject descButton = currentItem.transform.FindChild("DescButton").gameObject;
				UIEventListener.Get(buyButton).onClick += this.onBuyTapHandler;
				UIEventListener.Get(descButton).onClick += this.onDescTapHandler;

			}
			
			UIWidget itemWidget = currentItem.GetComponent<UIWidget>();
			// Anchors are cleared so the manual y set below sticks.
			itemWidget.topAnchor.target = null;
			itemWidget.bottomAnchor.target = null;
			itemWidget.UpdateAnchors();
			GameObject upgradeBarObject = currentItem.transform.Find("BuyButton").Find("UpgradeBar").gameObject;
			upgradeBarObject.GetComponent<ItemShopUpgradeBarGUI>().Initialize(itemState);
			
			FillButtonData(currentItem, itemState);
			itemButtons.Add(currentItem);
			ItemShopButtonGUI itemGUI = currentItem.GetComponent<ItemShopButtonGUI>();
			itemGUI.yPosition = nextY;
			Vector3 newPos = new Vector3(currentItem.transform.localPosition.x, nextY, currentItem.transform.localPosition.z);
			currentItem.transform.localPosition = newPos;
			
			lastGameObject = currentItem;
			nextY -= templateItemHeight;
			i++;
		}
		
		// Makes Update wait one more frame before continuing a pending slide.
		framePassedAfterFilling = false;
	}
	
	/// <summary>
	/// Counts lines as newline characters plus one: "a\nb\nc" gives 3 and an empty string gives 1.
	/// </summary>
	public int getNumRows(string text)
	{
		// count number of rows in text:
		int searchFrom = 0;
		int rowCount = 1;
		while(searchFrom >= 0)
		{
			searchFrom = text.IndexOf("\n", searchFrom);
			if(searchFrom >= 0)
			{
				rowCount++;
				searchFrom++;
			}
		}
		
		return rowCount;
	}
	
	/// <summary>
	/// Fills one row from an item state: level bar, lock and requirement checks, icon, price or
	/// skip cost, description, height, collider and alert dot. It links state and row both ways, so
	/// rows must be refilled through here after any level or currency change.
	/// </summary>
	public void FillButtonData(GameObject button, ShopItemState itemState)
	{
		itemState.itemButton = button;
		ItemShopButtonGUI itemGUI = button.GetComponent<ItemShopButtonGUI>();
		itemGUI.itemState = itemState;
		UISprite iconSprite = itemGUI.itemIcon;
		UISprite iconSpriteGray = itemGUI.itemIconGray;
		UIButton buyButton = itemGUI.buyButton;
		UILabel nameLabel = itemGUI.nameLabel;
		GameObject goldIcon = itemGUI.goldIcon.gameObject;
		UILabel priceLabel = itemGUI.priceLabel;
		UILabel descLabel = itemGUI.descLabel;
		UILabel lockedLabel = itemGUI.lockedLabel;
		GameObject levelBar = itemGUI.levelBar;
		GameObject descButton = itemGUI.descButton.gameObject;
		GameObject unknownIcon = iconSprite.transform.Find("UnknownSprite").gameObject;
		GameObject hintNextLevelLabelObj = button.transform.Find("HintNextLevelLabel").gameObject;
		GameObject btnUpgradeBarObj = buyButton.transform.Find("UpgradeBar").gameObject;
		GameObject rushLabelObj = btnUpgradeBarObj.transform.Find("RushLabel").gameObject;
		GameObject rushPriceLabelObj = btnUpgradeBarObj.transform.Find("RushPriceLabel").gameObject;
		GameObject rushGoldIconObj = btnUpgradeBarObj.transform.Find("RushGoldIcon").gameObject;
		GameObject timerBgObj = btnUpgradeBarObj.transform.Find("TimerBg").gameObject;
		GameObject timerLabelObj = timerBgObj.transform.Find("TimerLabel").gameObject;
		GameObject gemIcon = buyButton.transform.Find("GemIcon").gameObject;
		GameObject alertSprite = button.transform.Find("AlertSprite").gameObject;
		bool locked = false;
		// On the STATS tab, a locked selected hero greys out the row, hides its buy button and
		// dot, and shows no level progress.
		if(tabAlertKind == Alert.Kind.STATS)
		{
			HeroItemDefinition selectedHeroDef = null;
			if(openedFromBattleScreen)
			{
				selectedHeroDef = selectedHeroDefFromBS;
				heroList.listRefilled = false;
			}
			else
			{
				selectedHeroDef = heroList.selectedHeroDef;
			}
			if(selectedHeroDef.locked)
			{
				locked = true;
			}
		}
		
		// The bar has five segments; the first numLevels are shown. Segment 0 keeps its sprite,
		// segments up to numLevels-2 use the middle sprite and the rest the right cap. With 3
		// levels: segment 1 is middle, segment 2 is the right cap, and 3 and 4 are hidden. A
		// segment is lit when currentLevel exceeds its index.
		int levels = (itemState.definition.numLevels);
		levelBar.SetActive(true);
		GameObject cutLevelBarPrefab = levelBar.transform.GetChild(0).gameObject;
		GameObject lastLevelBarGameObject = levelBar.transform.GetChild(4).gameObject;
		for(int i = 0; i < 5; i++)
		{
			GameObject levelGameObject = levelBar.transform.GetChild(i).gameObject;
			levelGameObject.SetActive(i < levels);
			GameObject overlaySprite = levelGameObject.transform.GetChild(0).gameObject;
			UISprite levelSprite = levelGameObject.GetComponent<UISprite>();
			UISprite overlaySpriteComponent = overlaySprite.GetComponent<UISprite>();
			if(i > 0)
			{
				if(i < levels - 1)
				{
					levelSprite.spriteName = "progres_bar_middle";
					overlaySpriteComponent.spriteName = "progres_bar_middle_yellow";
				}
				else
				{
					levelSprite.spriteName = "progres_bar_right";
					overlaySpriteComponent.spriteName = "progres_bar_right_yellow";
				}
			}
			overlaySprite.SetActive(!locked && itemState.currentLevel > i);
		}
		
		// Single-level items show a cover over the bar.
		itemGUI.shortUpgradeBarCover.gameObject.SetActive(levels == 1);
		
		
		ItemShopBuyButtonGUI buyGUI = buyButton.gameObject.GetComponent<ItemShopBuyButtonGUI>();
		buyGUI.itemState = itemState;
		buyButton.isEnabled = true;
		buyButton.defaultColor = Color.white;
		
		ItemShopUpgradeBarGUI upgradeBar = btnUpgradeBarObj.GetComponent<ItemShopUpgradeBarGUI>();
		itemState.upgradeBar = upgradeBar;
		
		ShopItemLevel nextLevel = null;
		ShopItemDefinition itemDef = itemState.definition;
		
		UILabel hintNextLevelLabel = hintNextLevelLabelObj.GetComponent<UILabel>();
		hintNextLevelLabel.color = Color.red;
		
		//---start check if is locked ---
		bool buildingRequired = false;
		bool dragonRequired = false;
		bool heroRequired = false;
		int nCopiesRequired = 0;
		
		// Only an item that can still level checks its next level's needs: any structure owned in
		// fewer copies than required, and a required dragon not yet bred. Owning 1 of a maximum of
		// 3 required structures sets nCopiesRequired to 2.
		if(itemState.canLevelUp())
		{
			nextLevel = itemState.getNextLevelDefinition();
			foreach(StructureRequired structureRequired in nextLevel.structuresRequired)
			{
				StructureState structureState = HQ.center.mapState.structures[structureRequired.structureName];
				if(structureRequired.amount > structureState.amount)
				{
					buildingRequired = true;
					if(structureState.amount < structureState.maxAmountOwned)
						nCopiesRequired = structureState.maxAmountOwned - structureState.amount;
				}
			}
			if(nextLevel.dragonRequired != null)
			{
				bool dragonBred = false;
				foreach(BredDragon bredDragon in HQ.center.mapState.dragons)
				{
					if(bredDragon.name == nextLevel.dragonRequired.dragonName)
					{
						dragonBred = true;
						break;
					}
				}
				dragonRequired = !dragonBred;
			}
		}
		
		// Matches the item to a dragon by name; if several match, the last one wins.
		DragonDef currentDragonDef = null;
		foreach(KeyValuePair<string, DragonDef> dragonPair in Sheets.mapSheet.dragonDefs)
		{
			if(itemDef.name == dragonPair.Value.name)
			{
				currentDragonDef = dragonPair.Value;
			}
		}
		
		// The first structure required at level 1 is used to find the island that unlocks the
		// item.
		ShopItemLevel itemDefLevel1 = itemDef.levels[0];
		StructureDef structureDefRequired = null;
		if(itemDefLevel1.structuresRequired.Count > 0)
		{
			StructureRequired firstStructureRequired = itemDefLevel1.structuresRequired[0];
			structureDefRequired = Sheets.mapSheet.structureDefs[firstStructureRequired.structureName];
		}
		bool requirementMissing = false;
		
		//buildings
		MapIsland mapIsland = null;
		// The first location that is the dragon's birth island or holds the required structure,
		// and has a map island, supplies the "Unlocks at island" text.
		foreach(Location currentLocation in HQ.strategy.locations)
		{
			if((currentDragonDef != null && currentDragonDef.birthIslandName == currentLocation.name)
			   || (structureDefRequired != null &&
			    currentLocation.structure != null &&
			    currentLocation.structure.name == structureDefRequired.name))
			{
				if(currentLocation.mapIsland != null)
				{
					mapIsland = currentLocation.mapIsland.GetComponent<MapIsland>();
					break;
				}
			}
		}
		if(mapIsland != null)
		{
			lockedLabel.text = "Unlocks at\nisland " + mapIsland.bannerNumberLabel.text;
		}
		
		// heroRequired is never set to true, so requirementMissing depends only on missing
		// buildings or dragons.
		if(heroRequired || buildingRequired || dragonRequired)
		{
			requirementMissing = true;
		}
		
		//---end check if is locked ---
		
		bool stillUnknown = itemState.currentLevel == 0 && (buildingRequired || dragonRequired || heroRequired);
		// Unknown means never bought and the next level is blocked by a building or dragon.
		itemGUI.stillUnknown = stillUnknown;
		unknownIcon.SetActive(stillUnknown || locked);
		
		string titleText = itemDef.name;
		nameLabel.text = titleText;
		String hintText = nextLevel == null ? string.Empty : "Reach level " + nextLevel.playerLevelReq + "\nto advance this skill";
		descButton.SetActive(true);
		UISprite buyButtonSprite = buyButton.GetComponent<UISprite>();
		
		UILabel buyButtonLabel = buyButton.transform.FindChild("Label").GetComponent<UILabel>();
		
		// Unknown items hide prices and hints, show the next level's hint as description, use the
		// grey icon and a grey buy button.
		if(stillUnknown)
		{
			priceLabel.gameObject.SetActive(false);
			goldIcon.SetActive(false);
			lockedLabel.gameObject.SetActive(!locked);
			rushLabelObj.SetActive(false);
			rushPriceLabelObj.SetActive(false);
			gemIcon.SetActive(false);
			hintNextLevelLabel.gameObject.SetActive(false);
			
			if(buildingRequired || dragonRequired)
			{
				nameLabel.text = itemDef.name;
				descLabel.text = nextLevel.hint;
			}
			else if(heroRequired)
			{
				hintText = "Only heroes of level " + nextLevel.playerLevelReq
					+ "\ncan handle this";
				descLabel.text = hintText;
			}
			iconSpriteGray.spriteName = itemState.getNextLevelDefinition().iconName + "_gray";
			iconSpriteGray.gameObject.SetActive(true);
			
			buyButtonSprite.spriteName = "shop_btn_green_grey";
			buyButtonLabel.color = Color.black;
			buyButtonLabel.effectColor = Color.gray;
			itemGUI.shortUpgradeBarAmount.gameObject.SetActive(false);
		}
		else
		{
			iconSpriteGray.gameObject.SetActive(false);
			itemGUI.shortUpgradeBarAmount.gameObject.SetActive(true);
			
			buyButtonSprite.spriteName = "shop_btn_green";
			buyButtonLabel.color = buyButtonLabelColor;
			buyButtonLabel.effectColor = buyButtonLabelEffectColor;
			
			// Known items show the current level's description and a price only when nothing is
			// missing; an upgrade bar only while upgrading.
			descLabel.text = itemState.getCurrentLevelDefinition().description;
			priceLabel.gameObject.SetActive(!requirementMissing);
			goldIcon.SetActive(!requirementMissing);
			lockedLabel.gameObject.SetActive(requirementMissing);
			upgradeBar.gameObject.SetActive(!requirementMissing && itemState.upgrading);
			levelBar.SetActive(true);
			// Overrides the gold icon set just above: it shows only when the next level costs
			// gold.
			goldIcon.SetActive(itemState.canLevelUp() && nextLevel.costGold > 0);
			gemIcon.SetActive(itemState.canLevelUp() && nextLevel.costGems > 0);
			
			if(itemState.canLevelUp())
			{
				// Gold price takes priority over gems; notEnoughCurrency then decides the red
				// price and sends a buy tap to the store.
				if(nextLevel.costGold > 0)
				{
					priceLabel.text = itemState.getNextLevelDefinition().costGold.ToString("n0");
					itemGUI.notEnoughCurrency = HQ.center.currency.gold < nextLevel.costGold;
					priceLabel.color = itemGUI.notEnoughCurrency ? priceColorInsufficient : Color.black;
				}
				else if(nextLevel.costGems > 0)
				{
					priceLabel.text = itemState.getNextLevelDefinition().costGems.ToString("n0");
					itemGUI.notEnoughCurrency = HQ.center.currency.gems < nextLevel.costGems;
					priceLabel.color = itemGUI.notEnoughCurrency ? priceColorInsufficient : Color.black;
				}
				
				// On a locked hero the price is greyed regardless of funds.
				if(locked)
				{
					priceLabel.color = priceGreyedOut;
				}
			}
			else
			{
				// Maxed items have no next level, so no rush price.
				rushPriceLabelObj.SetActive(false);
			}
			
			if(itemState.canLevelUp())
			{
				hintNextLevelLabel.gameObject.SetActive(requirementMissing);
				if(itemState.currentLevel != 0)
				{
					// A lost structure copy gets the "regain" hint ahead of the level's own hint.
					if(nCopiesRequired>0 && itemState.canLevelUp())
					{
						hintNextLevelLabel.text = "Regain the facilities you've lost to continue development.";
					}
					else if(buildingRequired || dragonRequired)
					{
						hintNextLevelLabel.text = itemState.getNextLevelDefinition().hint;
					}
					else if(heroRequired)
					{
						hintNextLevelLabel.text = hintText;
					}
				}
				
				if(requirementMissing)
				{
					hintNextLevelLabel.gameObject.SetActive(true);
				}
				
				if(itemState.currentLevel == 0)
				{
					iconSprite.spriteName = itemState.getNextLevelDefinition().iconName;
				}
				else
				{
					iconSprite.spriteName = itemState.getCurrentLevelDefinition().iconName;
				}
				// While upgrading, the price is replaced by the skip cost; "CAN'T SKIP!" in red
				// when gold is below currentRushPrice.
				rushLabelObj.SetActive(itemState.upgrading);
				rushPriceLabelObj.SetActive(itemState.upgrading);
				priceLabel.gameObject.SetActive(!itemState.upgrading);
				goldIcon.SetActive(!itemState.upgrading && nextLevel.costGold > 0);
				if(itemState.upgrading)
				{
					bool hasEnoughGoldToRush = HQ.center.currency.gold >= itemState.currentRushPrice;
					rushLabelObj.GetComponent<UILabel>().text = hasEnoughGoldToRush ? "SKIP" : "CAN'T SKIP!";
					goldIcon.SetActive(false);
					gemIcon.SetActive(false);
					
					Color color = hasEnoughGoldToRush ? rushButtonLabelColor : Color.red;
					rushLabelObj.GetComponent<UILabel>().color = color;
					rushPriceLabelObj.GetComponent<UILabel>().color = color;
				}
			}
			else
			{
				iconSprite.spriteName = itemState.getCurrentLevelDefinition().iconName;
				priceLabel.gameObject.SetActive(false);
				goldIcon.SetActive(false);
				lockedLabel.gameObject.SetActive(false);
				rushLabelObj.SetActive(false);
				hintNextLevelLabel.gameObject.SetActive(false);
			}
		}
		
		itemGUI.fillItemStats(itemState);
		
		// We calculate initial item height according to if it has description open or not.
		float relativeBoundsHeight = calculateItemHeightDependingOnDescription(itemGUI);
		// The bottom line sits at the negative row height, so the row grows downward.
		float deltaY = -relativeBoundsHeight;
		
		// We update item to show properly the descriptions
		descLabel.gameObject.SetActive(itemGUI.descOpen);
		descButton.SetActive(!itemGUI.descOpen);
		// The buy button appears only on an expanded row that can still level.
		buyButton.gameObject.SetActive(itemGUI.descOpen && itemState.canLevelUp());
		lockedLabel.gameObject.SetActive(requirementMissing);
		
		itemGUI.showStats(itemGUI.descOpen && itemState.currentLevel > 0, itemState.canLevelUp());
		
		UISprite bottomLine = button.transform.FindChild("BottomLine").GetComponent<UISprite>();
		bottomLine.bottomAnchor.target = null;
		Vector3 bottomLinePos = new Vector3(bottomLine.transform.localPosition.x, deltaY,
		                                    bottomLine.transform.localPosition.z);
		bottomLine.transform.localPosition = bottomLinePos;
		
		UISprite descButtonSprite = descButton.GetComponent<UISprite>();
		descButtonSprite.spriteName = itemGUI.descOpen ? "item_arrow_up" : "item_arrow_down";
		descButtonSprite.bottomAnchor.target = null;
		Vector3 localPos = new Vector3(descButtonSprite.transform.localPosition.x, bottomLine.transform.localPosition.y,
		                               descButtonSprite.transform.localPosition.z);
		descButtonSprite.transform.localPosition = localPos;
		
		buyButtonSprite.UpdateAnchors();
		foreach(ItemStats stat in itemGUI.itemStats)
		{
			stat.widget.GetComponent<UIWidget>().UpdateAnchors();
			stat.widget.statNameLabel.UpdateAnchors();
			stat.widget.statValue1Label.UpdateAnchors();
			stat.widget.statValue2Label.UpdateAnchors();
		}
		
		BoxCollider itemBoxCollider = itemGUI.GetComponent<BoxCollider>();
		// The collider keeps its top edge while its height changes. Center y 0 and height 100 give
		// a top of 50; a new height of 160 gives center y -30.
		Vector3 cornerForColliderBox = new Vector3(itemBoxCollider.center.x - itemBoxCollider.size.x/2f,
		                                           itemBoxCollider.center.y + itemBoxCollider.size.y/2f,
		                                           itemBoxCollider.center.z - itemBoxCollider.size.z/2f);

		Vector3 newCollisionBoxSize = new Vector3(itemBoxCollider.size.x, relativeBoundsHeight, itemBoxCollider.size.z);
		itemBoxCollider.size = newCollisionBoxSize;
		Vector3 newCollisionBoxCenter = new Vector3(cornerForColliderBox.x + newCollisionBoxSize.x/2f,
		                                            cornerForColliderBox.y - newCollisionBoxSize.y/2f,
		                                            cornerForColliderBox.z + newCollisionBoxSize.z/2f);
		itemBoxCollider.center = newCollisionBoxCenter;

		if(locked)
		{
			buyButton.gameObject.SetActive(false);
			iconSpriteGray.gameObject.SetActive(true);
			iconSpriteGray.spriteName = iconSprite.spriteName + "_gray";
		}
		string alertHeroName = tabAlertKind == Alert.Kind.STATS ? itemState.definition.heroID : string.Empty;
		// Level 0 STATS rows never show a dot; others show one if an alert exists for the item's
		// name, keyed by hero on the STATS tab.
		bool showDotAlert = itemState.currentLevel != 0 || tabAlertKind != Alert.Kind.STATS;
		if(showDotAlert)
		{
			showDotAlert = HQ.center.checkAlerts(itemState.alertKind, itemState.definition.name,
			                                     alertHeroName) != null;
		}

		if(locked)
		{
			showDotAlert = false;
		}
		alertSprite.SetActive(showDotAlert);
	}
	
	/// <summary>
	/// Refills every row from its buy button's stored state, then updates anchors in a second pass
	/// so all rows are filled before any anchor recalculation.
	/// </summary>
	public void RefreshItems()
	{
		foreach(GameObject button in itemButtons)
		{
			GameObject buyButtonGameObject = button.transform.Find("BuyButton").gameObject;
			ItemShopBuyButtonGUI buyButtonGUI = buyButtonGameObject.GetComponent<ItemShopBuyButtonGUI>();
			FillButtonData(button, buyButtonGUI.itemState);
		}
		foreach(GameObject button in itemButtons)
		{
			ItemShopButtonGUI buttonGUI = button.GetComponent<ItemShopButtonGUI>();
			buttonGUI.updateAnchors();
		}
	}
	
	/// <summary>
	/// Enables or disables both the row and its buy button on every row.
	/// </summary>
	public void SetEnabledForAllButtons(bool enabled)
	{
		foreach(GameObject button in itemButtons)
		{
			UIButton buttonGUI = button.GetComponent<UIButton>();
			buttonGUI.isEnabled = enabled;
			buttonGUI.transform.Find("BuyButton").GetComponent<UIButton>().isEnabled = enabled;
		}
	}
	#endregion
	
	#region HandlersAndLogic
	
	/// <summary>
	/// Toggles the tapped row's description and collapses any other open one, then restacks all
	/// rows from the template's y. Each row is placed before its height is computed, so it sits
	/// below the summed heights of the rows above. During the shop tutorial only the crossbow row
	/// responds.
	/// </summary>
	public void onDescTapHandler(GameObject tappedDescButton)
	{
		ItemShopButtonGUI descriputionShopButton = tappedDescButton.transform.parent.GetComponent<ItemShopButtonGUI>();
		if(HQ.center.tutorialState.shopOpenTutorialStarted
		   && !HQ.center.tutorialState.shopUpgradeTutorialDone)
		{
			if(descriputionShopButton.itemState.definition.kind != (int)Floor.Kind.CROSSBOW)
			{
				PrincessBubbleMap.Show("Later! First tap this button!", false, -1f);
				return;
			}
			HQ.center.gameAnalyticsEvents.tutorialShopStep1();
		}
		AudioController.Play("button");
		Transform scrollTransform = scrollView.transform;
		int numChildren = scrollTransform.childCount;
		float nextY = templateItem.transform.localPosition.y;
		for(int i = 0; i < numChildren; i++)
		{
			GameObject itemButton = scrollTransform.GetChild(i).gameObject;
			ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
			if(itemGUI == null)
			{
				continue;
			}
			GameObject collapseButtonObject = itemGUI.transform.FindChild("DescButton").gameObject;
			Vector3 pos = new Vector3(itemGUI.transform.localPosition.x, nextY, itemGUI.transform.localPosition.z);
			itemGUI.transform.localPosition = pos;

			// Closed rows use the template height; open rows are measured.
			float calculatedRelativeHeight = templateItemHeight;
			if(itemGUI.descOpen)
			{
				calculatedRelativeHeight = calculateItemHeightDependingOnDescription(itemGUI);
			}
			if(collapseButtonObject == tappedDescButton)	// toggle
			{
				itemGUI.descOpen = !itemGUI.descOpen;
				FillButtonData(itemButton, itemGUI.itemState);
				calculatedRelativeHeight = calculateItemHeightDependingOnDescription(itemGUI);
			}
			else if(itemGUI.descOpen)	// close all but toggled
			{
				itemGUI.descOpen = false;
				FillButtonData(itemButton, itemGUI.itemState);
				calculatedRelativeHeight = calculateItemHeightDependingOnDescription(itemGUI);
			}
			// We update all height of items:
			nextY -= calculatedRelativeHeight;
		}
	}
	
	/// <summary>
	/// Height of a row for its current description state. With templateItemHeight 99, expandY is
	/// about 17. An open row with 2 text lines and stats measures 99 + 34 + 17 + 17 = 167; with 2
	/// lines and no stats, 99 + 34 + 10.2 = 143.2.
	/// </summary>
	private float calculateItemHeightDependingOnDescription(ItemShopButtonGUI itemGUI)
	{
		float relativeBoundsHeight = templateItemHeight;
		float expandY = templateItemHeight/5.8235292f;
		if(itemGUI.descOpen)
		{
			int numRows = getNumRows(itemGUI.descLabel.processedText);
			relativeBoundsHeight = templateItemHeight + numRows*expandY;
			// Unknown rows add 0.7 expandY, and a further 0.5 when the text fits on one line.
			if(itemGUI.stillUnknown)
			{
				relativeBoundsHeight += (0.7f*expandY);
				if(numRows == 1)
				{
					relativeBoundsHeight += (0.5f*expandY);
				}
			}
			else if(itemGUI.itemStats.Count > 0)
			{
				int multiplierToReachStatText = 1;
				relativeBoundsHeight += multiplierToReachStatText*expandY;
				relativeBoundsHeight += expandY;
			}
			else
			{
				relativeBoundsHeight += 0.6f*expandY;
			}
		}
		return relativeBoundsHeight;
	}
	
	private void collapseItem(ItemShopButtonGUI itemGUI, float relativeDelta)
	{
		UISprite bottomLine = itemGUI.transform.FindChild("BottomLine").GetComponent<UISprite>();
		UISprite descButton = itemGUI.transform.FindChild("DescButton").GetComponent<UISprite>();
		descButton.spriteName = "item_arrow_down";
		UILabel desText = itemGUI.transform.FindChild("DescLabel").GetComponent<UILabel>();
		desText.gameObject.SetActive(false);
		
		ShopItemState itemState = itemGUI.itemState;
		FillButtonData(itemGUI.gameObject, itemState);
	}
	
	/// <summary>
	/// Handles a buy or skip tap. Unknown items are ignored; the tutorial allows only the crossbow;
	/// the mage tutorial blocks all. Unaffordable buys or skips go to the store, and otherwise the
	/// item is bought, the game saved and the guide book stats refilled.
	/// </summary>
	private void onBuyTapHandler(GameObject buyButton)
	{
		AudioController.Play("button");
		ItemShopBuyButtonGUI buyButtonGUI = buyButton.GetComponent<ItemShopBuyButtonGUI>();
		ItemShopButtonGUI itemGUI = buyButton.transform.parent.GetComponent<ItemShopButtonGUI>();
		ShopItemState itemState = buyButtonGUI.itemState;
		if(itemGUI.stillUnknown)
		{
			return;
		}

		if(HQ.center.tutorialState.shopUpgradeTutorialStarted 
		   && !HQ.center.tutorialState.shopUpgradeTutorialDone)
		{
			// We can only upgrade the tutorial tower now:
			if(itemState.definition.kind == (int)Floor.Kind.CROSSBOW)
			{
				// Buying the crossbow completes the upgrade tutorial: hint and arrow hidden, back
				// button and scrolling restored, progress saved.
				PrincessBubbleMap.Hide();
				HQ.center.uiManager.mapTutorialPanel.shopUpgradeTutorialArrow.SetActive(false);
				BackButtonMenager.handleBackButton=true;
				towerUpgradForAchivements=false;
				HQ.center.tutorialState.shopUpgradeTutorialDone = true;
				HQ.center.SaveGame();
				enableScrolling(true);
				HQ.center.gameAnalyticsEvents.tutorialShopStep2();
			}
			else
			{
				PrincessBubbleMap.Show("I thought you were smart enough to understand "
				+ "that 'Fireball' meant the item the finger is pointing at", false, -1f);
				return;
			}
		}
		
		
		
		if(HQ.center.tutorialState.mageUnlockSelectStarted
		   && !HQ.center.tutorialState.mageUnlockSelectDone)
		{
			PrincessBubbleMap.Show("There's plenty of time for shopping later, now tap the Wizard icon!", false, -1f);
			return;
		}

		// A normal buy the player cannot afford goes to the store instead.
		if(itemGUI.notEnoughCurrency && !itemState.upgrading)
		{
            openRMStoreFromUpgradeWithInsufficientFunds();
		    return;
		}

		// A skip the player cannot afford goes to the store too.
		if(itemState.upgrading)
		{
			bool hasEnoughGoldToRush = HQ.center.currency.gold >= itemState.currentRushPrice;
			if(!hasEnoughGoldToRush)
			{
				openRMStoreFromUpgradeWithInsufficientFunds();
				return;
			}
		}
		itemGUI.removeAlert();

		if(itemState.canLevelUp())
		{
			lastBuyButtonClicked = buyButton;
			softPurchase(itemGUI);
			HQ.center.SaveGame();
		}
		GuideBookBottom.manager.RefillStatsListForFloorsAndPowers();
	}
	
	/// <summary>
	/// Charges for the next level or, while upgrading, the skip. Gold is charged when the gold
	/// price is positive and covered; otherwise the gem price is charged if the player holds at
	/// least that many gems. When either is charged, the item levels up, analytics are sent and all
	/// rows refilled.
	/// </summary>
	private void softPurchase(ItemShopButtonGUI itemGUI)
	{
		int realPrice, realPriceGem;
		ShopItemState itemState = itemGUI.buyButton.gameObject.GetComponent<ItemShopBuyButtonGUI>().itemState;
		if(itemState.upgrading)
		{
			//base price for gold, new pricing for rush
			realPriceGem = 0;
			realPrice = itemGUI.upgradeBarGUI.calculateRushPrice(-1f);
		}
		else
		{
			// Costs are for currentLevel + 1.
			realPrice = itemState.GetCostGold(itemState.currentLevel + 1);
			realPriceGem = itemState.GetCostGem(itemState.currentLevel + 1);
		}
		string currencyUsed = string.Empty;
		int currentGold = HQ.center.currency.gold;
		int currentGem = HQ.center.currency.gems;
		string nameAction = string.Empty;
		string nameKindOfAction = string.Empty;
		if(realPrice > 0 && currentGold >= realPrice)
		{
			currencyUsed = "gold";
			HQ.center.currency.gold -= realPrice;
			
			switch(itemState.alertKind)
			{
				case Alert.Kind.STATS:
					// hero stat
					nameAction = "HERO_STAT_UPGRADE";
					nameKindOfAction = ((HeroStatsDef.Kind)itemState.definition.kind).ToString();
					break;
				case Alert.Kind.FLOOR:
					// upgrade floor
					nameKindOfAction = ((Floor.Kind)itemState.definition.kind).ToString();
					nameAction = "FLOOR_UPGRADE";
					break;
				case Alert.Kind.POWER:
					// power up
					nameAction = "POWER_UPGRADE";
					nameKindOfAction = ((PowerSheet.Kind)itemState.definition.kind).ToString();
					break;
			}
			
			// Gold spending is logged as a COINS sink with the action and item kind.
			GameAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "COINS",
			                               realPrice, nameAction, nameKindOfAction);
		}
		else if(currentGem >= realPriceGem)
		{
			currencyUsed = "gems";
			HQ.center.currency.gems -= realPriceGem;
		}
		if(currencyUsed != string.Empty)
		{
			itemState.LevelUp();
			
			AudioController.Play("Upgrade_Shop_Item");
			itemGUI.blink();

			// Per-kind level analytics use the level after LevelUp.
			switch(itemState.alertKind)
			{
				case Alert.Kind.STATS:
					// hero stat
					string str;
					string hero = HQ.center.playerState.selectedHero;
					HeroStatsDef heroStatsDef = Sheets.heroStatsSheet.heroStatsDefs[hero]; 
					str = ((HeroStatsDef.Kind)itemState.definition.kind).ToString();
					HQ.center.gameAnalyticsEvents.heroStatUpgradeLevel(hero, str, itemState.currentLevel);
					break;
				case Alert.Kind.POWER:
					// power up
					str = ((PowerSheet.Kind)itemState.definition.kind).ToString();
					HQ.center.gameAnalyticsEvents.powersUpgradeLevel(str, itemState.currentLevel);
					break;
				case Alert.Kind.FLOOR:
					// upgrade floor
					str = ((Floor.Kind)itemState.definition.kind).ToString();
					HQ.center.gameAnalyticsEvents.floorsUpgradeLevel(str, itemState.currentLevel);
					break;
			}
			
			
			RefreshItems();
		//Achievement for upgrading a tower for the first time
		if (HQ.center.tutorialState.shopUpgradeTutorialDone && !towerUpgradForAchivements)
		{
				// The tutorial crossbow upgrade resets the flag without an achievement event.
				towerUpgradForAchivements=true;
			}
		else
		{	
			ShopItemDefinition itemdef=null;
			// Other floor upgrades report their new level as text to the floor achievement event,
			// provided the floor sheet has an entry for that kind.
			if(itemState.definition.shopType == ShopItemSheetUtil.ShopType.FLOOR_SHOP)
			{
				Floor.Kind floorKind = (Floor.Kind)itemState.definition.kind;
					if(Sheets.floorItemSheet.shopItemDefinitions.TryGetValue(floorKind
				                                                   .ToString(), out itemdef)
				   && itemdef != null)
				{
				    int index = itemState.definition.kind;
					Debug.Log("Kind >>>> "+index);
					
					EventManager.manager.FloorAchiveUpgraded(
						HQ.center.mapState.floorItemStates[index].currentLevel
						.ToString());
				}
			}
		}
		}
	}

	/// <summary>
	/// Turns drag-scrolling on or off for every row; used to freeze the list during the upgrade
	/// tutorial.
	/// </summary>
	private void enableScrolling(bool scrollingEnabled)
	{
		foreach(GameObject button in itemButtons)
		{
			button.GetComponent<UIDragScrollView>().enabled = scrollingEnabled;
		}
	}
	#endregion
}
