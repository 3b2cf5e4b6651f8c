/*
 * Runs scene transitions through one persistent loader whose current step is the updater delegate,
 * called every frame. LoadMap and LoadLevel create the loader if needed and set the static target
 * name loadWhat, and StartLoading then picks the first step. With the loading screen, the close
 * animation plays first. Then either the target loads directly or the loader scene loads first,
 * and the target loads while a percent and a tip show. Finally the open animation plays and the
 * loader goes idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour {

	private delegate void Updater();
	
	public Camera myCamera;
	
	public static string loadWhat = "map";
	private static LevelLoader theLoader;

	public GameObject visuals;
	public Animation loadingAnimation;
	public Animation cog;
	public TextMesh loadingText;
	public TextMesh loadingTextShadow;
	public TextMesh loadingTips;
	public TextMesh loadingTipsShadow;

	/// <summary>
	/// Maps each tip text to the lowest islandNumberOnTheBanner at which it can be shown. The texts
	/// must be distinct because Dictionary.Add throws on a duplicate key.
	/// </summary>
	private Dictionary<string, int> allTips = new Dictionary<string, int>();
	private List<string> unlockedTips = new List<string>();
	
	private TabTale.IModalHandle _handler;
	private float savedMusicVolume;
	
	private Updater updater;
	private bool loadDirectly;
	private AsyncOperation asyncOperation;
	private bool disableUIRoot;
	private bool showLoadingScreen = true;

	void Awake () {		
		// The static entry points read this reference, and DontDestroyOnLoad keeps the same loader
		// alive across the scenes it loads.
		theLoader = this;
		updater = this.Idle;
		DontDestroyOnLoad(gameObject);
		if(allTips.Count == 0){
			allTips.Add("You can use\nthe top tower door as\ncover from enemies", 1);
			allTips.Add("Sack traps are\ngreat for holding\nenemies still while\nyou fire from above.", 1);
			allTips.Add("Don't forget to\nupgrade your hero's stats!\nThey make a huge difference.", 1);
			allTips.Add("Tower floors\nget more expensive\nwhen your tower\ngets taller.", 1);
			allTips.Add("Upgrade\nfireball floors\nto deal more damage\nto armored enemies.", 1);
			allTips.Add("Upgrading\nmagic resistance\nprotects you from\nmage projectiles.", 1);
			
			allTips.Add("Footmen are\ngreat for holding back\nlarge enemies.", 3);
			
			allTips.Add("You can\ndestroy goblin hooks\nwhen they grab on\nto the floor.", 5);
			allTips.Add("The Rogue hero\nhas faster hits\nthan other heroes.", 5);
			
			allTips.Add("Rocket floors\ncan shoot above\nand below, but can't hit\nenemies standing on it", 7);
			allTips.Add("Rocket goblins\nexplode when they die\n- watch out!", 7);
			allTips.Add("Do not let\nthe Enforcers hit you.\nIt hurts.", 7);
			allTips.Add("Building\ntwo blacksmiths\nlets you wear\narmor more often.", 7);
			
			allTips.Add("Hatchlings can\nfly past\n most floors.\nOnly the hero can stop them.", 10);
			allTips.Add("Try rushing\nenemy waves\nthen burning them\nwith the dragon power!", 10);
			
			allTips.Add("You can\ndestroy dork portals,\nbut they will create more\nunless you kill them!", 15);
			
		}
	}
	
	private void Idle () { }
	
	void Update () {		
		updater();
	}

	public static void LoadMap(bool showLoadingScreen = true, bool loadDirectly = false) {
		CreateLoader();
		
		Location location = HQ.strategy.namedLocations["playerBase"];
		bool playerBaseNeverConquered = HQ.strategy.worldState.neverConqueredByPlayer(location);
		
				
		// The comic book shows once, on a first visit while the player base has never been
		// conquered. It loads with the default screen settings, not the caller's, and the flags
		// are cleared so the next call loads the map.
		if(playerBaseNeverConquered && HQ.center.shouldShowComicBook && !HQ.center.comicBookShown) {
			theLoader.LoadSceneInternal("comicbook");
			HQ.center.comicBookShown = true;
			HQ.center.shouldShowComicBook = false;
		}else{
			theLoader.LoadSceneInternal("map", showLoadingScreen, loadDirectly);		
		}
	}
	
	public static void LoadLevel(bool showLoadingScreen = true, bool loadDirectly = false) {
		CreateLoader();
		theLoader.LoadLevelInternal(showLoadingScreen, loadDirectly);
	}
	
	private void LoadSceneInternal(string sceneName, bool showLoadingScreen = true, bool loadDirectly = false) {		
			
		loadWhat = sceneName;
		
		Resources.UnloadUnusedAssets();
		this.loadDirectly = loadDirectly;
		this.showLoadingScreen = showLoadingScreen;
		StartLoading();
	}	
	
	public static void LoadMenu(){
		loadWhat = "menu";
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("menu");		
	}
	
	private void LoadLevelInternal(bool showLoadingScreen = true, bool loadDirectly = false) {
		loadWhat = "level";
		
		Resources.UnloadUnusedAssets();
		this.loadDirectly = loadDirectly;
		this.showLoadingScreen = showLoadingScreen;
		StartLoading();
	}
	
	private void HideText() {
		loadingText.gameObject.SetActive(false);
		loadingTips.gameObject.SetActive(false);
	}

	private void ShowText() {
		loadingText.gameObject.SetActive(true);
		SetText(string.Empty);
		loadingTips.gameObject.SetActive(true);
		SetTips(string.Empty);
		unlockedTips.Clear();
		foreach(KeyValuePair<string, int> kvp in allTips){
			if(HQ.center.islandNumberOnTheBanner >= kvp.Value){
				unlockedTips.Add(kvp.Key);
			}
		}
		// Picks one tip uniformly from those unlocked at the current island number; Random.Range
		// with int arguments excludes the upper bound, so the index stays below Count.
		SetTips(unlockedTips[UnityEngine.Random.Range(0, unlockedTips.Count)]);
	}
	
	private void SetText(string text) {
		loadingText.text = text;
		loadingTextShadow.text = text;
	}
	private void SetTips(string text) {
		loadingTips.text = text;
		loadingTipsShadow.text = text;
	}
	private void StartLoading() {		
		HideText();
		cog.gameObject.SetActive(false);
		// Without the screen, the close and open animations are skipped, and loadDirectly then
		// decides whether the loader scene is loaded between the two scenes.
		if(showLoadingScreen) {						
			updater = CloseLoadingScreen;
		} else if(loadDirectly) {
			updater = LoadTargetScene;
		}else{
			updater = LoadLoaderScene;
		}
		
		// Resets the time scale to 1 so the loading animations advance even if the leaving scene
		// had paused time.
		Time.timeScale = 1f;
	}
	
	private void CloseLoadingScreen() {		
		visuals.SetActive(true);
		
		// Send level complete events
		if (Application.loadedLevelName == "level") {					
			EventManager.manager.LevelFinishedInAnyWay();
 		}
		
		loadingAnimation.Play("close");
		disableUIRoot = true;
		if(AudioController.Instance != null) { AudioController.Play("Close_Loading_Screen"); }
		updater = WaitForLoadingAnimtionClose;
		BackButtonMenager.waitOnLoadingGoldenGate = true;

	} 
	
	private void OpenLoadingScreen() {		
		loadingAnimation.Play("open");
		if(AudioController.Instance != null) { AudioController.Play("Open_Loading_Screen"); }
		cog.gameObject.SetActive(false);
		updater = WaitForLoadingAnimationOpen;
	}
	
	private void WaitForLoadingAnimationOpen() {
		if(!loadingAnimation.IsPlaying("open")) {
			updater = Idle;
			visuals.SetActive(false);
			BackButtonMenager.waitOnLoadingGoldenGate = false;
			// Restores the music volume that was saved before the interstitial, only for map loads
			// through the loader scene where ads are not skipped.
			if(HQ.center.playerState.skipAds == false && (loadWhat == "map") && !loadDirectly){
				RestoreMusicVolumeAfterInterstitial();
			}
		}
	}
	
	private void RestoreMusicVolumeAfterInterstitial() {
		HQ.SetLevelMusicVolume(savedMusicVolume);
	}
	
	private void WaitForLoadingAnimtionClose() {
		if(!loadingAnimation.IsPlaying("close")) {
			cog.gameObject.SetActive(true);
			cog.Play("play");
			FindAndDisableUIRoot();
			if(loadDirectly) {
				updater = LoadTargetScene;
			} else {
				updater = LoadLoaderScene;
			}
		}
	}

	private void LoadTargetScene() {
		asyncOperation = Application.LoadLevelAsync(loadWhat);
		updater = WaitForTargetScene;
		
		ShowText();
	}
	
	private void WaitForTargetScene() {
		if(asyncOperation == null) { Debug.LogWarning("``````````````````` async null?!??!!!??"); }
		if(asyncOperation.isDone) {
			asyncOperation = null;
			HideText();
			if(showLoadingScreen) {
				OpenLoadingScreen();
			} else {
				updater = Idle;
			}
		} else {
			// Progress is shown in coarse steps until it reaches 50: raw 0 to 4 shows 5, 5 to 14
			// shows 15, 15 to 29 shows 30 and 30 to 49 shows 50, so 0.12 shows 15%.
			int progress = (int)((asyncOperation.progress) * 100f);
			if(progress < 5) {
				progress = 5;
			} else if(progress < 15) {
				progress = 15;
			} else if(progress < 30) {
				progress = 30;
			} else if(progress < 50) {
				progress = 50;
			}
			SetText(progress.ToString() + "%");
		}
	}

	private void FindAndDisableUIRoot() {
		// The flag is set only by CloseLoadingScreen and cleared here, so the UI root is disabled
		// once per closing; the object is looked up by its scene name.
		if(disableUIRoot) {
			disableUIRoot = false;
			GameObject uiRoot = GameObject.Find("UI Root (2D)");
			if(uiRoot != null) {
				uiRoot.SetActive(false);
			}
		}
	}
	
	private void LoadLoaderScene() {
		asyncOperation = Application.LoadLevelAsync("loader");
		updater = WaitForLoaderScene;
		
	    if( (HQ.center.playerState.skipAds == false) && (loadWhat == "map")){
			savedMusicVolume = HQ.GetLevelMusicVolume();
			HQ.SetLevelMusicVolume(0f);
            TabTale.GameApplication.Instance.LocationManager.Show(TabTale.ApplicationLocation.Interstitial, true);			
		}
	}

	
	private void WaitForLoaderScene() {
		if(asyncOperation.isDone) {
			
			asyncOperation = null;
			// Once the intermediate loader scene is active, the previous scene's objects are gone,
			// so collecting garbage, releasing draw calls and unloading unused assets here frees
			// them before the target scene loads.
			System.GC.Collect();
			UIDrawCall.ReleaseAll();
			Resources.UnloadUnusedAssets();
			LoadTargetScene();
		}
	}

	/// <summary>
	/// Instantiating the Loader prefab runs its Awake, which sets theLoader; callers use theLoader
	/// right after this returns.
	/// </summary>
	private static void CreateLoader () {
		if (theLoader == null) {
			GameObject loaderPrefab = Resources.Load("Loader") as GameObject;
			Instantiate(loaderPrefab);
		}
	}

}
