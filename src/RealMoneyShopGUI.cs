/*
 * Runs an NGUI in-app purchase screen in one of two modes: a tabbed category store embedded in the
 * item-shop page, or a standalone coins/gems panel that slides in. openShop re-anchors the panel,
 * sets depths and toggles the tab, big-shop and mini-shop objects. At the end of that frame,
 * fillShop reuses or clones a template row for each item definition, and FillButtonData writes the
 * icon, localized price and reward into each row. The itemButtons list holds every filled row; the
 * refresh and enable methods read it, and clearShop empties it. On the first open after a close,
 * WaitForFrame shows the tabs and replays lastRequestedTab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq; 

/// <summary>
///Bigshop- category shop
///Minishop- Coins/Gems shop
/// </summary>

public class RealMoneyShopGUI : MonoBehaviour
{
	////////////////////
	public enum Tab
	{
		/// <summary>
		/// switchToTab maps these members in order to shopTabs indices 0 to 4 and stores the
		/// ordinal in itemShopGUI.lastTabClict, so the declaration order must match the shopTabs
		/// array.
		/// </summary>
		HERO,
		EXTRAS,
		COINS,
		GEMS,
		ALLITEMS
	}

	public GameObject confirmPanel;
	public GameObject templateButton;
	public GameObject scrollView;
	public GameObject switchShopPanel;
	/// <summary>
	/// bigShop objects are shown only when openShop gets showTabs true, and miniShop objects only
	/// when it is false. SetMiniShop rewrites any miniShop object whose name contains "Label".
	/// </summary>
	public GameObject[] bigShop;
	public GameObject[] miniShop;
	public GameObject[] shopTabs;
	public GameObject restoreButton;

	/// <summary>
	/// Static, so it points at the block object found under whichever instance ran Start last.
	/// </summary>
	public static GameObject blockWaitForRespone;

	public TweenPosition tweenPosRM; //in _RealMoneyShop gameobject
	public GameObject tweenGroup; //sholud be RealMoneyShopScrollView

	/// <summary>
	/// Set by openShop to !showTabs. When true, tweenPosRM plays forward after the rows are built
	/// and plays in reverse in closeShop, so only the standalone panel slides.
	/// </summary>
	public bool tweenRMIfHideTabs;
	UIScrollView uiScroll;

	//indicate witch shop is loaded
	bool tabsAreShow
	{
		get;
		set;
	}

	bool adisready;
	public UIPanel anchoreTo;
	/// <summary>
	/// These are fields rather than locals, so a value carries over from one FillButtonData call to
	/// the next until an award of the same kind overwrites it.
	/// </summary>
	int receiveGold;
	int receiveGems;

	/// <summary>
	/// True at start and after closeShop. While it is true, openShop sets the tabs, and
	/// WaitForFrame later shows them, replays lastRequestedTab and clears the flag.
	/// </summary>
	bool firstOpenSinceClose = true;
	/// <summary>
	/// Rows in display order. Index 0 is always templateButton, because fillShop reuses it for the
	/// first row instead of cloning.
	/// </summary>
	ArrayList itemButtons = new ArrayList();

	/// <summary>
	/// Property for storage last on click button. We use this for wait Respone eny interactino.
	/// For example when panel with button which is receive gold is open shop it just return gold money to profile and not open shop agin.
	/// Button-gameobject.
	/// We use it in RealMonteyShopCOnfirmPanel
	/// </summary>

	[HideInInspector]
	public GameObject lastBuyButtonClicked ;
	/// <summary>
	/// Public and serialized, so if the inspector already sets it true, Start leaves BottomHolder
	/// visible.
	/// </summary>
	public bool scrollViewInitialized;
	public Bounds initialScrollViewBounds;
	bool opening;

	/// <summary>
	/// Cleared by closeShop and ClosingRMtabAfterSlideOut. DestroyShop only tears down while this
	/// is false.
	/// </summary>
	public static bool realShopIsOpen;

	void Awake()
	{
	}
	/// <summary>
	/// Set in Start to the latest started instance. closeShop unsubscribes through it, and
	/// WaitForFrame shows tabs through it.
	/// </summary>
	public static RealMoneyShopGUI realShopGUI = null;

	// Use this for initialization
	void Start()
	{
		restoreButton.SetActive (false);
		realShopGUI = this;
		//------ Hide popup waitRespone
		confirmPanel.SetActive(false);
		// Ad readiness is sampled once here; TestForAllButtonsEnable queries it live instead.
		adisready = TabTale.GameApplication.Instance.RewardedAds.IsReady;
		uiScroll = scrollView.GetComponent<UIScrollView>();
		// FindChild returns null for a missing direct child, so a renamed or missing
		// BlockWaitForRespone makes .gameObject throw and stops Start.
		blockWaitForRespone = transform.FindChild("BlockWaitForRespone").gameObject;
		blockWaitForRespone.SetActive(false); 

		//you must have exactly one template in _RealMoneyShop/ScrollView
		templateButton = scrollView.transform.FindChild("RMItemButton1").gameObject; 
		templateButton.transform.FindChild("BuyButton").GetComponent<UIButton>().isEnabled = true; //It is need when we have two RM Stores. Then cInitialisation stop because of one of them and it have not default color.
		
		if (!scrollViewInitialized) {
			uiScroll.transform.FindChild ("BottomHolder").gameObject.SetActive (false);
			scrollViewInitialized = true;
		}
	}

	public void openShop(Dictionary<string, RealMoneyItemDefinition> sheet, bool showTabs, string miniShopType)
	{
		// The object is activated first because Unity refuses to start a coroutine on an inactive
		// GameObject, and this method ends by starting one.
		gameObject.SetActive (true); 
		opening = true;
		//---- Attach this gui to the right anchor ----
		anchoreTo = gameObject.GetComponent<UIPanel>();
		GameObject anchorObject = null;
		// The tabbed mode walks a fixed path under "UI Root (2D)". Any missing link throws a
		// NullReferenceException.
		if (showTabs)
		{
			anchorObject = GameObject.Find("UI Root (2D)").transform.FindChild ("Camera").FindChild ("ItemShopPanel").FindChild ("RMStorePage").gameObject;
		}
		else 
		{
			anchorObject = GameObject.Find("UI Root (2D)");
		}
		
		anchoreTo.SetAnchor (anchorObject);
		/////---Reasign anchor----------
		anchoreTo.rightAnchor.target = anchorObject.transform;
		anchoreTo.rightAnchor.relative = 1.0f;
		anchoreTo.leftAnchor.target = anchorObject.transform;
		anchoreTo.leftAnchor.relative = 0.0f;
		anchoreTo.topAnchor.target = anchorObject.transform;
		anchoreTo.topAnchor.relative = 1.0f;
		anchoreTo.bottomAnchor.target = anchorObject.transform;
		anchoreTo.bottomAnchor.relative = 0.0f;
		
		tweenRMIfHideTabs = !showTabs;
		if (showTabs)
		{
			// In tabbed mode the panel sits 200 units lower, with the scroll view drawn above the
			// switch panel (depth 7 over 6).
			gameObject.transform.localPosition =  new Vector3(0,-200,0);
			scrollView.GetComponent<UIPanel>().depth = 7;
			switchShopPanel.GetComponent<UIPanel>().depth = 6;
		}
		else
		{
			gameObject.transform.localPosition = new Vector3(0,0,0);
			// Standalone mode starts the tween group off-screen at world y -630, gives both panels
			// depth 160 and hooks the back button to closeShop. Each standalone open adds another
			// subscription.
			tweenGroup.transform.position = new Vector3(0,-630,0);
			scrollView.GetComponent<UIPanel>().depth = 160;
			switchShopPanel.GetComponent<UIPanel>().depth = 160;
			EventManager.manager.onBackButtonClick += closeShop;
		}
		anchoreTo.UpdateAnchors();

		if (firstOpenSinceClose)
		{
			// Passing !showTabs hides the tabs for the embedded store here; WaitForFrame turns
			// them on again afterwards.
			SetShopTabs(!showTabs);
		}
		SetBigShop(showTabs);
		SetMiniShop(!showTabs, miniShopType);

		// UpdateMoney and fillShop run at the end of this frame instead of now, so fillShop
		// measures the template sprite after this frame's anchor and depth changes.
		StartCoroutine (WaitFrame(sheet)); 
		
	}

	IEnumerator WaitFrame(Dictionary<string, RealMoneyItemDefinition> sheet)
	{
		yield return new WaitForEndOfFrame ();

		UpdateMoney ();
		fillShop(sheet);
	}

	/// <summary>
	/// Sets the on/off shop tabs.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetShopTabs (bool state) {
		
		// The flag is stored even when RealMoneyShop.realMoneyShop is null and no tab is toggled,
		// so switchToTab may act on tabs that were never shown.
		tabsAreShow = state;
		if (RealMoneyShop.realMoneyShop != null) {
			
			for (int i=0; i<shopTabs.Length; i++)
			{
				shopTabs[i].SetActive (state);
			}
		}
	}

	/// <summary>
	/// Sets the on/off big shop.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetBigShop (bool state) {
		
		if (RealMoneyShop.realMoneyShop != null) {
			
			for (int i=0; i<bigShop.Length; i++)
			{
				bigShop[i].SetActive (state);
			}
		}
	}

	void SetMiniShop(bool state, string miniShopType)
	{
		for (int i = 0; i < miniShop.Length; i++)
		{
			if(miniShop[i].name.Contains("Label"))
			{
				// The text is cleared first, so any miniShopType other than "coins" or "gems"
				// leaves the label empty. The text is written even when state hides the object.
				miniShop[i].GetComponent<UILabel>().text = string.Empty;
				if(miniShopType == "coins"){
					miniShop[i].GetComponent<UILabel>().text = "Coins";
				}else if(miniShopType == "gems")
				{
					miniShop[i].GetComponent<UILabel>().text = "Gems";
				}
			}
			miniShop[i].SetActive(state);
		}
	}

	public void UpdateMoney()
	{
		if (RealMoneyShop.realMoneyShop != null) {

			// Both label paths are relative to the store root. A missing child throws at
			// .gameObject.
			GameObject goldGO = RealMoneyShop.realMoneyShop.transform.FindChild("goldTotal/RMgoldLabel").gameObject;
			UILabel goldUILabel = goldGO.GetComponent<UILabel>();
			goldUILabel.text = HQ.center.currency.gold.ToString();
			
			GameObject gemGO = RealMoneyShop.realMoneyShop.transform.FindChild("gemTotal/RMgemLabel").gameObject;
			UILabel gemUILabel = gemGO.GetComponent<UILabel>();
			gemUILabel.text = HQ.center.currency.gems.ToString();
		}
	}

	public void clearShop() {
		if(RealMoneyShop.realMoneyShop != null)
		{
			Transform parent = scrollView.transform;
			int childCount=parent.childCount;
			// The child count is read once, and Object.Destroy only takes effect after the current
			// frame, so the indices stay valid while the loop runs.
			for(int i=0; i<childCount; i++ )
			{
				Transform child=parent.GetChild(i);
				if(child.gameObject== templateButton) 
				{
					// Re-enables every row still listed in itemButtons. This runs before the list
					// is emptied below.
					SetEnabledForAllButtons(true);
				} 
				else 
				{
					GameObject.Destroy(child.gameObject);
				} 
			}
			itemButtons.Clear();
		}
	}

	public void LivingRMtab()
	{
	}

	public void ClosingRMtabAfterSlideOut()
	{
		// The open flag is cleared first so that DestroyShop's guard passes.
		realShopIsOpen = false;
		DestroyShop ();
		RealMoneyShop.rmcalledfromlocation = RealMoneyShop.RMCalledFromLocation.NONE; //Clearing RealMoney Called from location value.
	}

	public void closeShop()
	{
		// Delegate.Method reports the last handler in the invocation list. The removal therefore
		// runs only when the most recently added handler is not a closeShop.
		if (EventManager.manager.onBackButtonClick != null && !EventManager.manager.onBackButtonClick.Method.Name.Contains ("closeShop")) {
			EventManager.manager.onBackButtonClick -= realShopGUI.closeShop;
		}
		// Only the standalone panel plays its slide-out. Rows are not cleared here; that is left
		// to DestroyShop.
		if (RealMoneyShop.realMoneyShop != null) {
			if(tweenRMIfHideTabs){
				tweenPosRM.PlayReverse();
			}
			//--- Closing RM store?
			realShopIsOpen = false;
			firstOpenSinceClose = true;
		}
		RealMoneyShop.rmcalledfromlocation = RealMoneyShop.RMCalledFromLocation.NONE;
	}

	public void DestroyShop()
	{
		// Does nothing while realShopIsOpen is true, so closeShop or ClosingRMtabAfterSlideOut
		// must clear the flag first.
		if (!realShopIsOpen) {
			clearShop ();
			RealMoneyShop.closeRealMoneyStore ();
		}
	}

	void OnDestroy(){
		if(EventManager.manager.onBackButtonClick != null)
		{
			// GetInvocationList returns a copy of the list, so removing handlers inside the loop
			// is allowed. It removes closeShop handlers from every instance, not just this one.
			foreach (var d in EventManager.manager.onBackButtonClick.GetInvocationList()) {
				if(d.Method.Name.Contains("closeShop")){
					EventManager.manager.onBackButtonClick -= (EventManager.BackButtonDelegate)d;
				}
			}
		}
	}//--OnDestroy()--

	public void fillShop(Dictionary<string, RealMoneyItemDefinition> realMoneyItemDefinitions)
	{
		UIScrollView scrollView = this.scrollView.GetComponent<UIScrollView>();
		// The template starts as the RMItemButton1 row under the store root. Inside the loop it is
		// moved on to each new row, so every clone copies the row just built.
		GameObject itemButtonTemplate = RealMoneyShop.realMoneyShop.transform.FindChild ("GroupToMove/RealMoneyShopScrollView").Find ("RMItemButton1").gameObject;
		
		
		// An empty sheet hides the template row and removes every other row, leaving an empty
		// scroll view.
		if (realMoneyItemDefinitions.Count == 0)
		{
			SetEnabledForAllButtons(true);
			
			//Just hide above object just in case we still get enabled buttons
			itemButtonTemplate.SetActive(false); 
			clearShop();
			scrollView.ResetPosition();
		}
		else
		{	SetEnabledForAllButtons(true);
			itemButtonTemplate.SetActive(true);
			itemButtonTemplate.GetComponent<UISprite>().Update();
			itemButtonTemplate.GetComponent<UISprite>().UpdateAnchors();
			
			clearShop();
			scrollView.ResetPosition();
			UISprite topSprite = itemButtonTemplate.GetComponent<UISprite>();
			// drawingDimensions.y is the sprite's bottom edge. For a centered sprite 100 high it
			// is -50, so shift is -100 and each row sits one full height below the one before it.
			float shift = topSprite.drawingDimensions.y * 2;
				
			Vector3 position = new Vector3 ();
			float itemButtonNewYPos = itemButtonTemplate.transform.localPosition.y;
			int rowNumber = 1;
			foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realMoneyItemDefinitions)
			{ 
				GameObject itemButtonNew; 
				// The first row reuses templateButton. Its top and bottom anchors are cleared so
				// that NGUI does not pull it back from the localPosition set below.
				if (rowNumber == 1) //If it is first button then we dont have to create new buttons and just use existing 
				{
					itemButtonNew =templateButton;
					
					UISprite topSpriteNew = itemButtonNew.GetComponents<UISprite>()[0]; 
					
					topSpriteNew.UpdateAnchors ();
					topSpriteNew.bottomAnchor.target = null; 
					topSpriteNew.topAnchor.target = null;
				}
				else
				{
					itemButtonNew = Instantiate(itemButtonTemplate, itemButtonTemplate.transform.position, itemButtonTemplate.transform.rotation) as GameObject;
					// Setting transform.parent keeps the world scale and can change localScale, so
					// the template's localScale is copied back after reparenting.
					itemButtonNew.transform.parent = itemButtonTemplate.transform.parent;
					itemButtonNew.transform.localScale = itemButtonTemplate.transform.localScale;
					itemButtonNew.name = "RMItemButton"+rowNumber;
					
					UISprite topSpriteNew1 = itemButtonNew.GetComponents<UISprite>()[0]; 
					
					topSpriteNew1.bottomAnchor.target = null;
					topSpriteNew1.topAnchor.target = null;
				}
				
				//Fill the button with information required
				
				FillButtonData(itemButtonNew, pair.Value);
				itemButtons.Add(itemButtonNew);
				// Only y is overwritten. With a template y of 0 and a shift of -100, the rows land
				// at 0, -100, -200 and so on.
				position = new Vector3 (itemButtonNew.transform.localPosition.x,itemButtonNewYPos,itemButtonNew.transform.localPosition.z);
				itemButtonNew.transform.localPosition = position;
				itemButtonTemplate = itemButtonNew;
				itemButtonNewYPos += shift;
				rowNumber++;
			}
			
			// Reset again after all rows exist so the scroll bounds take in the whole list.
			scrollView.ResetPosition(); 
			TestForAllButtonsEnable(); 
			StartCoroutine(WaitFrameForShopToOpen());
			
		}
		
		// WaitForFrame is started on both branches, but WaitFrameForShopToOpen only when there are
		// rows.
		StartCoroutine(WaitForFrame());
	}

	IEnumerator WaitFrameForShopToOpen()
	{
		
		// The rewarded-video check is repeated three frames later, then the standalone panel
		// slides in.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		TestForAllButtonsEnable (); 

		if(tweenRMIfHideTabs){
			tweenPosRM.PlayForward();
		}
	}

	IEnumerator WaitForFrame()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.05f);
		// Runs only on the first open since a close. If no tab was ever requested,
		// lastRequestedTab keeps its default value HERO.
		if (firstOpenSinceClose)
		{
			firstOpenSinceClose = false;
			realShopGUI.SetShopTabs(true);
			switchToTab(lastRequestedTab);
		}
	}

	void onClickHandler(GameObject buttonClicked)
	{
		RealMoneyShopConfirmPanelGUI confirmPanel = this.confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>();
		RealMoneyShopBuyButtonGUI button = buttonClicked.GetComponent<RealMoneyShopBuyButtonGUI>();
		RealMoneyShopButtonGUI realMoneyShopButton = buttonClicked.transform.parent.GetComponent<RealMoneyShopButtonGUI>();
		// The clicked row is recorded before BuyItem so later code can find it. The clicked object
		// must carry RealMoneyShopBuyButtonGUI, or button.itemState throws.
		lastBuyButtonClicked = buttonClicked;
		RealMoneyShop.BuyItem (button.itemState.id, "rm_store");
	}

	IEnumerator WaitMeFrame(string itemId)
	{
		yield return new WaitForEndOfFrame();
	}

	void onSwitchHandler(GameObject buttonClicked)
	{
	}

	public void onCoinPlusButtonClickHandler()
	{
		SendGAEvents.instanc.OpenRMStore("counter");
		// LoadRealMoneyStore runs first. switchToTab only records COINS unless the tabs are
		// already shown.
		RealMoneyShop.LoadRealMoneyStore(Sheets.realCoinsItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, false, "coins", false);
		switchToTab(RealMoneyShopGUI.Tab.COINS);
	}

	public void onGemsPlusButtonClickHandler()
	{
		SendGAEvents.instanc.OpenRMStore("counter");
		RealMoneyShop.LoadRealMoneyStore(Sheets.realGemsItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, true, "coins", false);
		switchToTab(RealMoneyShopGUI.Tab.GEMS);
	}

	Tab lastRequestedTab;
	public void switchToTab(Tab tab)
	{
		// The tab is recorded even when the tabs are hidden, so WaitForFrame can replay it once
		// they appear.
		lastRequestedTab = tab;
		if (tabsAreShow)
		{
			// Only indices 0 to 3 are reset to their unlit sprite and gold label colour. The
			// selected case then lights its own tab and turns its label white.
			for(int i = 0; i < this.shopTabs.Length; i++)
			{
					if(i == 0){
						shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01";
						shopTabs[i].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f,0.80f,0.223f);
					}
					if(i == 1){
						shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02";
						shopTabs[i].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f,0.80f,0.223f);
					}
				if(i == 2){
					shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02";
					shopTabs[i].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f,0.80f,0.223f);
				}
				if(i == 3){
					shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01";
					shopTabs[i].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f,0.80f,0.223f);
				}
			}	
			switch (tab) 
			{
				case Tab.HERO:
				shopTabs[0].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
				HQ.center.uiManager.itemShopGUI.lastTabClict = (int)Tab.HERO; //Last heroShop category Clicked
				shopTabs[0].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1,1,1);
					// HERO, EXTRAS, COINS and GEMS each load their sheet into the store and mirror
					// it into itemShopGUI. ALLITEMS does neither that mirroring nor the
					// lastTabClict update.
					RealMoneyShop.LoadRealMoneyStore(Sheets.realHeroSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
					HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realHeroSheetClone,RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP,true,"coins",false);
                SendGAEvents.instanc.ClickOnHeroesTab();
				break;
				case Tab.EXTRAS:
				shopTabs[1].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02_lit";
				HQ.center.uiManager.itemShopGUI.lastTabClict = (int)Tab.EXTRAS; //Last heroShop category Clicked
				shopTabs[1].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1,1,1);
				RealMoneyShop.LoadRealMoneyStore(Sheets.realBoosterItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
				HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realBoosterItemSheetClone,RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP,true,"coins",false);
                SendGAEvents.instanc.ClickOnUpgradesTab();
				break;
				case Tab.COINS:
				shopTabs[2].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02_lit";
				HQ.center.uiManager.itemShopGUI.lastTabClict = (int)Tab.COINS;
				shopTabs[2].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1,1,1);
				RealMoneyShop.LoadRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
					HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
                SendGAEvents.instanc.ClickOnCoinsTab();
				break;
				case Tab.GEMS:
				shopTabs[3].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
				HQ.center.uiManager.itemShopGUI.lastTabClict = (int)Tab.GEMS;
				shopTabs[3].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1,1,1);
				RealMoneyShop.LoadRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
					HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, "coins",false);
                SendGAEvents.instanc.ClickOnGemsTab();
				break;
				case Tab.ALLITEMS:
				// Needs shopTabs to have at least five entries; otherwise the index is out of
				// range.
				shopTabs[4].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
				shopTabs[4].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1,1,1);
				RealMoneyShop.LoadRealMoneyStore(Sheets.realMoneyAllItems, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, false, "coins",false);
				break;
			default:
				break;
			}
		}
	}

	void checkTabAlerts(GameObject tabButton, Alert.Kind alertKind)
	{
		GameObject alertObject = tabButton.transform.FindChild("AlertSprite").gameObject;
		// The tab's AlertSprite is shown exactly when checkAlerts finds an alert of this kind,
		// with empty name filters.
		bool alertExists = HQ.center.checkAlerts(alertKind, String.Empty, String.Empty) != null;
		alertObject.SetActive(alertExists);
	}

	public void removeAlertIfSeen(ShopItemState itemState)
	{
		// The alert is looked up by kind and item name. The flags are cleared and the alert
		// removed only after the item was marked seen.
		Alert alertToRemove = HQ.center.checkAlerts(itemState.alertKind, itemState.definition.name, String.Empty);
		if (itemState.alertSeen)
		{
			itemState.alertSeen = false;
			itemState.alertRaised = false;
			HQ.center.alerts.Remove(alertToRemove);
		}
	}
	
	void Update()
	{

	}
	
	public void RefreshRMItems()
	{
		// Each row is refilled from the definition stored on its buy button. Every FillButtonData
		// call also re-anchors all rows, so n rows cause n full passes.
		foreach(GameObject itemButton in itemButtons)
		{
			GameObject buyButton=itemButton.transform.FindChild("BuyButton").gameObject;
			RealMoneyShopBuyButtonGUI button = buyButton.GetComponent<RealMoneyShopBuyButtonGUI>();
 			FillButtonData(itemButton, button.itemState);
		}
	}
	
	public void RefreshAnchorsRMItems()
	{
		foreach(GameObject itemButton in itemButtons)
		{
			// Every row must contain all of these children, including the lower-case cameraIcon. A
			// missing one throws and ends the refresh.
			GameObject itemIcon = itemButton.transform.FindChild("ItemIcon").gameObject;
			GameObject nameLabel = itemButton.transform.FindChild("NameLabel").gameObject;
			GameObject rewardLabel = itemButton.transform.FindChild("RewardLabel").gameObject;
			GameObject buyButton = itemButton.transform.FindChild("BuyButton").gameObject;
			GameObject priceLabel = buyButton.transform.FindChild("PriceLabel").gameObject;
			GameObject descriptionLabel = itemButton.transform.FindChild("DescriptionLabel").gameObject;
			GameObject buyLabel = itemButton.transform.FindChild("BuyLabel").gameObject;
			GameObject goldIcon = itemButton.transform.FindChild("GoldIcon").gameObject;
			GameObject gemIcon = itemButton.transform.FindChild("GemIcon").gameObject;
			GameObject playLabel = itemButton.transform.FindChild("PlayLabel").gameObject;
			GameObject cameraIcon = itemButton.transform.FindChild("cameraIcon").gameObject;
			
			
			itemIcon.GetComponent<UISprite>().UpdateAnchors();
			itemIcon.GetComponent<UISprite>().Update();
			itemIcon.GetComponent<UISprite>().ParentHasChanged();
			
			nameLabel.GetComponent<UILabel>().UpdateAnchors();
			nameLabel.GetComponent<UILabel>().Update();
			nameLabel.GetComponent<UILabel>().ParentHasChanged();
			
			rewardLabel.GetComponent<UILabel>().UpdateAnchors();
			rewardLabel.GetComponent<UILabel>().Update();
			rewardLabel.GetComponent<UILabel>().ParentHasChanged(); 
			
			buyButton.GetComponent<UISprite>().UpdateAnchors();
			buyButton.GetComponent<UISprite>().Update();
			buyButton.GetComponent<UISprite>().ParentHasChanged(); 
			
			priceLabel.GetComponent<UILabel>().UpdateAnchors();
			priceLabel.GetComponent<UILabel>().Update();
			priceLabel.GetComponent<UILabel>().ParentHasChanged();

			descriptionLabel.GetComponent<UILabel>().UpdateAnchors();
			descriptionLabel.GetComponent<UILabel>().Update();
			descriptionLabel.GetComponent<UILabel>().ParentHasChanged();
			
			buyLabel.GetComponent<UILabel>().UpdateAnchors();
			buyLabel.GetComponent<UILabel>().Update();
			buyLabel.GetComponent<UILabel>().ParentHasChanged();
			
			goldIcon.GetComponent<UISprite>().UpdateAnchors();
			goldIcon.GetComponent<UISprite>().Update();
			goldIcon.GetComponent<UISprite>().ParentHasChanged();
			
			gemIcon.GetComponent<UISprite>().UpdateAnchors();
			gemIcon.GetComponent<UISprite>().Update();
			gemIcon.GetComponent<UISprite>().ParentHasChanged();
			
			playLabel.GetComponent<UILabel>().UpdateAnchors();
			playLabel.GetComponent<UILabel>().Update();
			playLabel.GetComponent<UILabel>().ParentHasChanged();

			cameraIcon.GetComponent<UISprite>().UpdateAnchors();
			cameraIcon.GetComponent<UISprite>().Update();
			cameraIcon.GetComponent<UISprite>().ParentHasChanged();
		}

		// After every widget is re-anchored, the scroll view's panel is refreshed so the changes
		// are drawn.
		scrollView.GetComponent<UIPanel> ().Refresh ();
	}
	
	public void SetEnabledForAllButtons(bool enabled)
	{
		foreach(GameObject itemButton in itemButtons)
		{
			UIButton mainButton=itemButton.GetComponent<UIButton>();
			mainButton.isEnabled=enabled;
			// The BuyButton's default colour is reset to white so that a row greyed out earlier
			// does not keep a tinted resting colour.
			mainButton.transform.Find("BuyButton").GetComponent<UIButton>().isEnabled=enabled;
			mainButton.transform.Find("BuyButton").GetComponent<UIButton>().defaultColor = Color.white;
			mainButton.UpdateColor(enabled, false);
		}
	}

	public void TestForAllButtonsEnable(bool enabled = true)
	{
		// Every row is enabled first. Then only the first row is checked: if it is the
		// rewarded-video item, its buy button follows current ad readiness.
		SetEnabledForAllButtons (true);
		if (itemButtons.Count > 0 && ((GameObject)itemButtons [0]).activeSelf) {
			GameObject firstButton = itemButtons [0] as GameObject;
			if (firstButton.GetComponentInChildren<RealMoneyShopBuyButtonGUI> ().itemState.id == "VideoCoins") {
				UIButton buyButt = firstButton.transform.Find ("BuyButton").GetComponent<UIButton> ();
				buyButt.isEnabled = TabTale.GameApplication.Instance.RewardedAds.IsReady;
				buyButt.UpdateColor (TabTale.GameApplication.Instance.RewardedAds.IsReady, !TabTale.GameApplication.Instance.RewardedAds.IsReady);
			}
		}
	}

	public void FillButtonData(GameObject button, RealMoneyItemDefinition itemState)
	{
		GameObject itemIcon = button.transform.FindChild("ItemIcon").gameObject;
		GameObject buyButton = button.transform.FindChild("BuyButton").gameObject;
		GameObject descriptionLabel = button.transform.FindChild("DescriptionLabel").gameObject;
		GameObject nameLabel = button.transform.FindChild("NameLabel").gameObject;
		GameObject buyLabel = button.transform.FindChild("BuyLabel").gameObject;
		GameObject priceLabel = buyButton.transform.FindChild("PriceLabel").gameObject;
		GameObject rewardLabel = button.transform.FindChild("RewardLabel").gameObject;

		GameObject playButtonLabel = button.transform.FindChild("PlayLabel").gameObject;
		GameObject cameraIcon = button.transform.FindChild("cameraIcon").gameObject;
		
		RealMoneyShopButtonGUI buttonGUI = button.GetComponent<RealMoneyShopButtonGUI>();
		// The definition is stored on both the row and its buy button. onClickHandler and
		// RefreshRMItems read it back from the buy button.
		buttonGUI.itemState = itemState;
		RealMoneyShopBuyButtonGUI buyButtonGUI = buyButton.GetComponent<RealMoneyShopBuyButtonGUI>();
		buyButtonGUI.itemState = itemState;
		
		UISprite icon =itemIcon.GetComponent<UISprite>();
		icon.spriteName = itemState.iconName;

		UILabel priceLabelUI = priceLabel.GetComponent<UILabel>();
		// Enum.Parse throws ArgumentException unless the item id, including "VideoCoins", exactly
		// names an InAppType member.
		TabTale.InAppType inappID = (TabTale.InAppType)System.Enum.Parse(typeof(TabTale.InAppType), itemState.id);
		itemState.price =  TabTale.GameApplication.Instance.BillingService.GetLocalizedPriceString(TabTale.InApps.GetName (inappID));
		// An empty localized price string is replaced by a fixed fallback label.
		priceLabelUI.text = itemState.price != string.Empty ? itemState.price : "$ 0.99";

		UILabel description =descriptionLabel.GetComponent<UILabel>();
		
		nameLabel.GetComponent<UILabel>().text = itemState.name;
		
		// Both branches set every toggled child, so a reused or cloned row does not keep state
		// from a previous item.
		if (itemState.id == "VideoCoins")
		{
			

			buyLabel.SetActive(false);
			priceLabel.SetActive(false);
			cameraIcon.SetActive(true);
			buyButton.GetComponent<UISprite>().spriteName = "shop_btn_green";
			playButtonLabel.SetActive(true);
		}
		else 
		{
			playButtonLabel.SetActive(false);
			cameraIcon.SetActive(false);
			buyButton.GetComponent<UISprite>().spriteName = "shop_btn_gold";

			buyLabel.SetActive(true);
			priceLabel.SetActive(true);
		}

		foreach (RealMoneyAward award in itemState.Award)
		{
			if (award.kind == (int)ShopItemState.RewardKind.GOLD)
			{
				// Kinds 2 and 3 never show currency icons. Other kinds show an icon only for a
				// positive amount.
				if (itemState.kind == 3 || itemState.kind == 2) {
					button.transform.FindChild("GoldIcon").gameObject.SetActive (false);
				} else {
					button.transform.FindChild("GoldIcon").gameObject.SetActive (award.amount > 0);
				}
				receiveGold = award.amount;
			}
			if (award.kind == (int)ShopItemState.RewardKind.GEMS)
			{
				if (itemState.kind == 3 || itemState.kind == 2) {
					button.transform.FindChild("GemIcon").gameObject.SetActive(false);
				} else {
					button.transform.FindChild("GemIcon").gameObject.SetActive(award.amount > 0);
				}
				receiveGems = award.amount;
			}
		}

		bool showRewardLabel;
		// Kinds 2 and 3 show the description instead of the reward label. All other kinds show the
		// reward label.
		if (itemState.kind == 2)
			showRewardLabel = false;
		else if (itemState.kind == 3)
			showRewardLabel = false;
		else
			showRewardLabel = true;
		

		rewardLabel.SetActive (showRewardLabel);
		description.gameObject.SetActive (!showRewardLabel);
		
		// activeInHierarchy also requires the parents to be active, so the reward text is not
		// written while the shop itself is hidden.
		if (rewardLabel.activeInHierarchy) {
			// Shows the larger amount with group separators in the current culture. For gold 1500
			// and gems 20 it shows "1,500" in en-US.
			rewardLabel.GetComponent<UILabel>().text = receiveGold > receiveGems ? receiveGold.ToString ("n0"): receiveGems.ToString ("n0");
		}

		description.text = itemState.description;
		
		RefreshAnchorsRMItems ();
		
	}
}
