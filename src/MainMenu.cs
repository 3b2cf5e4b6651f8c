/*
 * Keeps one persistent start menu that loads the first scene in the background with time paused,
 * shows a percent and rotating tips, then waits for a tap. Two delegates run every frame. updater
 * moves from Initializer to Loading to WaitForInput to Idle, with TimeOut added alongside when
 * needed, and tipsUpdater rotates tips until loading ends. The Facebook and Google Play buttons
 * block input while signing in, and the sign-in and model-sync handlers lift the block and reset
 * the text. A tap that hits neither button ends the menu through GoToScene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;

public class MainMenu : GameView {
	
	private delegate void Updater ();
	
	[Inject]
	public ISocialNetworkService socialNetwork {get; set;}
	[Inject]
	public ISocialService socialService {get; set;}
	
	[Inject]
	public SocialServiceAuthenticateSignal authenticateSignal { get; set; }
	
	public TextMesh tapToPlay;
	public TextMesh tapToPlayShadow;
	public TextMesh loadingProgress;
	public TextMesh loadingProgressShadow;
	public TextMesh loadingTip;
	public TextMesh loadingTipShadow;
	public float tipDisplayTime = 3f;
	
	public string[] tips;
	public GameObject fbButton;
	public GameObject gpButton;
	
	private Camera myCamera;
	
	private Updater updater;
	private Updater tipsUpdater;
	private AsyncOperation asyncOperation;
	
	private bool willLoadMap;
	private bool backButtonHandlerState;
	private bool modelSyncStarted;
	private int loadingCounterFromInitScene;
	private float tipDisplayedTime;
	private float timeOutTimer;

	private bool inputBlocked;
	private float musicVolume = -1f;//set in PlayIntroMovie, restored in GoToScene, used to get proper value after music stopped and loading scene was changed
	
	public static MainMenu persistentInstance = null;// powinno się pojawić tylko raz w grze, i istnieć przez cały czas

	/// <summary>
	/// A second instance destroys itself and re-runs OnAwake on the existing one, which resets its
	/// texts and buttons and restarts Initializer. The first instance takes the last percent from
	/// LoadingCounterInit before destroying that object.
	/// </summary>
	void Awake () {
		if (persistentInstance != null) {// moj MainMenu instnieje - wtedy niczego nie rob, niszcz zbedny obiekt
			Destroy(this.gameObject);	
			persistentInstance.OnAwake();
		}else{
			loadingCounterFromInitScene = LoadingCounterInit.loadingCounter;
			Destroy(GameObject.Find("LoadingCounterInit"));
			this.OnAwake();
		}
	}
	
	public void OnAwake() {
		tapToPlay.gameObject.SetActive(false);
		tapToPlayShadow.gameObject.SetActive(false);
		updater = Initializer;
		tipsUpdater = TipsUpdater;
		DontDestroyOnLoad(gameObject);
		// Time is paused while the menu shows, which is why the tips and the timeout use unscaled
		// time.
		Time.timeScale = 0f;                         
		myCamera = gameObject.GetComponent<Camera>();
		gpButton.SetActive(false);
		fbButton.SetActive(false);
		persistentInstance = this;
		willLoadMap = false;
		SetMainText("Tap to play");
		modelSyncStarted = false;
	}
	
	private void Initializer () {
		// Polls each frame until the framework reports ready; after that the method runs only
		// once, because updater is replaced by Loading.
		if (!HQ.center.gameFrameworkInitialized) {
			return;
		}
		
		// An unfinished tutorial goes straight into the first battle at the player base, skipping
		// the map.
		if(HQ.center.mapState.tutorialNotFinished()){		
			preSelectForBattle();
			IslandState islandState = HQ.center.mapState.islands["playerBase"];
			HQ.center.prepareForAttack(islandState, 1);
			HQ.center.islandType = MapIsland.IslandType.GRASS;
			HQ.center.prepareSelectedHeroStatsForTheBattle();
			asyncOperation = Application.LoadLevelAsync("level");
		}else{		
			willLoadMap = true;			
			asyncOperation = Application.LoadLevelAsync("map");
		}
		updater = Loading;
		HQ.center.modelSync.modelSyncCompletedSignal.AddListener(OnModelSync);
		HQ.center.socialSyncCompletedSignal.AddListener(OnSocialSync);
		
		
		//GP login
		authenticateSignal.AddListener(OnGPAuthenticate);
		
		string progress = loadingCounterFromInitScene.ToString() + "%";
		loadingProgress.text = progress;
		loadingProgressShadow.text = progress;

	}

	void OnDestroy() {
		HQ.center.modelSync.modelSyncCompletedSignal.RemoveListener(OnModelSync);
		HQ.center.socialSyncCompletedSignal.RemoveListener(OnSocialSync);
		HQ.center.modelSync.modelSyncStartSignal.RemoveListener(OnModelSyncStart);
		if(authenticateSignal != null){
			authenticateSignal.RemoveListener(OnGPAuthenticate);
		}
	}
	
	private void TipsUpdater(){
		tipDisplayedTime -= Time.unscaledDeltaTime;
		// tipDisplayedTime starts at 0, so the first tip appears on the first frame.
		if(tipDisplayedTime <= 0){
			tipDisplayedTime = tipDisplayTime;
			if(tips.Length > 0) {
				int rnd = UnityEngine.Random.Range(0, tips.Length);
				string tip = tips[rnd];
				loadingTip.text = tip;
			    loadingTipShadow.text = tip;
			}
		}
	}
	
	private void Idle() {}
	
	private void SetInputBlockerTimeOut(float timeout){
		timeOutTimer = timeout;
		// Removing before adding keeps TimeOut in the invocation list at most once, so a repeat
		// call only resets the timer.
		updater -= TimeOut;
		updater += TimeOut;
	}
	
	private void TimeOut(){
		timeOutTimer -= RealTime.deltaTime;
		if(timeOutTimer <= 0){
			updater -= TimeOut;
			// After a model sync has started, the timeout leaves input blocked.
			if(!modelSyncStarted)
			{
				inputBlocked = false;
				SetMainText("Tap to play");
			}
		}
	}
	
	private void WaitForInput() {

		if(HQ.center.uiManager != null)
		{
			HQ.center.uiManager.gameObject.SetActive(false);
		}

		
		
		Vector3? screenPos = null;
		if(Application.isEditor) {
			if(Input.GetMouseButtonDown(0)) {
				screenPos = Input.mousePosition;
			}
		} else {
			if(Input.touchCount > 0) {
				
				// Only a touch that has just ended counts as a tap, and the first such touch wins.
				foreach(Touch touch in Input.touches) {
					
					if(touch.phase == TouchPhase.Ended) {
						screenPos = new Vector3(touch.position.x, touch.position.y, 0);
						break;
					}
				}
			}
		}
		
		// A true result means the tap was consumed by a block or a sign-in button; any other tap
		// starts the game.
		if(screenPos!=null && !ProcessInputFromScreenPos(screenPos.Value)){
			updater = Idle;
			PlayIntroMovie();
					
		}
		
	}
	
	private bool ProcessInputFromScreenPos(Vector3 screenPos)
	{
		// Taps are ignored while a sign-in is pending or while cbShown is set.
		if(inputBlocked || HQ.center.cbShown){
			return true;
		}
		Ray ray = myCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		// Only colliders within 100 units on the camera's culling layers count.
		if(Physics.Raycast(ray, out hit, 100f, myCamera.cullingMask)) {
			
			if(HQ.center.playerState.zeppelinIslandName == string.Empty){
				// The progression start event is sent for any hit while zeppelinIslandName is
				// empty, before the button checks run.
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, "Map1", HQ.center.islandNumberOnTheBanner.ToString());
			}
			
			if(hit.collider.gameObject == fbButton) {
				Debug.LogWarning("FEEEEJSSSS");
				AudioController.Play("button");	
				inputBlocked = true;
				SetMainText("Connecting...");
				// Listening for the sync start lets OnModelSyncStart keep input blocked once the
				// login leads to a model sync.
				HQ.center.modelSync.modelSyncStartSignal.AddListener(OnModelSyncStart);
				socialNetwork.Login();
				return true;
			}
			else if(hit.collider.gameObject == gpButton)
			{
				Debug.LogWarning("GUUUUUGL");
				AudioController.Play("button");	
				inputBlocked = true;
				SetMainText("Connecting...");
				HQ.center.modelSync.modelSyncStartSignal.AddListener(OnModelSyncStart);
				HQ.center.socialService.Authenticate();
				return true;
			}
		}
		return false;
	}
	
	void OnApplicationFocus (bool focusStatus){
		// Returning to the app while input is blocked unblocks it after 3 s, unless a model sync
		// has started.
		if(focusStatus && inputBlocked){
			SetInputBlockerTimeOut(3);
		}
	}
	
	private void OnGPAuthenticate(bool result, string text)
	{
		Debug.LogWarning ("######## MM auth >> result : " + result + " >>>>> socialService.IsAuthenticated : " + socialService.IsAuthenticated);
		
		// Reads IsAuthenticated rather than result, so the outcome follows the service's own
		// state.
		if(socialService.IsAuthenticated)
		{
			if(!modelSyncStarted)
			{
				SetMainText("Tap to play");
			}
			gpButton.SetActive(false);
			inputBlocked = false;
		}
		else if(!modelSyncStarted)
		{
			// A failed or cancelled sign-in gives the menu back.
			SetMainText("Tap to play");
			inputBlocked = false;
		}
	}
	
	private void OnSocialSync(){
		Debug.LogWarning("######## FB login");
		if(!modelSyncStarted)
		{
			SetMainText("Tap to play");
		}
		HQ.center.socialSyncCompletedSignal.RemoveListener(OnSocialSync);
		inputBlocked = false;
		updater -= TimeOut;
		
	}
	
	private void OnModelSyncStart(){
		Debug.LogWarning("######## @MM: model sync START");
		HQ.center.modelSync.modelSyncStartSignal.RemoveListener(OnModelSyncStart);
		inputBlocked = true;
		SetMainText("Connecting...");
		modelSyncStarted = true;
	}
	
	private void OnModelSync(bool dataWasDownloaded){
		Debug.LogWarning("######## @MM: model sync COMPLETE");
		HQ.center.modelSync.modelSyncCompletedSignal.RemoveListener(OnModelSync);
		modelSyncStarted = false;
		inputBlocked = false;
		updater -= TimeOut;
		// When data was downloaded, the text stays on Connecting... even though input is
		// unblocked.
		if(!dataWasDownloaded){
			SetMainText("Tap to play");
		}
		else{
			SetMainText("Connecting...");
		}
	}
	private void Loading() {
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
		
		// The percent never shows below the last value from LoadingCounterInit: with 40 carried
		// over, raw progress 0.1 becomes 15 and then 40.
		if (progress < loadingCounterFromInitScene) {
			progress = loadingCounterFromInitScene;
		}
		
		string progressText = progress.ToString() + "%";
		if(asyncOperation.isDone) {
			tapToPlay.gameObject.SetActive(true);
			tapToPlayShadow.gameObject.SetActive(true);
			updater = WaitForInput;
			progressText = "100%";
			
			// Each sign-in button appears only for a service that is not yet connected.
			if(socialService.IsAuthenticated)
			{
				gpButton.SetActive(false);
			}
			else
			{
				gpButton.SetActive(true);
			}
			
			if(!socialNetwork.IsLoggedIn){
				fbButton.SetActive(true);
			}
			loadingProgress.gameObject.SetActive(false);
			loadingProgressShadow.gameObject.SetActive(false);
			loadingTip.gameObject.SetActive(false);
			loadingTipShadow.gameObject.SetActive(false);
			tipsUpdater = Idle;
		}
		loadingProgress.text = progressText;
		loadingProgressShadow.text = progressText;
	}
	
	
	void Update () {
		updater();
		tipsUpdater();
	}
	
	private void PlayIntroMovie(){
		musicVolume = HQ.GetLevelMusicVolume();
		// The saved volume is written back by GoToScene.
		GoToScene();
	}
	
	private IEnumerator VideoPlayer() {
		Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		GoToScene();
	}
	
	public static void RePlayVideo() {
		Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
	}
	
	private void GoToScene() {
		Time.timeScale = 1f;
		BackButtonMenager.dialogBoxOnScreen = false;
		
		HQ.SetLevelMusicVolume(musicVolume);
		
		asyncOperation = null;
		// Clearing persistentInstance lets a later MainMenu initialize as a first instance. The UI
		// manager that WaitForInput hid every frame is shown again.
		Destroy(gameObject);
		persistentInstance	= null;
		
		if(HQ.center.uiManager != null)
		{
			HQ.center.uiManager.gameObject.SetActive(true);
		}
	}
	
	
	
	private void preSelectForBattle() {
		// Tutorial loadout: one default floor at level 1 and only the hatchling power, at its
		// current level.
		HQ.center.playerState.battleFloors.Clear();
		HQ.center.playerState.battlePowers.Clear();
	
		BattleFloor firstFloor = new BattleFloor();
		firstFloor.kind = TutorialFloor.defaultFloor;
		firstFloor.level = 1;
		HQ.center.playerState.battleFloors.Add(firstFloor);
		foreach(KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.powerItemStates) {
			ShopItemState state = kvp.Value;
			if(state.definition.kind == (int)PowerSheet.Kind.HATCHLING) {
				BattlePower power = new BattlePower();
				power.kind = (PowerSheet.Kind)state.definition.kind;
				power.level = state.currentLevel;
				HQ.center.playerState.battlePowers.Add(power);
			}
		}		
	}
	
	private void SetMainText(string text){
		tapToPlay.text = text;
		tapToPlayShadow.text = text;
	}
}
