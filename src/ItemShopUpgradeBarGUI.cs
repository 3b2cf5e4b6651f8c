/*
 * Shows an item's running upgrade as a progress bar with a countdown and a rush price that falls
 * as the upgrade advances. Initialize must run first. It caches labels found by fixed child names
 * and the ItemShopGUI four parents up, then shows the bar only while the state is upgrading.
 * Callers then drive the bar with RefreshOnUpdate each tick and RefreshOnUpgradeFinish at the end.
 * Each refresh writes the price into itemState.currentRushPrice and asks ItemShopGUI to redraw the
 * owning button two parents up.
 */
using UnityEngine;
using System;

public class ItemShopUpgradeBarGUI : MonoBehaviour {

	[HideInInspector]
	public ShopItemState itemState;
	
	private UISprite uiProgressSprite;
	private ItemShopGUI itemShopGUI;
	private GameObject rushLabel;
	private GameObject rushPriceLabel;
	private UILabel priceLabel;
	private UILabel uiRushPriceLabel;
	private UILabel uiTimerLabel;  
		
	// Use this for initialization
	void Start () {
	
	}
	
	public void Initialize (ShopItemState itemState) {
		uiProgressSprite = this.GetComponent<UISprite>();
		itemShopGUI = transform.parent.parent.parent.parent.GetComponent<ItemShopGUI>();
		rushLabel = transform.Find("RushLabel").gameObject;
		rushPriceLabel = transform.Find("RushPriceLabel").gameObject;
		priceLabel = transform.parent.parent.GetComponent<ItemShopButtonGUI>().priceLabel;
		uiRushPriceLabel = rushPriceLabel.GetComponent<UILabel>();
		uiTimerLabel = transform.FindChild("TimerBg/TimerLabel").GetComponent<UILabel>();		
		this.itemState = itemState;
		if (itemState.upgrading) {
			itemState.currentRushPrice = calculateRushPrice(-1f);
			uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
		}
		gameObject.SetActive(itemState.upgrading);
	}
	
	public void StartUpgradeGUIUpdate () {
		itemState.currentRushPrice = calculateRushPrice(-1f);
		uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
		gameObject.SetActive(true);
		itemShopGUI.FillButtonData(transform.parent.parent.gameObject, this.itemState);
	}
	
	/// <summary>
	/// The rush price scales linearly with the remaining fraction of the next level's upgrade. A
	/// negative timeParam means the fraction is measured as wall-clock time elapsed since
	/// upgradeStartTime, capped at 1. For example, rushCost 100, upgradeTime 600 s and 150 s
	/// elapsed give 0.25 and a price of 75; fractions of a coin are truncated.
	/// </summary>
	public int calculateRushPrice(float timeParam = -1f) {
		ShopItemLevel nextLevel = itemState.getNextLevelDefinition();
		// A zero duration returns before the division below is reached.
		if (nextLevel.upgradeTime == 0) {
			return 0;
		}
		TimeSpan diff = DateTime.Now - itemState.upgradeStartTime;
		if (timeParam < 0) {
			timeParam = (float)diff.TotalSeconds / nextLevel.upgradeTime;
			if (timeParam > 1f) {
				timeParam = 1f;
			}
		}
		double cost = nextLevel.rushCost * (1f - timeParam);
		return (int)Math.Truncate(cost);
	}
	
	public void RefreshOnUpgradeFinish() {			
		gameObject.SetActive(false);
		itemShopGUI.FillButtonData(transform.parent.parent.gameObject, this.itemState);
		if(itemShopGUI.confirmPanel.activeSelf){
			ItemShopConfirmPanelGUI panel = itemShopGUI.confirmPanel.GetComponent<ItemShopConfirmPanelGUI>();
			if(this.itemState == panel.chosenItemState){
				panel.announceUpgradeComplete();	
			}
		}

	}
	
	public void RefreshOnUpdate (float secondsPassed, float secondsInUpgradeDuration) {
		float timeParam = secondsPassed / secondsInUpgradeDuration;
		itemState.currentRushPrice = calculateRushPrice(timeParam);
		uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
		itemShopGUI.FillButtonData(transform.parent.parent.gameObject, this.itemState);
		uiProgressSprite.fillAmount = timeParam;
		// Time
		float secondsLeft = secondsInUpgradeDuration - secondsPassed;
		float SECONDS_PER_DAY = 86400f;
		float SECONDS_PER_HOUR = 3600f;
		float SECONDS_PER_MINUTE = 60;
		float days = 0f;
		// days stays 0, so hours is not wrapped at a day: 90061 seconds left shows as 25:01:01.
		float hours = Mathf.Floor((secondsLeft - (days * SECONDS_PER_DAY)) / SECONDS_PER_HOUR);
		float minutes = Mathf.Floor((secondsLeft - (days * SECONDS_PER_DAY + hours * SECONDS_PER_HOUR)) / SECONDS_PER_MINUTE);
		float seconds = Mathf.Floor((secondsLeft - (days * SECONDS_PER_DAY + hours * SECONDS_PER_HOUR + minutes * SECONDS_PER_MINUTE)));

		string timeString = ((int) hours).ToString("d2") + ":" 
							+ ((int) minutes).ToString("d2") + ":" 
							+ ((int) seconds).ToString("d2");
		uiTimerLabel.text = timeString;
	}
	
}
