using UnityEngine;

using TabTale;

public class RealMoneyShopConfirmPanelGUI : MonoBehaviour
{

		/*
		 * 
		 * ConfirmPanelGui is called when the user selects an item from the store. He is presented with a choice to confirm or cancel his purchase and not buy the item
		 * 
		 * 
		 * 
		 */
	//real money shop
		public GameObject RMConfirmPanel;
		private GameObject goldButton;
		private GameObject gemButton;
		private GameObject confirmButton;
		private GameObject closeButton;
		private GameObject okButton;

		
		private GameObject rmConfirmPanel;

		//name of item
		private GameObject itemNameLabel;
		
		//price of item in dollers
		private GameObject forAmountLabel;
		
		//if item is a gold award, this is the amount of gold it would give us
		private int toReceiveGold;
		
		//if item is a gem award, this is the amount of gem it would give us
		private int toReceiveGems;
	
		//is set to suceess if the user has just bought an item sucssfully, if he has just done somehting else (cancel) this  will be soemthing else
		private string stateOfBuy;
		
		
		//the ste of real money 
		private RealMoneyItemDefinition chosenItemState;


		//real mony shop main gui
		private RealMoneyShopGUI realMoneyShopGUI;


	public void openPanel(RealMoneyItemDefinition itemState){
	
		//called from realmoneyshopgui when a user presses the buy button from a specific item dialog

		
		chosenItemState = itemState;
		
		
		// Totals are reset on every open because the loop below adds to them; without this a
		// second pack would show the sum of both packs.
		toReceiveGold = 0;
		toReceiveGems = 0;
		
		//calculates the amount of gold and gems to send. will ues toreceieve later
		foreach(RealMoneyAward item in itemState.Award)
		{
			// Award kind 0 counts as gold and kind 1 as gems; any other kind adds to neither
			// total, so it shows no icon.
			if(item.kind == (int)ShopItemState.RewardKind.GOLD)
            {
				toReceiveGold += item.amount;
            }
			if(item.kind == (int)ShopItemState.RewardKind.GEMS)
            {
				toReceiveGems += item.amount;
            }

		}
		
		
	
		RMConfirmPanel.SetActive(true);
	
		// The panel is looked up again under the live RealMoneyShop instance rather than taken
		// from RMConfirmPanel, so this needs the shop prefab to exist; if
		// RealMoneyShop.realMoneyShop is null this line throws.
		rmConfirmPanel = RealMoneyShop.realMoneyShop.transform.FindChild("RMConfirmPanel").gameObject;
			
		confirmButton = rmConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
			
		closeButton = rmConfirmPanel.transform.FindChild("CancelButton").gameObject;
		
		okButton = rmConfirmPanel.transform.FindChild("OKButton").gameObject;
			
			
		confirmButton.SetActive(true);
		closeButton.SetActive(true);
		okButton.SetActive(false);
			
		itemNameLabel = rmConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
		UILabel itemLabel = itemNameLabel.GetComponent<UILabel>() ;
			
		itemLabel.text = itemState.name;
			
		forAmountLabel = rmConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;
		UILabel forAmmountlabel = forAmountLabel.GetComponent<UILabel>() ;
			
		
		//write the price for the item. user needs toi pay actual money for an item only if its price > 0
		string Gold = toReceiveGold > 0 ? toReceiveGold.ToString():toReceiveGems.ToString();
		// Gems holds the same text as Gold: the gold amount when gold is above zero, otherwise the
		// gem amount. An award of 100 gold and 5 gems shows 100 on both lines.
		string Gems= toReceiveGold > 0 ? toReceiveGold.ToString():toReceiveGems.ToString();
			
			
			//this item is a zero price item and will be given to the user for free whan he watches the video. we dont want him to pay anythign for this item since he wont get the item if he doesnt watch teh video
		if(itemState.id == "com.norsano.hightower.videocoins")
			forAmmountlabel.text = string.Empty;
		
		
		else
			forAmmountlabel.text = "BUY FOR " + itemState.price;
			
		//not sure what this was for, but i kept it as it might be used by testers
		if(itemState.kind == 0)
			forAmmountlabel.text += "\n Coins : "+Gold+" ?";
		
		if(itemState.kind ==1)
			forAmmountlabel.text += "\n Gems : "+Gems+"?";
		
		
					//kind is for an item which is sold, not for reward on video watched.
		if(itemState.kind == 2)
		 {
		
			// Kind 2 hides both currency icons whatever the award holds.
			gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(false);
			gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(false);
		 }
		else
		 {
		
		 	// Each icon shows only when its total is positive, so a pack of gold only hides the
		 	// gem icon.
		 	gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(toReceiveGold>0);

			gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(toReceiveGems>0);
		 }
		 
		 
		 //tell the shop gui to lock the gui while the confirm panel is up, so the user cant do anythign else with it
		 // Needs a RealMoneyShopGUI on the direct parent; the shop buttons stay disabled until
		 // something enables them again, and closePanel does not do that.
		 realMoneyShopGUI = transform.parent.GetComponent<RealMoneyShopGUI>() ;
		
		 realMoneyShopGUI.SetEnabledForAllButtons (false);
	}
	
	void Start () {
	
		 confirmButton = RMConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
		 closeButton = RMConfirmPanel.transform.FindChild("CancelButton").gameObject;
		 okButton = RMConfirmPanel.transform.FindChild("OKButton").gameObject;
			
		itemNameLabel = RMConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
			
		forAmountLabel = RMConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;
			
			
		// The OK button shares the close handler, so a result panel and a cancelled confirm both
		// go through closePanel.
		UIEventListener.Get(closeButton).onClick += onCloseEventHandler;
		UIEventListener.Get(confirmButton).onClick += onConfirmEventHandler;
		UIEventListener.Get(okButton).onClick += onCloseEventHandler;
	
	}

	
			public void onCloseEventHandler(GameObject closeButton)
	         {
		        closePanel();
	         }
	
	         public void onConfirmEventHandler(GameObject confirmButton)
	         {
             
	         }
	
	
	         public void closePanel()
	         {
	          
		          AudioController.Play("button");
		          // Runs when the shop exists, or when it is gone but a purchase was started with
		          // shopWithoutRMStore set; in any other case the click does nothing but play the
		          // sound.
		          if(RealMoneyShop.realMoneyShop != null || RealMoneyShop.shopWithoutRMStore)
		          {
					if(!RealMoneyShop.shopWithoutRMStore)
						RealMoneyShopGUI.blockWaitForRespone.SetActive (false);
					
			         gameObject.SetActive(false);
			        
	    			 // stateOfBuy is only set by ConfirmComplete, so before any result arrives it
	    			 // is null and this branch is skipped.
	    			 if(RealMoneyShop.closeOnSUCCESS && stateOfBuy == "SUCCESS")
				     {
					 		if(RealMoneyShop.openedFromUpgradeStore)
					 		{
								HQ.center.uiManager.itemShopGUI.switchToLastTabAfterPurchase();
					 		}
					 		else
					 		 RealMoneyShop.closeRealMoneyStore();
		
					 EventManager.manager.RealMoneyShopClosedWithNoPurchase();
			
					 }
					 
					 // With no store open, a successful buy resumes the revive.
					 if(RealMoneyShop.shopWithoutRMStore && stateOfBuy == "SUCCESS")
					 		InGameUI.manager.ReviveYesClicked();
		  

		            //if store prefab has already been destroyed and we need to reopen it
    			    if(RealMoneyShop.realMoneyShop == null && RealMoneyShop.shopWithoutRMStore)
     			    {
				        if(InGameUI.manager.stopReviveTicking)
				  		 InGameUI.manager.stopReviveTicking = false;


						// A failed or cancelled buy clears shopWithoutRMStore so a later close
						// does not treat the shop as missing; on success the flag is left as it
						// is.
						if(stateOfBuy != "SUCCESS")
						 {
						 	RealMoneyShop.shopWithoutRMStore = false;
						 }
     			    }


    		 }
	
	        
	        }
	
	
	
		//this is when the user has tried to buy an item and the callback is beack form teh server.
				public void ConfirmComplete(string discription,string itemId)
				{
					// Shows the result only when the settings panel, the shop, or a shop-less
					// purchase is present; otherwise an open panel is just hidden.
					if(SettingPanelGUI.settingPanel != null || RealMoneyShop.realMoneyShop != null || RealMoneyShop.shopWithoutRMStore)
					{
							
							Debug.Log("string"+ "     "+ discription + "        " + "string"+     "       "+ itemId);


							// Stored so closePanel can tell a successful purchase by the exact
							// text "SUCCESS".
							stateOfBuy = discription;
					
							RMConfirmPanel.SetActive(true);
					
							confirmButton = RMConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
							closeButton = RMConfirmPanel.transform.FindChild("CancelButton").gameObject;
							okButton = RMConfirmPanel.transform.FindChild("OKButton").gameObject;
							itemNameLabel = RMConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
							forAmountLabel = RMConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;

							gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(false);
							gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(false);
					
							// The result view swaps the confirm and cancel buttons for a single
							// OK.
							confirmButton.SetActive(false);
							closeButton.SetActive(false);
							okButton.SetActive(true);
					
							UILabel nameLabelText = itemNameLabel.GetComponent<UILabel>() ;
					// "All items" and "No items" are not product ids, so they are shown as the
					// name directly instead of being looked up.
					if(itemId != "All items" && itemId != "No items")
					{
					 InAppType inAppType = InApps.GetInAppType(itemId);
							string displayName = System.Enum.GetName(typeof(InAppType), inAppType);
							RealMoneyItemDefinition item = RealMoneyShop.GetRealitemdefinition(displayName);
							nameLabelText.text = item.name;
			
					}else{
						nameLabelText.text = itemId;
				    }
									
					//this is just the close fail panel. we just show the user the reason for the failure
							if(discription == "Cancelled")
							{
								// A cancelled purchase always shows the name "Purchase", replacing
								// any item name set above.
								nameLabelText.text = "Purchase";
							}
							
							UILabel forAmmountlabel = forAmountLabel.GetComponent<UILabel>() ;
							forAmmountlabel.text = discription;
							
							// Cleared on every result, whether purchase or restore.
							RealMoneyShop.restoreItem = false;
						 
							// With closeOnSUCCESS the panel closes straight away, so the result
							// text is never seen by the player.
							if(RealMoneyShop.closeOnSUCCESS)
							{
								closePanel();
							}
				}else{

								if(RMConfirmPanel.activeSelf)
								{
				  	              RMConfirmPanel.SetActive(false);
								}
					         }
				}
				
		
	        // Update is called once per frame
	        void Update () {
	
	        }
}
