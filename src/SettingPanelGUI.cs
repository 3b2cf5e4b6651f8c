/*
 * Runs one settings panel with sound and effects toggles, social sign-in buttons, a save reset,
 * purchase restore and outside links. OpenSettingPanel builds the panel from a prefab only when
 * none is open and keeps it in the static fields. RegisterEvents then takes over the back button,
 * and CloseSetingPanel or onYesClickHandler hands it back through UnregisterEvents. Each sign-in
 * button adds a listener that stays until a sign-in succeeds or the panel unregisters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SettingPanelGUI : MonoBehaviour {

	public static GameObject settingPanel;
	public static SettingPanelGUI settingPanelGUI;
	
		
	public GameObject sound;
	public GameObject sfx;
	public GameObject faceBook;
	public GameObject tutorial;
	public GameObject restorePurchases;
	public GameObject buildVer;
	public GameObject confirmPanle;
	public GameObject gplusButton;	
	public UIButton connectToFB;
	public UIButton connectToGP;
	public GameObject fbCheckmark;
	public GameObject gpCheckmark;
	
	public GameObject twoOptionsInFirstRow;
	public GameObject threeOptionsInFirstRow;
	
	public UILabel connectTitleLabel;
	public UILabel connectTextLabel;
	
	
	
	private UISprite soundToggle;
	private UISprite sfxToggle;
	
	private bool soundState;
	private bool sfxState;
		
	private static GameObject settingPrefab = null;
	
	
	/// <summary>
	/// Holds the back-button handlers that were active before the panel opened, so they can be put
	/// back on close.
	/// </summary>
	public List<System.Delegate> listOfLastScrean = new List<Delegate>();
	
	
	public static void OpenSettingPanel()
	{
		// A second call while the panel exists does nothing.
		if(settingPanel == null)
		{
			// Load prefab
			settingPrefab = Resources.Load("Prefabs/SettingPanel") as GameObject;
			// Open Setting
			settingPanel = Instantiate(settingPrefab) as GameObject;
			settingPanel.name = "SettingPanel";
			settingPanel.transform.parent = RealMoneyShop.GetUIRootNGUI();
			settingPanel.transform.localScale	= RealMoneyShop.GetUIRootNGUI().localScale;
			settingPanel.transform.localPosition = Vector3.zero;
			settingPanelGUI = settingPanel.GetComponent<SettingPanelGUI>();
			
			settingPanelGUI.RegisterEvents();
			
			
			UIPanel uip = settingPanel.gameObject.GetComponent<UIPanel>();
			GameObject root = RealMoneyShop.GetUIRootNGUI().gameObject;
			// All four anchors target the UI root with relative 0 or 1, which stretches the panel
			// over the whole root.
			uip.SetAnchor(root);
			
			uip.leftAnchor.target = root.transform;
			uip.leftAnchor.relative = 0f;
			
			uip.rightAnchor.target = root.transform;
			uip.rightAnchor.relative = 1f;
			
			uip.bottomAnchor.target = root.transform;
			uip.bottomAnchor.relative = 0f;
			
			uip.topAnchor.target = root.transform;
			uip.topAnchor.relative = 1f;
			
			uip.UpdateAnchors();
			
			
			// Fixes the first-row layout to the two-option version and activates connectToGP.
			settingPanelGUI.threeOptionsInFirstRow.SetActive(false);
			settingPanelGUI.twoOptionsInFirstRow.SetActive(true);
			settingPanelGUI.connectToGP.gameObject.SetActive(true);
		}	
	}
	
	public static void CloseSetingPanel()
	{
		if(settingPanel != null)
		{
			// Unregistering comes before Destroy so the earlier back-button handlers are restored
			// while this instance still exists.
			settingPanelGUI.UnregisterEvents();
			// Play Button SFX
			AudioController.Play("button");
			Destroy(settingPanel);
			settingPanel = null;
			settingPanelGUI = null;
		}
	}	
	
	public void RegisterEvents() 
	{
		if(EventManager.manager.onBackButtonClick != null)
		{
			// Each existing handler is moved into listOfLastScrean, so afterwards only the close
			// handler answers the back button. When the event is null there is nothing to save and
			// only the handler is added.
			foreach(Delegate lastDelegate in EventManager.manager.onBackButtonClick.GetInvocationList())
			{
				listOfLastScrean.Add(lastDelegate);
				EventManager.manager.onBackButtonClick -= (EventManager.BackButtonDelegate)lastDelegate;
			}
			EventManager.manager.onBackButtonClick += onCloseButtonClickHandler;
		}
		else 
		{
			EventManager.manager.onBackButtonClick += onCloseButtonClickHandler;
		}
	}
		
	public void UnregisterEvents()
	{
		if(listOfLastScrean.Count > 0)
		{
			foreach(Delegate lastDelegate in listOfLastScrean)
			{
				// Saved handlers are added back in their saved order, and the close handler is
				// removed in both branches.
				EventManager.manager.onBackButtonClick += (EventManager.BackButtonDelegate)lastDelegate;
			}
			
			EventManager.manager.onBackButtonClick -= onCloseButtonClickHandler;
		}
		else
		{
			EventManager.manager.onBackButtonClick -= onCloseButtonClickHandler;
		}
		listOfLastScrean.Clear();
		// A log-in or sign-in still waiting for its answer no longer reaches this panel.
		HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBAuthenticate);
		HQ.center.authenticateSignal.RemoveListener(OnGPAuthenticate);
	}

	
	// Use this for initialization
	void Start () 
	{
		confirmPanle.SetActive(false);
		buildVer.GetComponent<UILabel>().text = "1.1.55";
		sfxToggle = sfx.GetComponent<UISprite>();
		soundToggle = sound.GetComponent<UISprite>();
		// Each toggle sprite shows whether its volume is above zero.
		soundToggle.spriteName = HQ.GetLevelMusicVolume()>0?"sound_on":"sound_off";
		sfxToggle.spriteName = HQ.GetLevelSFXVolume()>0?"mute_on":"mute_off";
		
		// Connect buttons are disabled and check-marked for services that are already signed in.
		if(HQ.center.socialService.IsAuthenticated)
		{
			connectToGP.isEnabled = false;
			gpCheckmark.SetActive(true);
		}
		else 
		{
			connectToGP.isEnabled = true;
			gpCheckmark.SetActive(false);
		}
		if(HQ.center.socialNetwork.IsLoggedIn)
		{
			connectToFB.isEnabled = false;
			fbCheckmark.SetActive(true);
		}
		else 
		{
			connectToFB.isEnabled = true;
			fbCheckmark.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Refreshes the sprite from the current volume and returns whether that volume is on.
	/// </summary>
	private bool TestSoundState()
	{
		soundToggle.spriteName = HQ.GetLevelMusicVolume()>0?"sound_on":"sound_off";
		return HQ.GetLevelMusicVolume()>0;
	}
	
	private bool TestSFXState()
	{
		sfxToggle.spriteName = HQ.GetLevelSFXVolume()>0?"mute_on":"mute_off";
		return HQ.GetLevelSFXVolume()>0;
	}
	
	public void FBBUtton()
	{
		AudioController.Play("button");
		// The listener stays registered until a login succeeds or the panel closes, so a failed
		// login keeps it for the next attempt.
		HQ.center.socialSyncCompletedSignal.AddListener(OnFBAuthenticate);
		HQ.center.socialNetwork.Login();
	}
	
	private void OnFBAuthenticate()
	{
		Debug.LogWarning("######## FB auth, isloggedin:" + HQ.center.socialNetwork.IsLoggedIn);
		if(HQ.center.socialNetwork.IsLoggedIn)
		{
			connectToFB.isEnabled = false;
			fbCheckmark.SetActive(true);
			HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBAuthenticate);
		}
	}
	

	public void GPBUtton()
	{
		AudioController.Play("button");
		// As with the other sign-in button, this listener stays until OnGPAuthenticate sees
		// success or the panel unregisters.
		HQ.center.authenticateSignal.AddListener(OnGPAuthenticate);
		HQ.center.socialService.Authenticate();
	}
	
	public void onTutorialButtonClickHandler()
	{		
		AudioController.Play("button");
		MainMenu.RePlayVideo();
	}
	
	public void onRestorePurchasesButtonClickHandler()
	{		
		Debug.Log(" Restore Purchases Click! ");
	}
	
	public void onCloseButtonClickHandler()
	{
		CloseSetingPanel();
	}
	
	public void onSoundButtonClickHandler()
	{	
		AudioController.Play("button");
		// Any volume above zero counts as on, so 0.3 goes to 0 and 0 goes to 1.
		if(!TestSoundState())
		{
			soundToggle.spriteName = "sound_on";
			HQ.SetLevelMusicVolume(1);
		}else
		{
			soundToggle.spriteName = "sound_off";
			HQ.SetLevelMusicVolume(0);
		}
		
	}
	
	public void onSFXButtonClickHandler()
	{	
		AudioController.Play("button");
		if(!TestSFXState())
		{			
			sfxToggle.spriteName = "mute_on";
			HQ.SetLevelSFXVolume(1);
		}else
		{
			sfxToggle.spriteName = "mute_off";
			HQ.SetLevelSFXVolume(0);
		}
	}
	
	public void onYesClickHandler()
	{		
		AudioController.Play("button");
		// The back-button handlers are restored before the save is reset and the menu scene loads.
		UnregisterEvents();
		RestartGame();
	}
	
	public void onNoClickHandler()
	{
		AudioController.Play("button");
		confirmPanle.SetActive(false);
	}
	
	public void onRestartGameClickHandler()
	{
		AudioController.Play("button");
		confirmPanle.SetActive(true);
	}
	
	private void OnGPAuthenticate(bool result, string text)
	{
		// The check uses the service state rather than result, so the checkmark depends only on
		// whether the service reports being authenticated.
		if(HQ.center.socialService.IsAuthenticated)
		{
			Debug.LogWarning("######## SP auth");
			connectToGP.isEnabled = false;
			gpCheckmark.SetActive(true);
			HQ.center.authenticateSignal.RemoveListener(OnGPAuthenticate);
		}
	}
	
	private void RestartGame()
	{
		Debug.Log(" RESTART GAME!");
		// The save is reset before the menu scene is loaded.
		Sheets.ResetSaveGame();
		Application.LoadLevel("menu");
	}
	
	public void onMoreGamesClickHandler()
	{
		AudioController.Play("button");
		
		TabTale.Publishing.IPopupsProvider appShelf = TabTale.GameApplication.Instance.AppShelf;
		appShelf.Show(TabTale.ApplicationLocation.MoreApps, true);
	}
	
	public void OpenCredits()
	{
		HQ.center.uiManager.credits.GetComponent<Credits>().Show();
	}
	
	public void OnFollowFBButtonClickHandler()
	{
		AudioController.Play("button");
		OpenLink("https://www.facebook.com/examplegamesstudio");
	}
	
	public void OnFollowTwitterButtonClickHandler()
	{
		AudioController.Play("button");
		OpenLink("https://twitter.com/examplegamesstudio");
	}
	
	public void OpenLink(string url)
	{		
		Application.OpenURL(url);
	}
	
	#region RestorePurchases
	
	public void OnRestoreButtonClickHandler()
	{
		AudioController.Play("button");
		InAppListener.Init();
		
		// The flag is set before the restore request starts.
		RealMoneyShop.restoreItem = true;
		TabTale.GameApplication.Instance.BillingService.RestorePurchases();
	}
	
	
	
	#endregion
}
