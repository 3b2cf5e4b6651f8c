using UnityEngine;
using GameAnalyticsSDK;

public class SendGAEvents : MonoBehaviour {
	
	/// <summary>
	/// Set in Start, so the field is null until this component has started.
	/// </summary>
	public static SendGAEvents instanc = null; // instance

	private GameAnalyticsEvents gaParameters;
	
	/// <summary>
	/// Store origin is kept across calls so tab, video and purchase events can be tagged with it.
	/// </summary>
	public string opendFromLocation = string.Empty; 
	private string selectedTab = string.Empty;
	private string clickedItemId = string.Empty;
	private string storeOrigin = string.Empty;


	// Initialization.
	void Start () {
		instanc = this;
		gaParameters = HQ.center.gameAnalyticsEvents;
	}
	
	// User Press RM Store From Where
	// origin = Lilvel Counter/Main/Pause/Settings
	public void OpenRMStore(string origin) 
	{
		opendFromLocation = origin;
		GameAnalytics.NewDesignEvent("store_enter:" + origin);
	}
	#region RMStoreTabs PopUpClick/OpenTime
	// User Press Coins Toggle
	public void ClickOnCoinsTab()
	{
		selectedTab = "coins";
		// Event format is "<tab>_tab:<origin>", for example "gems_tab:main".
		GameAnalytics.NewDesignEvent(selectedTab + "_tab:" + opendFromLocation);
	}
	
	// User Press Gems Toggle
	public void ClickOnGemsTab()
	{
		selectedTab = "gems";
		GameAnalytics.NewDesignEvent(selectedTab + "_tab:" + opendFromLocation);
	}
	
	// User Press Heroes Toggle
	public void ClickOnHeroesTab()
	{
		selectedTab = "hero";
		GameAnalytics.NewDesignEvent(selectedTab + "_tab:" + opendFromLocation);
	}
	
	// User Press upgrades Toggle
	public void ClickOnUpgradesTab()
	{
		selectedTab = "upgrades";
		GameAnalytics.NewDesignEvent(selectedTab + "_tab:" + opendFromLocation);
	}
	#endregion
	
	// User Press On End Of Video
	public void UserClickOnVideoReward()
	{
		// If no tab has been clicked yet, selectedTab is empty and the event name starts with
		// "_video".
		GameAnalytics.NewDesignEvent(selectedTab + "_video:" + opendFromLocation);
	}
	
	// User Click on an items
	public void UserClickOnItem(string itemId, string originPurchase)
	{
		// Only purchases from "rm_store" are tracked; other origins leave the last clicked item
		// unchanged.
		storeOrigin = originPurchase;
		if(storeOrigin == "rm_store")
		{
			clickedItemId = itemId;
			if(opendFromLocation == "level_counter")
			{
				// Purchases opened from the level counter are tagged with world and level instead
				// of the tab.
				GameAnalytics.NewDesignEvent("buy_gems_level:" + gaParameters.getWorldID() + ":" + gaParameters.formatedLevelID() + ":" + itemId);
			}
			else 
			{
				GameAnalytics.NewDesignEvent("buy_"+ selectedTab + ":" + itemId);
			}
		}
	}
	
	public void UserCompletedPurchase()
	{
		// Relies on storeOrigin and clickedItemId saved by the last UserClickOnItem call.
		if(storeOrigin == "rm_store")
		{
			if(opendFromLocation == "level_counter")
			{
				GameAnalytics.NewDesignEvent("buy_gems_level_completed:" + gaParameters.getWorldID() + ":" + gaParameters.formatedLevelID() + ":" + clickedItemId);
			}
			else 
			{
				GameAnalytics.NewDesignEvent("buy_"+ selectedTab + "_completed:" + clickedItemId);
			}
		}
	}
	
	#region RateUsPopUp
	// Rate UsPopUp Show To User
	public void RateUsShowToUser()
	{
		GameAnalytics.NewDesignEvent("rate_us");
	}
	
	// User Click On Rate Now Button
	public void UserClickedOnRateNow()
	{
		GameAnalytics.NewDesignEvent("rate_now");
	}
	
	// User Click on Later Button
	public void UserClickedOnRateLater(bool state)
	{
		// The bool is appended as "True" or "False".
		GameAnalytics.NewDesignEvent("rate_later:" + state);
	}
	
	// User Closed Rate on X
	public void UserClosedRateUsOnXButton()
	{
		GameAnalytics.NewDesignEvent("rate_closed");
	}
	#endregion
	
	#region FbPopUp
	// Fb PopUp Show To User
	public void FbPopUp(string value)
	{
		GameAnalytics.NewDesignEvent("facebook_popup:" + value);
	}
	#endregion
	
	#region DailyReward
	// daily reward 
	public void DailyRewardPopUp(string facebook_status, string video_available, string video_watched)
	{
		GameAnalytics.NewDesignEvent("daily_reward:" + facebook_status + ":" + video_available + ":" + video_watched);
	}
	#endregion
}
