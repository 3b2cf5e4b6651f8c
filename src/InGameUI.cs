/*
 * Drives the in-level HUD: resource counters, up to three power buttons, the floor-upgrade button,
 * the wave countdown, the base health bar and the revive menu, all from one scene object that
 * stores itself in the static manager field. Start reads player state to decide which slot holds
 * each battle power, the footman and the dragon, and subscribes to EventManager events; OnDestroy
 * removes the same subscriptions. Update polls game state every frame, and click and tween
 * callbacks carry out the actions. The revive flow runs through PlayerKilled, OpenReviveMenu, a
 * one-second delay in Update, the countdown in UpdateReviveMenu, one of the Yes, No, video or shop
 * paths, CloseReviveMenu, and the closing tween callback ReviveMenuOpenFinished, which raises
 * success or fail. The back-button delegate onBackButtonClick is swapped between Pause,
 * PauseGameNotBackButtonPressed and AnPauseGameFromDialogBox as the pause state changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using TabTale;
using TabTale.Publishing;


public class InGameUI : MonoBehaviour 
{
	public const int POWERMODE_SKILL = 86;
	public const int POWERMODE_FOOTMAN = 87;
	public const int POWERMODE_DRAGON = 88;
	/// <summary>
	/// The plain name is the lit sprite and the same name plus "_gray" is its grayed twin. Dragon,
	/// footman and upgrade icons follow the same suffix rule when sprites are assigned by hand.
	/// </summary>
	public string powerString(string s){	return s;}
	public string powerStringGray(string s){	return s+"_gray";}


	/// <summary>
	/// Gets the amount of powers the USER has
	/// </summary>
	private int PowersCount
	{
		// Counts only entries in battlePowers. The dragon is held separately in battleDragon, so
		// it is not included, and it takes the first slot after these powers.
		get 	{ return HQ.center.playerState.battlePowers.Count;	}
	}
	
/// <summary>
/// Set in Awake and cleared in OnDestroy. The static power and wave-timer helpers check it for null
/// before use.
/// </summary>
public static InGameUI manager = null;
	
	public GameObject winPanel;
	
	public BuildFloorMenu buildPanel;
	
	public GameObject pausePanel;
	public ScriptableCamera scriptableCamera;

	public UISprite oreIcon;
	public UILabel oreLabel;
	public UISprite gemIcon;
	public UILabel gemLabel;
    public UIButton gemPlus;

    public UIButton upgradeFloorButton;
	public UISprite upgradeFloorIcon;
	public UISprite upgradeFloorIconGray;
	public UILabel upgradeFloorPrice;
	/// <summary>
	/// Written by RefreshUpgradeButton and read each frame by UpdateUpgradeButton, which keeps the
	/// button's active state matching it between refreshes.
	/// </summary>
	private bool upgradeIconWantsToBeShown;
	
	
	public UISprite summonMageButton;
	
	public UISprite enemyIndicator;

	/// <summary>
	/// Footman summon cooldown. SummonFootman refuses while it is unfinished, and
	/// UpdateSummonButtons ticks it and turns its progress into the slot fill.
	/// </summary>
	private Timer footmanTimer = new Timer();
	private Timer mageTimer = new Timer();
	/// <summary>
	/// Delay between the hero's death and the revive menu appearing. OpenReviveMenu sets it to one
	/// second and Update ticks it.
	/// </summary>
	private Timer reviveAppearTimer = new Timer();
	/// <summary>
	/// False while a revive menu is pending. Once reviveAppearTimer finishes, Update opens the menu
	/// and sets this back to true, so the menu opens once per death.
	/// </summary>
	private bool allowOpenRevive = true;
	public GameObject reviveMenu, reviveTitle, reviveGlow, reviveBackgroundForSpeedUpTimer;
	/// <summary>
	/// Gate for ReviveYesClicked. It becomes true only after the open animation settles
	/// (ReviveMenuOpenFinished or ReviveMenuFreeButtonFinished) and is cleared on close.
	/// </summary>
	private bool reviveMenuButtonIsEnabled = false;
	public UILabel reviveLabel;
    public UILabel gemNumberLabel;
	public UISprite reviveFreeButton;
	/// <summary>
	/// Read only when the closing animation ends in ReviveMenuOpenFinished, where it selects
	/// between the HeroReviveSuccess and HeroReviveFail events.
	/// </summary>
	private bool heroReviveSuccess;
    public UISprite reviveCDIcon;
	public UISprite reviveDot;
	/// <summary>
	/// Ensures at most one revive analytics report per menu opening. OpenReviveMenu clears it, and
	/// every path that reports sets it.
	/// </summary>
	private bool reviveReported;
	
	/// <summary>
	/// The labels show the counter's gradually moving value rather than the raw amount. Update sets
	/// a new target whenever the real amount changes.
	/// </summary>
	private DelayedCounter delayedOreCounter = new DelayedCounter();
	private DelayedCounter delayedGemCounter = new DelayedCounter();
	
	public UIPanel powersMenu;
	
	public UISprite p1button;
	public UISprite p1on;
	public UISprite p1gray;
	public UISprite p1gemOrOre;
	public UISprite p1priceBackground;
	public UILabel p1priceLabel;
	
	public UISprite p2button;
	public UISprite p2on;
	public UISprite p2gray;
	public UISprite p2gemOrOre;
	public UISprite p2priceBackground;
	public UILabel p2priceLabel;
	
	public UISprite p3button;
	public UISprite p3on;
	public UISprite p3gray;
	public UISprite p3gemOrOre;
	public UISprite p3priceBackground;
	public UILabel p3priceLabel;

    public BlinkEffect p1effect;
    public BlinkEffect p2effect;
    public BlinkEffect p3effect;

    private int p1mode;
    private int p2mode;
    private int p3mode;

    public GameObject rmConfirmPanel;
	
	public UILabel counterWavesLabel;
	public UILabel totalWavesLabel;
	
	/// <summary>
	/// Analytics tallies for three slots per category. The increment methods fill them and Start
	/// resets all of them to zero or empty.
	/// </summary>
	[HideInInspector]
    public int timesUsedPower1ForGA = 0;
	[HideInInspector]
    public int timesUsedPower2ForGA = 0;
	[HideInInspector]
    public int timesUsedPower3ForGA = 0;
	[HideInInspector]
    public int timesUsedFloor1ForGA = 0;
	[HideInInspector]
    public int timesUsedFloor2ForGA = 0;
	[HideInInspector]
    public int timesUsedFloor3ForGA = 0;
	[HideInInspector]
    public int timesUpgradedFloor1ForGA = 0;
	[HideInInspector]
    public int timesUpgradedFloor2ForGA = 0;
	[HideInInspector]
    public int timesUpgradedFloor3ForGA = 0;
	
	[HideInInspector]
    public string usedPower1KindForGA = string.Empty;
	[HideInInspector]
    public string usedPower2KindForGA = string.Empty;
	[HideInInspector]
    public string usedPower3KindForGA = string.Empty;
	[HideInInspector]
    public string usedFloor1KindForGA = string.Empty;
	[HideInInspector]
    public string usedFloor2KindForGA = string.Empty;
	[HideInInspector]
    public string usedFloor3KindForGA = string.Empty;
	[HideInInspector]
    public string upgradedFloor1KindForGA = string.Empty;
	[HideInInspector]
    public string upgradedFloor2KindForGA = string.Empty;
	[HideInInspector]
    public string upgradedFloor3KindForGA = string.Empty;

    //Coins & gems GA
    public int colectedCoinsForGA,
                colectedGemsForGA,
                rewardedCoinsForGA,
                rewardedGemsForGA;


    /// <summary>
    /// Starts at infinity, so the first Update comparison differs from any real health and the
    /// cached value is taken at once.
    /// </summary>
    private float playerHealth = float.PositiveInfinity;
    private float baseHealth = float.PositiveInfinity;
	
	public UISprite baseIconAndHealthBar;

    public UIButton pauseButton;

    /// <summary>
    /// Null means the dragon breath is ready. It holds the timer returned by the dragon's START
    /// message while the breath cools down, and Update sets it back to null when it finishes.
    /// </summary>
    private Timer dragonTimer = null;
	
	/// <summary>
	/// Set by LevelEndReached or AllWavesKilled. From then on BuildFloorMenu does nothing and
	/// regular powers are refused, though footman and dragon slots still run.
	/// </summary>
	private bool battleOver = false;
	
	public UISprite baseHealthBar;
	public UISprite baseBlink;
	/// <summary>
	/// Seconds left before baseBlink is hidden. BaseHealthChanged sets it to 0.3 and Update counts
	/// it down.
	/// </summary>
	float blinkBaseTime = 0.0f;
	public UISprite baseCracked;
	/// <summary>
	/// One-shot latch, so the cracked-base sprite is activated only on the first frame the base is
	/// dead.
	/// </summary>
	bool baseDead = false;
	
	public UISprite towerPower;
	/// <summary>
	/// One-shot latch, so the tower power sprite is activated the first time towerHPIncrease is
	/// positive.
	/// </summary>
	bool towerUp = false;
	
	public GameObject messagesPanel;
	public UISprite messageFill;
	public UISprite messageBackground;
	
	public UIButton waveButton;
	public UISprite waveButtonFill;
	public UISprite nextWaveArrowGreen;
	public UISprite nextWaveArrowGray;
	public UISprite waveDot;
	public UILabel waveLabel;
	/// <summary>
	/// When true, Update stops ticking waveButtonTimer, and WaveStarted and WaveCountdownStart
	/// ignore their events.
	/// </summary>
	public bool waveButtonDisabled = false;
	string waveName = string.Empty;
	/// <summary>
	/// Counts down to the next wave. When it finishes, WaveButtonTimerFinished raises waveStarted.
	/// </summary>
	Timer waveButtonTimer = new Timer();
	public UILabel oreWaveStartedBonus;
	
	public UISprite toggleMusic;
	public UISprite toggleSFX;
	
	public UILabel timerLabel;
	
	public UIProgressBar waveProgressBar;
	
	/// <summary>
	/// Numerator of the wave progress bar. Start resets it and OnEnemySpawnDetected increments it.
	/// </summary>
	private int spawnedEnemies = 0;
	
	public UnlockItemPopup unlockPopup;
	public GameObject unlockPopupShownPosition;
	
	public GameObject endSequence;
	
	/// <summary>
	/// Both start at int.MaxValue so the first Update sees a change, pushes the initial totals into
	/// the delayed counters and runs an upgrade-button refresh.
	/// </summary>
	int lastOre = int.MaxValue;
	int lastGems = int.MaxValue;
	
	public GameObject debugButtons;
	
	/// <summary>
	/// Hero floor seen at the last upgrade refresh. UpdateUpgradeButton compares against it to
	/// detect a floor change, and UpgradeFloor uses it as the floor index.
	/// </summary>
	int lastKnownHeroFloor = 0;

	private bool gameInFokus;
	[HideInInspector]
	public bool backButtonPressedForPause;
	
	/// <summary>
	/// Publishes the instance before any Start runs, so other scripts can reach the HUD during
	/// their own Start. It also clears the tutorial and video flags for this level.
	/// </summary>
	void Awake()
	{
		manager = this;
        tutorialBlockEnableFootman = false;
		freeReviveVideoisStarted = false;
    }
	
	
	void Start()
	{
        
        // On any island other than "playerBase", the back button starts out routed to
        // PauseGameNotBackButtonPressed.
        if(HQ.center.currentIsland.name != "playerBase"){
            EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
        }


        debugButtons.SetActive(false);
		
		// The progression-start event is sent only when a zeppelin island name is recorded, with
		// "Map1" and the banner island number as progression names.
		if (HQ.center.playerState.zeppelinIslandName != string.Empty) {
			// Analytic Event for start playing a level after the zeppelin 
			GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusStart, 
			                                  "Map1",
			                                  HQ.center.islandNumberOnTheBanner.ToString());
		}
		HQ.center.sendEventsOnlyOnce = true;
		
		reviveMenuButtonIsEnabled = false;
		reviveBackgroundForSpeedUpTimer.SetActive(false);
		reviveFreeButton.GetComponent<UIButton>().isEnabled = false;
		
		
		HideAllMessages();
		
		upgradeFloorButton.gameObject.SetActive(false);
		upgradeFloorIcon.gameObject.SetActive(false);
		
		pausePanel.SetActive(false);
		
		// Shows how many waves this level's wave set contains. The current wave number is written
		// later by WaveStarted.
		totalWavesLabel.text = HQ.center.currentWaveSet.waves.Count.ToString();
		
		timesRevivedForGA = 0;
		timesRevivedFreeVideoForGA = 0;

        usedPower1KindForGA = string.Empty;
        usedPower2KindForGA = string.Empty;
        usedPower3KindForGA = string.Empty;

        timesUsedPower1ForGA = 0;
        timesUsedPower2ForGA = 0;
        timesUsedPower3ForGA = 0;

        usedFloor1KindForGA = string.Empty;
        usedFloor2KindForGA = string.Empty;
        usedFloor3KindForGA = string.Empty;

        timesUsedFloor1ForGA = 0;
        timesUsedFloor2ForGA = 0;
        timesUsedFloor3ForGA = 0;

        upgradedFloor1KindForGA = string.Empty;
        upgradedFloor2KindForGA = string.Empty;
        upgradedFloor3KindForGA = string.Empty;

        timesUpgradedFloor1ForGA = 0;
        timesUpgradedFloor2ForGA = 0;
        timesUpgradedFloor3ForGA = 0;

        colectedCoinsForGA = 0;
        colectedGemsForGA = 0;
        rewardedCoinsForGA = 0;
        rewardedGemsForGA = 0;

        // The dragon is usable only when a battle dragon exists and has a non-empty name. It takes
        // the slot right after the battle powers: with 0 powers it uses p1, with 1 it uses p2,
        // with 2 it uses p3. With 3 powers no slot is free, so enableThisPower stays false and no
        // icon or dragon is set up, while dragonAvailable stays true and dragonButtonIndex stays
        // -1.
        dragonAvailable = (HQ.center.playerState.battleDragon!=null) && (!string.IsNullOrEmpty(HQ.center.playerState.battleDragon.name)) ;
		if ( dragonAvailable ) {
			UISprite powerOn = null;
			UISprite powerGray = null;
			bool enableThisPower = false;
			if ( PowersCount == 0 ) {
				dragonButtonIndex = 0;
				powerOn = p1on;
				powerGray = p1gray;
				
				enableThisPower = true;
			} else if ( PowersCount == 1 ) {
				dragonButtonIndex = 1;
				powerOn = p2on;
				powerGray = p2gray;
				
				enableThisPower = true;
			} else if ( PowersCount == 2 ) {
				dragonButtonIndex = 2;
				powerOn = p3on;
				powerGray = p3gray;
				
				enableThisPower = true;
			}
			
			if ( enableThisPower ) {
				// Reads the dragon definition by name from the map sheet, gives the chosen slot
				// its lit and gray icons, and spawns the dragon unless one already exists.
				dragon = Sheets.mapSheet.dragonDefs[HQ.center.playerState.battleDragon.name];
				powerOn.spriteName = dragon.powerIconName;
				powerGray.spriteName = dragon.powerIconName + "_gray";
				
				CreateDragon();	
			}
		}
		
		// Scans battlePowers for FOOTMAN entries, and the list index is the slot index. If several
		// entries are FOOTMAN, the last one wins.
		footmanAvailable = false;
		footmanButtonIndex = -1;
		UISprite footmanPowerOn = null;
		UISprite footmanPowerGray = null;
		for(int i = 0; i < HQ.center.playerState.battlePowers.Count; ++i) {
			if (HQ.center.playerState.battlePowers[i].kind == PowerSheet.Kind.FOOTMAN ) {
				footmanAvailable = true;
				footmanButtonIndex = i;
				if ( i == 0 ) {
					footmanPowerOn = p1on;
					footmanPowerGray = p1gray;
				} else if ( i == 1 ) {
					footmanPowerOn = p2on;
					footmanPowerGray = p2gray;
				} else if ( i == 2 ) {
					footmanPowerOn = p3on;
					footmanPowerGray = p3gray;
				}
			}
		}
		
		if ( footmanAvailable ) {
			footmanPowerOn.spriteName = "FOOTMAN";
			footmanPowerGray.spriteName = "FOOTMAN_gray";
		}
		
		// An available footman starts ready, with its slot fully filled. In the other branch
		// footmanButtonIndex is still -1, so only the timer is set.
		if ( footmanAvailable ) {
			if(footmanButtonIndex==0){ p1on.fillAmount = 1.0f; }
			if(footmanButtonIndex==1){ p2on.fillAmount = 1.0f; }
			if(footmanButtonIndex==2){ p3on.fillAmount = 1.0f; }
		} else {
			footmanTimer.SetTime(Sheets.gameSheet.footmanCooldown);
			if(footmanButtonIndex==0){ p1on.fillAmount = 0.0f; }
			if(footmanButtonIndex==1){ p2on.fillAmount = 0.0f; }
			if(footmanButtonIndex==2){ p3on.fillAmount = 0.0f; }
		}
		
		// Price badge for slot 1. When the slot holds a battle power, only a footman shows a
		// price, in ore with the "money1" sprite. When the slot lies past the powers and holds the
		// dragon, the gem price with "money2" shows once the free breaths are used up.
		// dragonBreathsUsed is still 0 here, so that badge appears at start only if numFreeBreaths
		// is 0.
		if ( PowersCount >= 1 ) {
			if ( footmanAvailable && footmanButtonIndex == 0 ) {
				int cost = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre();
				p1gemOrOre.gameObject.SetActive(true);
				p1priceLabel.gameObject.SetActive(true);
				p1priceBackground.gameObject.SetActive(true);
				p1gemOrOre.spriteName = "money1";
				p1priceLabel.text = cost.ToString();
			} else {
				p1gemOrOre.gameObject.SetActive(false);
				p1priceLabel.gameObject.SetActive(false);
				p1priceBackground.gameObject.SetActive(false);
			}
		} else {
			if ( dragonAvailable && dragonButtonIndex == 0 ) {
				if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
					p1gemOrOre.gameObject.SetActive(true);
					p1priceLabel.gameObject.SetActive(true);
					p1priceBackground.gameObject.SetActive(true);
					p1gemOrOre.spriteName = "money2";
					p1priceLabel.text = dragon.breathPriceGems.ToString();
				} else {
					p1gemOrOre.gameObject.SetActive(false);
					p1priceLabel.gameObject.SetActive(false);
					p1priceBackground.gameObject.SetActive(false);
				}
			} else {
				p1gemOrOre.gameObject.SetActive(false);
				p1priceLabel.gameObject.SetActive(false);
				p1priceBackground.gameObject.SetActive(false);	
			}
		}
		
		// Same rule as slot 1, for slot 2 (index 1).
		if ( PowersCount >= 2 ) {
			if ( footmanAvailable && footmanButtonIndex == 1 ) {
				int cost = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre();
				p2gemOrOre.gameObject.SetActive(true);
				p2priceLabel.gameObject.SetActive(true);
				p2priceBackground.gameObject.SetActive(true);
				p2gemOrOre.spriteName = "money1";
				p2priceLabel.text = cost.ToString();
			} else {
				p2gemOrOre.gameObject.SetActive(false);
				p2priceLabel.gameObject.SetActive(false);
				p2priceBackground.gameObject.SetActive(false);
			}
		} else {
			if ( dragonAvailable && dragonButtonIndex == 1 ) {
				if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
					p2gemOrOre.gameObject.SetActive(true);
					p2priceLabel.gameObject.SetActive(true);
					p2priceBackground.gameObject.SetActive(true);
					p2gemOrOre.spriteName = "money2";
					p2priceLabel.text = dragon.breathPriceGems.ToString();
				} else {
					p2gemOrOre.gameObject.SetActive(false);
					p2priceLabel.gameObject.SetActive(false);
					p2priceBackground.gameObject.SetActive(false);
				}
			} else {
				p2gemOrOre.gameObject.SetActive(false);
				p2priceLabel.gameObject.SetActive(false);
				p2priceBackground.gameObject.SetActive(false);
			}
		}
		
		// Same rule as slot 1, for slot 3 (index 2).
		if ( PowersCount >= 3 ) {
			if ( footmanAvailable && footmanButtonIndex == 2 ) {
				int cost = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre();
				p3gemOrOre.gameObject.SetActive(true);
				p3priceLabel.gameObject.SetActive(true);
				p3priceBackground.gameObject.SetActive(true);
				p3gemOrOre.spriteName = "money1";
				p3priceLabel.text = cost.ToString();
			} else {
				p3gemOrOre.gameObject.SetActive(false);
				p3priceLabel.gameObject.SetActive(false);
				p3priceBackground.gameObject.SetActive(false);
			}
		} else {
			if ( dragonAvailable && dragonButtonIndex == 2 ) {
				if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
					p3gemOrOre.gameObject.SetActive(true);
					p3priceLabel.gameObject.SetActive(true);
					p3priceBackground.gameObject.SetActive(true);
					p3gemOrOre.spriteName = "money2";
					p3priceLabel.text = dragon.breathPriceGems.ToString();
				} else {
					p3gemOrOre.gameObject.SetActive(false);
					p3priceLabel.gameObject.SetActive(false);
					p3priceBackground.gameObject.SetActive(false);
				}
			} else {
				p3gemOrOre.gameObject.SetActive(false);
				p3priceLabel.gameObject.SetActive(false);
				p3priceBackground.gameObject.SetActive(false);
			}
		}
		
		// Breath count restarts for this level after the badges above have been decided.
		dragonBreathsUsed = 0;
		
		// SetupPowers runs after the footman sprite names above, so for a footman slot the sheet's
		// icon name replaces "FOOTMAN" on the sprites.
		buildPanel.SetupIcons();
		SetupPowers();
		
		reviveMenu.SetActive(false);
		
		// The mage cooldown starts fully armed, so the mage button begins empty and fills in
		// UpdateSummonButtons.
		mageTimer.SetTime(Sheets.gameSheet.mageCooldown);
		summonMageButton.fillAmount = 0.0f;
		
		waveLabel.gameObject.SetActive(false);
		waveButtonTimer.OnFinishedEvent += WaveButtonTimerFinished;
		
		enemyIndicator.gameObject.SetActive(false);
		
		waveProgressBar.value = 0.0f;
		spawnedEnemies = 0;
		
		// Each stored volume is reapplied, and its toggle sprite is shown when the volume is 0.5
		// or more. Values are treated as on or off, matching ToggleSFX and ToggleMusic.
		float sfx = HQ.GetLevelSFXVolume();
		HQ.SetLevelSFXVolume(sfx);
		if ( sfx < 0.5f ) {
			toggleSFX.gameObject.SetActive(false);
		} else {
			toggleSFX.gameObject.SetActive(true);
		}
		float music = HQ.GetLevelMusicVolume();
		HQ.SetLevelMusicVolume(music);
		if ( music < 0.5f ) {
			toggleMusic.gameObject.SetActive(false);
		} else {
			toggleMusic.gameObject.SetActive(true);
		}
		
		// The timed-victory label is rewritten every frame in Update, while the no-damage mode
		// keeps the fixed text.
		if ( HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.TIMED_VICTORY ) {
			timerLabel.gameObject.SetActive(true);
		} else if ( HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.NO_DAMAGE_TO_BASE ) {
			timerLabel.gameObject.SetActive(true);
			timerLabel.text = "No damage allowed";
		} else {
			timerLabel.gameObject.SetActive(false);
		}
		
		// Each subscription here is mirrored by a removal in OnDestroy. Back-button handlers are
		// managed separately and cleared by RemoveEventsFromLevel.
		EventManager.manager.playerHealthChangedDelegate += PlayerHealthChanged;
		EventManager.manager.playerKilled += PlayerKilled;
		EventManager.manager.levelEnderReached += LevelEndReached;
		EventManager.manager.allWavesKilled += AllWavesKilled;
		EventManager.manager.messageFillRate += MessageFill;
		EventManager.manager.messageFillIcon += SetMessageIcon;
		EventManager.manager.defeatSequenceEnded += DefeatSequenceEnded;
		EventManager.manager.victorySequenceEnded += VictorySequenceEnded;
		EventManager.manager.waveStartedEvent += WaveStarted;
		EventManager.manager.waveCountdownStartEvent += WaveCountdownStart;
		
		EventManager.manager.enemySpawnedDetectedDelegate += OnEnemySpawnDetected;
		
        // A purchase close and a close without purchase both go to RealMoneyShopClosed, which
        // checks the gem balance itself.
        EventManager.manager.realMoneyShopClosedDelegate += RealMoneyShopClosed;
        EventManager.manager.realMoneyShopClosedWithNoPurchaseDelegate += RealMoneyShopClosed;
		
		EventManager.manager.levelEnderReached += RemoveAllProjectilesAfterWinOrLose;
		EventManager.manager.allWavesKilled += RemoveAllProjectilesAfterWinOrLose;
		EventManager.manager.heroReviveFailDelegate += RemoveAllProjectilesAfterWinOrLose;
		
		EventManager.manager.floorAddedEvent += ShowTowerHeightNotify;
		EventManager.manager.baseHealthChangedDelegate += BaseHealthChanged;
		EventManager.manager.roofClearedOfEnemiesDelegate += HideTowerHealthProgressBar;

		// The notify label's tweens are cached here and must exist before the first
		// floorAddedEvent reaches ShowTowerHeightNotify.
		tweenScaleNotify = towerHeightNotify.gameObject.GetComponent<TweenScale>();
		tweenPositionNotify = towerHeightNotify.gameObject.GetComponent<TweenPosition>();
		
		// Both static shop flags are cleared at level start so a value left from the upgrade store
		// has no effect in the level.
		if (RealMoneyShop.openedFromUpgradeStore) {
			RealMoneyShop.openedFromUpgradeStore = false;
		}
		if (RealMoneyShop.closeOnSUCCESS) {
			RealMoneyShop.closeOnSUCCESS = false;
		}
	}
	
	
	#region BaseHealthChanged ========================================
	/// <summary>
	/// Shows the bar on first damage and sets both bar and blink to health divided by baseHealth.
	/// It restarts the alpha blink for 0.3 s and pulses the bar below 30%: with baseHealth 150, a
	/// health of 45 gives 0.30 with no pulse, and 44 gives about 0.293 with a pulse.
	/// </summary>
	private void BaseHealthChanged()
	{
		if(!baseIconAndHealthBar.gameObject.activeSelf)
		{
			baseIconAndHealthBar.gameObject.SetActive(true);
		}
		
		float health = Game.manager.theBase.traits.health/Game.manager.theBase.traits.baseHealth;
		baseHealthBar.fillAmount = health;
		baseBlink.fillAmount = health;

		baseBlink.gameObject.SetActive(true);
		TweenAlpha ta = baseBlink.gameObject.GetComponent<TweenAlpha>();
		ta.ResetToBeginning();
		ta.PlayForward();
		blinkBaseTime = 0.3f;

		baseHealth = Game.manager.theBase.traits.health;
		
		// Enable TweenScale when health drops below 30%, otherwise disable it
		if(health < 0.3f)
		{
			baseIconAndHealthBar.transform.GetComponent<TweenScale>().enabled = true;
		}
		else
		{
			baseIconAndHealthBar.transform.GetComponent<TweenScale>().enabled = false;
		}
		
		
	}
	#endregion BaseHealthChanged
	
	#region HideTowerHealthProgressBar ========================================
	/// <summary>
	/// Called when the roof is cleared of enemies and when the player is killed.
	/// </summary>
	void HideTowerHealthProgressBar()
	{
		if(baseIconAndHealthBar.gameObject.activeSelf)
		{
			baseIconAndHealthBar.gameObject.SetActive(false);
		}
	}
	#endregion HideTowerHealthProgressBar
	
	/// <summary>
	/// State of the floor-count notification. numberOfFloors counts floorAddedEvent calls during
	/// this HUD's lifetime, starting at 0.
	/// </summary>
	private TweenScale tweenScaleNotify;
	private TweenPosition tweenPositionNotify;
	private bool isForward;
	private int numberOfFloors;
	public UILabel towerHeightNotify;
	
	#region ShowTowerHeightNotify ========================================
	/// <summary>
	/// Pre-increments the count, so the first floor added shows "Floors built: 1". If the scale
	/// tween was last run in reverse (negative amountPerDelta), Toggle flips its direction so the
	/// reset and PlayForward grow the label again. MoveUPTowerNotify then schedules the shrink.
	/// </summary>
	public void ShowTowerHeightNotify(Floor floor)
	{
		string translateText = "Floors built: ";
		
		towerHeightNotify.text = translateText + (++numberOfFloors);
		
		if (tweenScaleNotify.amountPerDelta < 0) 
		{
			tweenScaleNotify.Toggle();
		}
		towerHeightNotify.enabled = true;
		tweenScaleNotify.ResetToBeginning();
		tweenScaleNotify.PlayForward();
		
		MoveUPTowerNotify();
	}
	#endregion ShowTowerHeightNotify
	
	#region MoveUPTowerNotify ========================================
	/// <summary>
	/// String-based StopCoroutine only stops coroutines started with the same name string. Stopping
	/// both first means a burst of floor additions restarts the 2 s wait instead of stacking
	/// shrinks and hides.
	/// </summary>
	public void MoveUPTowerNotify()
	{
		StopCoroutine("WaitToReversAnim");
		StopCoroutine("WaitToMoveBack");
		
		StartCoroutine("WaitToMoveBack");
	}
	#endregion MoveUPTowerNotify
	
	#region WaitToMoveBack ========================================
	/// <summary>
	/// Shrinks the label 2 s after the latest floor notice by reversing the scale tween.
	/// </summary>
	IEnumerator WaitToMoveBack()
	{
		yield return new WaitForSeconds(2);
		
		tweenScaleNotify.PlayReverse();
	}
	#endregion WaitToMoveBack
	
	#region HideTowerNotifyLabel ========================================
	/// <summary>
	/// Hides the label 2 s later unless another floor notice arrives first, because
	/// MoveUPTowerNotify stops this coroutine.
	/// </summary>
	public void HideTowerNotifyLabel()
	{
		StartCoroutine("WaitToReversAnim");
	}
	#endregion HideTowerNotifyLabel
	
	#region WaitToReversAnim ========================================
	private IEnumerator WaitToReversAnim()
	{
		yield return new WaitForSeconds(2);
		
		towerHeightNotify.enabled = false;
	}
	#endregion WaitToReversAnim
	
	#region ResetAnimation ========================================
	/// <summary>
	/// Resets the position tween and re-anchors the label to its UI root, spanning the full width
	/// and from 40% to 90% of the height.
	/// </summary>
	public void ResetAnimation()
	{
		isForward = false;
		tweenPositionNotify.ResetToBeginning();
		towerHeightNotify.transform.position = new Vector3(0, 108.0f, 0);
		towerHeightNotify.SetAnchor(towerHeightNotify.root.transform);
		towerHeightNotify.leftAnchor.absolute = 0;
    	towerHeightNotify.rightAnchor.absolute = 0;
    	towerHeightNotify.bottomAnchor.relative = 0.4f;
    	towerHeightNotify.topAnchor.relative = 0.9f;
    	towerHeightNotify.ResetAnchors();
    	towerHeightNotify.UpdateAnchors();
	}
	#endregion ResetAnimation
	
	/// <summary>
	/// True while the footman slot is in play; other code can change it through
	/// SetFootmanAvailable. footmanButtonIndex is the slot (0 to 2) holding the footman, or -1 for
	/// none.
	/// </summary>
	private bool footmanAvailable = false;
	[HideInInspector]
	public int footmanButtonIndex = -1;
	public void SetFootmanAvailable(bool available)
	{
		footmanAvailable = available;
	}
	
	public void onLeaderboardButtonClick()
	{
		HQ.center.socialService.ShowLeaderboard();
	}
	/// <summary>
	/// On "playerBase" a win goes through KingDied; elsewhere it invokes allWavesKilled directly,
	/// which runs every subscriber, including this class's AllWavesKilled and projectile cleanup.
	/// </summary>
	public void DebugButtonWinLevel()
	{
		if(HQ.center.currentIsland.name != "playerBase"){
			EventManager.manager.allWavesKilled();
		}else{
			Game.manager.KingDied();
		}
	}
	
	public void DebugButtonLoseLevel()
	{
		EventManager.manager.levelEnderReached();
	}

	public void DebugButtonAddOreLevel()
	{
		HQ.center.currency.ore += 100;
	}
	
	/// <summary>
	/// Each battle power's icon comes from the power shop sheet, keyed by the kind's shop string,
	/// at levels[level - 1] because power levels start at 1. The buttons needed number PowersCount
	/// plus one when the dragon is available, and the rest are hidden: 1 power and no dragon hides
	/// p2 and p3, 1 power with a dragon hides only p3, and 0 powers with no dragon hides all three.
	/// </summary>
	void SetupPowers()
	{
		if ( PowersCount >= 1 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[0]; 
			string iconName = Sheets.powerItemSheet.shopItemDefinitions[ShopItemSheetUtil.kindToString((int)battlePower.kind, ShopItemSheetUtil.ShopType.POWER_SHOP)].levels[battlePower.level - 1].iconName;
			p1on.spriteName = powerString(iconName);
			p1gray.spriteName = powerStringGray(iconName);	
		}
		if ( PowersCount >= 2 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[1];
			string iconName = Sheets.powerItemSheet.shopItemDefinitions[ShopItemSheetUtil.kindToString((int)battlePower.kind, ShopItemSheetUtil.ShopType.POWER_SHOP)].levels[battlePower.level - 1].iconName;
			p2on.spriteName = powerString(iconName);
			p2gray.spriteName = powerStringGray(iconName);	
		}
		if ( PowersCount >= 3 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[2];
			string iconName = Sheets.powerItemSheet.shopItemDefinitions[ShopItemSheetUtil.kindToString((int)battlePower.kind, ShopItemSheetUtil.ShopType.POWER_SHOP)].levels[battlePower.level - 1].iconName;
			p3on.spriteName = powerString(iconName);
			p3gray.spriteName = powerStringGray(iconName);	
		}
		
		if ( PowersCount <= 2 && !dragonAvailable ) {
			p3button.gameObject.SetActive(false);
		}
		if ( PowersCount <= 1 && dragonAvailable ) {
			p3button.gameObject.SetActive(false);
		}
		if ( PowersCount <= 1 && !dragonAvailable ) {
			p2button.gameObject.SetActive(false);
		}
		if ( PowersCount <= 0 && dragonAvailable ) {
			p2button.gameObject.SetActive(false);
		}
		if ( PowersCount <= 0 && !dragonAvailable ) {
			p1button.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Runs in this order each frame: latches, counters, power fills, the dragon slot, upgrade and
	/// summon buttons, the revive countdown, the wave ring, the enemy arrow and the revive opening.
	/// </summary>
	void Update () 
	{
		
		if (Game.manager.theBase.isDead) 
		{
			if (!baseDead) {
				baseCracked.gameObject.SetActive(true);
			}
			baseDead = true;
		}
		
		if (HQ.center.playerState.towerHPIncrease > 0) 
		{
			if (!towerUp) {
				towerPower.gameObject.SetActive(true);
			}
			towerUp = true;
		}
		
		// Hides the damage blink once the 0.3 s set by BaseHealthChanged has run out.
		if (blinkBaseTime > 0.0f) 
		{
			blinkBaseTime -= Time.deltaTime;
			if (blinkBaseTime <= 0.0f) {
				baseBlink.gameObject.SetActive(false);
			}
		}
		
		
		if(!Mathf.Approximately(playerHealth, Game.manager.thePlayer.traits.health))
		{
			playerHealth = Game.manager.thePlayer.traits.health;
		}

		// A change in ore can change whether the floor upgrade is affordable, so the upgrade
		// button is refreshed along with the counter target. The label text is rewritten only on
		// frames when the delayed counter reports a new value.
		if(lastOre != Game.manager.Ore)
		{
			lastOre = Game.manager.Ore;
			RefreshUpgradeButton();
			delayedOreCounter.SetTargetValue(lastOre);
		}
		if(delayedOreCounter.valueChanged(Game.manager.Ore))
		{
			oreLabel.text = delayedOreCounter.value.ToString();
		}
		
		if(lastGems != Game.manager.Gems)
		{
			lastGems = Game.manager.Gems;
			
			delayedGemCounter.SetTargetValue(Game.manager.Gems);
		}
		if(delayedGemCounter.valueChanged(Game.manager.Gems))
		{
			gemLabel.text = delayedGemCounter.value.ToString();
		}
		// Regular powers fill as 1 minus the player's cooldown percent: 0.25 of the cooldown left
		// shows 0.75 filled. A footman slot is skipped here because UpdateSummonButtons fills it
		// from footmanTimer.
		if ( PowersCount >= 1 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[0];
			if (battlePower.kind != PowerSheet.Kind.FOOTMAN) {
				fillPowerIcon1 (1.0f - Game.manager.thePlayer.GetPower (battlePower.kind).cooldownPercent);
			}
		}
		
		if ( PowersCount >= 2 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[1];
			if (battlePower.kind != PowerSheet.Kind.FOOTMAN) {
				fillPowerIcon2 (1.0f - Game.manager.thePlayer.GetPower (battlePower.kind).cooldownPercent);
			}
		}
		if ( PowersCount >= 3 ) {
			BattlePower battlePower = HQ.center.playerState.battlePowers[2];
			if (battlePower.kind != PowerSheet.Kind.FOOTMAN) {
				fillPowerIcon3 (1.0f - Game.manager.thePlayer.GetPower (battlePower.kind).cooldownPercent);
			}
		}		

		// With no breath timer the dragon slot shows full (1 - 0). When the breath timer finishes,
		// the timer is set to null, the gem price badge appears if the free breaths are used up,
		// and the slot is filled again.
		if ( dragonAvailable ) {
			float dragonPercent;
			if ( dragonTimer == null ) {
				dragonPercent = 0.0f;
			} else {
				dragonPercent = dragonTimer.percent;
			}
			if ( dragonButtonIndex == 0 ) {
				fillPowerIcon1(1.0f - dragonPercent);
			}
			if ( dragonButtonIndex == 1 ) {
				fillPowerIcon2(1.0f - dragonPercent);
			}
			if ( dragonButtonIndex == 2 ) {
				fillPowerIcon3(1.0f - dragonPercent);
			}
		
			if ( dragonTimer != null && dragonTimer.finished ) {
				dragonTimer = null;
				if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
					if ( dragonButtonIndex == 0 ) {
						p1gemOrOre.gameObject.SetActive(true);
						p1priceLabel.gameObject.SetActive(true);
						p1priceBackground.gameObject.SetActive(true);
						p1gemOrOre.spriteName = "money2";
						p1priceLabel.text = dragon.breathPriceGems.ToString();
					}
					if ( dragonButtonIndex == 1 ) {
						p2gemOrOre.gameObject.SetActive(true);
						p2priceLabel.gameObject.SetActive(true);
						p2priceBackground.gameObject.SetActive(true);
						p2gemOrOre.spriteName = "money2";
						p2priceLabel.text = dragon.breathPriceGems.ToString();
					}
					if ( dragonButtonIndex == 2 ) {
						p3gemOrOre.gameObject.SetActive(true);
						p3priceLabel.gameObject.SetActive(true);
						p3priceBackground.gameObject.SetActive(true);
						p3gemOrOre.spriteName = "money2";
						p3priceLabel.text = dragon.breathPriceGems.ToString();
					}
				}
				if(dragonButtonIndex==0){ p1on.fillAmount = 1.0f; }
				if(dragonButtonIndex==1){ p2on.fillAmount = 1.0f; }
				if(dragonButtonIndex==2){ p3on.fillAmount = 1.0f; }
			}
		} else {
			SetDragonIcon();
		}
		
		UpdateUpgradeButton();
		UpdateSummonButtons();
		UpdateReviveMenu();
		
		// Ring fill is 1 - currentTime / waveTimerMax: with a 15 s countdown and currentTime 5 it
		// shows about 0.667. The check against zero avoids dividing by a zero countdown.
		if(!waveButtonDisabled){
			waveButtonTimer.Update();
			if(waveTimerActive) {
				if(waveTimerMax!=0.0f) {
					UpdateWaveTimer((1.0f-(waveButtonTimer.currentTime/waveTimerMax)));	
				}
			}
		}
		
		UpdateEnemyIndicator();
		if ( HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.TIMED_VICTORY ) {
			timerLabel.text = Game.manager.FormattedLevelTime();
		}

        // Ticks the appear delay. On the first frame after it finishes while a menu is pending,
        // all back-button handlers are cleared, the menu tweens in and the game pauses. The cost
        // shows "Free" only when gemCost() is 0, which needs reviveGemCost to be 0 since the
        // multiplier is at least 1. The countdown is reset to the full cooldown, and
        // allowOpenRevive is set so this runs once.
        if(!reviveAppearTimer.finished)
        {
            reviveAppearTimer.Update();
        }else if(!allowOpenRevive)
        {
            RemoveEventsFromLevel();
            reviveMenuActive = true;
            reviveMenu.SetActive(true);
            reviveMenu.GetComponent<TweenPosition>().PlayForward();
            reviveMenu.GetComponent<TweenScale>().PlayForward();
            Game.manager.Pause(true);
            reviveLabel.text = "Revive?";
            if (gemCost() == 0)
            {
                gemNumberLabel.text = "Free";
            }
            else
            {
                gemNumberLabel.gameObject.SetActive(true);
                gemNumberLabel.text = gemCost().ToString();
            }
            reviveTicker = Sheets.gameSheet.reviveCooldown;
            UpdateReviveTimer(0.0f);
            allowOpenRevive = true;
        }
		
	}
	
	/// <summary>
	/// Scans every floor above the player's floor index for an enemy more than 5 units higher than
	/// the player. On the top floor, where no floor is above, the arrow is hidden. The break leaves
	/// only the current floor's loop, but any detection keeps the arrow on.
	/// </summary>
	private void UpdateEnemyIndicator()
	{
		int currentFloorIndex = Tower.sharedTower.GetFloorIndexFromWorldPos(Game.manager.thePlayer.mytransform.position);
		int startIndex = currentFloorIndex + 1;
		
		if(startIndex >= Tower.sharedTower.floors.Count){
			enemyIndicator.gameObject.SetActive(false);
		}else{
			bool enemyDetected = false;
			for(int i = startIndex; i < Tower.sharedTower.floors.Count; ++i)
			{
				Floor floor = Tower.sharedTower.floors[i];
				foreach(NPC npc in floor.enemies)
				{
					if(npc.mytransform.position.y - Game.manager.thePlayer.mytransform.position.y > 5)
					{
						if(!enemyIndicator.gameObject.activeInHierarchy)
						{
							enemyIndicator.gameObject.SetActive(true);
						}
						enemyDetected = true;
						break;
					}
				}
			}
			
			if(!enemyDetected)
			{
				enemyIndicator.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns at once while no dragon definition is loaded, and acts only once the free breaths
	/// are used up. When the price is affordable and the button is inactive, the button is disabled
	/// and the price is shown; when it is not affordable and the button is active, the price and
	/// the button are hidden.
	/// </summary>
	private void SetDragonIcon()
	{
		if ( dragon == null ) { return; }
		
		if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
			if ( Game.manager.Gems >= dragon.breathPriceGems ) {
				if ( dragonButtonIndex == 0 && !p1button.gameObject.activeInHierarchy ) {
					p1button.transform.GetComponent<UIButton>().isEnabled = false;
					p1priceLabel.gameObject.SetActive(true);
					p1priceLabel.text = dragon.breathPriceGems.ToString();
				}
				if ( dragonButtonIndex == 1 && !p2button.gameObject.activeInHierarchy ) {
					p2button.transform.GetComponent<UIButton>().isEnabled = false;
					p2priceLabel.gameObject.SetActive(true);
					p2priceLabel.text = dragon.breathPriceGems.ToString();
				}
				if ( dragonButtonIndex == 2 && !p3button.gameObject.activeInHierarchy ) {
					p3button.transform.GetComponent<UIButton>().isEnabled = false;
					p3priceLabel.gameObject.SetActive(true);
					p3priceLabel.text = dragon.breathPriceGems.ToString();
				}
			} else {
				if ( dragonButtonIndex == 0 && p1button.gameObject.activeInHierarchy ) {
					p1priceLabel.gameObject.SetActive(false);
					p1button.gameObject.SetActive(false);
				}
				if ( dragonButtonIndex == 1 && p2button.gameObject.activeInHierarchy ) {
					p2priceLabel.gameObject.SetActive(false);
					p2button.gameObject.SetActive(false);
				}
				if ( dragonButtonIndex == 2 && p3button.gameObject.activeInHierarchy ) {
					p3priceLabel.gameObject.SetActive(false);
					p3button.gameObject.SetActive(false);
				}
			}
		}
	}
	
	#region UpdateUpgradeButton ========================================
	/// <summary>
	/// A change of hero floor triggers a full refresh, which also stores the new floor. Otherwise
	/// only the button's active state is synced with upgradeIconWantsToBeShown.
	/// </summary>
	private void UpdateUpgradeButton()
	{
		int heroFloor = Tower.sharedTower.HeroFloor();
		if(heroFloor != lastKnownHeroFloor)
		{
			RefreshUpgradeButton();
			return;			
		}else if(upgradeIconWantsToBeShown)
		{
			if(!upgradeFloorButton.gameObject.activeInHierarchy)
			{
				upgradeFloorButton.gameObject.SetActive(true);
			}
		}else
		{
			if(upgradeFloorButton.gameObject.activeInHierarchy)
			{
				upgradeFloorButton.gameObject.SetActive(false);
			}
		}
	}
	#endregion UpdateUpgradeButton
	
	/// <summary>
	/// isUpgradeButtonActive also overwrites lastKnownHeroFloor, so the floor index used below is
	/// the current one. The shop entry is indexed by the floor's level itself, one past the level -
	/// 1 indexing that SetupPowers uses for a power's current level.
	/// </summary>
	private void RefreshUpgradeButton()
	{
		lastKnownHeroFloor = Tower.sharedTower.HeroFloor();

		if(isUpgradeButtonActive())
		{
			FloorDefinition floorDef = HQ.center.currentIsland.myTower.floors[lastKnownHeroFloor];
			ShopItemDefinition shopDef = Sheets.floorItemSheet.shopItemDefinitions[floorDef.kind.ToString()];
			string icon = shopDef.levels[floorDef.level].iconName;
			upgradeFloorIcon.spriteName = icon;
			upgradeFloorIconGray.spriteName = icon + "_gray";
			
			
			// When affordable, the child arrow sprite turns full white, the icon shows and the
			// button is enabled. Otherwise the arrow is dimmed to 0.4 gray, the scale is reset to
			// 1, the icon is hidden and the button is disabled. The price text is written in both
			// cases.
			if(shopDef.levels[floorDef.level].costOre <= Game.manager.Ore)
			{
				UISprite[] sprites = upgradeFloorButton.GetComponentsInChildren<UISprite>(true);
				for(int i = 0; i < sprites.Length;++i)
				{
					if(sprites[i].name == "upgradeArrowUp"){
						sprites[i].color = new Color(1f,1f,1f,1f);	
					}
				}
				upgradeFloorIcon.gameObject.SetActive(true);
				upgradeFloorButton.isEnabled = true;
				
			}else 
			{
				upgradeFloorButton.gameObject.transform.localScale = new Vector3(1,1,1);
				UISprite[] sprites = upgradeFloorButton.GetComponentsInChildren<UISprite>(true);
				for(int i = 0; i < sprites.Length;++i)
				{
					if(sprites[i].name == "upgradeArrowUp"){
						sprites[i].color = new Color(0.4f,0.4f,0.4f,1f);	
					}
				}
				upgradeFloorIcon.gameObject.SetActive(false);
				upgradeFloorButton.isEnabled = false;
			}
			
			upgradeFloorPrice.text = shopDef.levels[floorDef.level].costOre.ToString();
			upgradeIconWantsToBeShown = true;
		}else
		{
			upgradeIconWantsToBeShown = false;
		}
		if(upgradeIconWantsToBeShown)
		{
			if(!upgradeFloorButton.gameObject.activeInHierarchy)
			{
				upgradeFloorButton.gameObject.SetActive(true);
			}
		}else
		{
			if(upgradeFloorButton.gameObject.activeInHierarchy)
			{
				upgradeFloorButton.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns false when HeroFloor reports int.MaxValue. Otherwise it returns true when the placed
	/// floor's level is below the level unlocked for that floor kind in map state: a level 1 floor
	/// with currentLevel 2 can upgrade, and one at level 2 cannot. It also stores the hero floor as
	/// a side effect.
	/// </summary>
	public bool isUpgradeButtonActive()
	{
		int heroFloor = Tower.sharedTower.HeroFloor();
		lastKnownHeroFloor = heroFloor;
		if(heroFloor == int.MaxValue){
			return false;
		}
		
		FloorDefinition floorDef = HQ.center.currentIsland.myTower.floors[lastKnownHeroFloor];
		return floorDef.level < HQ.center.mapState.floorItemStates[(int)floorDef.kind].currentLevel;
	}
	
	/// <summary>
	/// When the footman costs more ore than the player has, its button is disabled and the price
	/// shown, with the lit sprite hidden once the cooldown is over. When affordable, the button is
	/// enabled unless the tutorial blocks it. The cooldown then fills the slot as 1 - currentTime /
	/// footmanCooldown: a 10 s cooldown with currentTime 4 gives 0.6.
	/// </summary>
	private void UpdateSummonButtons()
	{
		//===Footman button ======
		if(footmanAvailable)
		{
			if(HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre() > Game.manager.Ore)
			{
				if(footmanButtonIndex == 0)
				{
					p1button.transform.GetComponent<UIButton>().isEnabled = false;
					p1priceLabel.gameObject.SetActive(true);
					p1priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					if(footmanTimer.finished)
					{
						p1on.gameObject.SetActive(false);
					}else{
						p1on.gameObject.SetActive(true);
					}
				}
				if(footmanButtonIndex == 1){
					p2button.transform.GetComponent<UIButton>().isEnabled = false;
					p2priceLabel.gameObject.SetActive(true);
					p2priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					if(footmanTimer.finished)
					{
						p2on.gameObject.SetActive(false);
					}else{
						p2on.gameObject.SetActive(true);
					}
				}
				if(footmanButtonIndex == 2){
					p3button.transform.GetComponent<UIButton>().isEnabled = false;
					p3priceLabel.gameObject.SetActive(true);
					p3priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					if(footmanTimer.finished)
					{
						p3on.gameObject.SetActive(false);
					}else{
						p3on.gameObject.SetActive(true);
					}
				}
				
				
			}else
			{
				if(footmanButtonIndex == 0 && !tutorialBlockEnableFootman)
				{
					p1button.transform.GetComponent<UIButton>().isEnabled = true;
					p1priceLabel.gameObject.SetActive(true);
					p1priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					p1on.gameObject.SetActive(true);
				}
				if(footmanButtonIndex == 1 && !tutorialBlockEnableFootman){
					p2button.transform.GetComponent<UIButton>().isEnabled = true;
					p2priceLabel.gameObject.SetActive(true);
					p2priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					p2on.gameObject.SetActive(true);
				}
				if(footmanButtonIndex == 2 && !tutorialBlockEnableFootman){
					p3button.transform.GetComponent<UIButton>().isEnabled = true;
					p3priceLabel.gameObject.SetActive(true);
					p3priceLabel.text = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre().ToString();
					p3on.gameObject.SetActive(true);
				}
			}
			
			if(!footmanTimer.finished)
			{
				footmanTimer.Update();
				if(footmanButtonIndex == 0){
					fillPowerIcon1(1.0f-footmanTimer.currentTime/Sheets.gameSheet.footmanCooldown);
				}
				if(footmanButtonIndex == 1){
					fillPowerIcon2(1.0f-footmanTimer.currentTime/Sheets.gameSheet.footmanCooldown);
				}
				if(footmanButtonIndex == 2){
					fillPowerIcon3(1.0f-footmanTimer.currentTime/Sheets.gameSheet.footmanCooldown);
				}
			}
		}
		// The mage button uses the same fill formula with mageCooldown, and its fill stops
		// updating once the timer finishes.
		if(!mageTimer.finished)
		{
			mageTimer.Update();
			summonMageButton.fillAmount = 1.0f-mageTimer.currentTime/Sheets.gameSheet.mageCooldown;
		}
	}
	
	//take percent
	float p1FillForEff = 1.0f;
	/// <summary>
	/// A footman sprite is left unchanged while the tutorial blocks it. The ready effect fires on
	/// the rising edge only, when the fill reaches exactly 1.0 from below. Slot 1 alone also
	/// reports this to the power tutorial.
	/// </summary>
	private void fillPowerIcon1(float fillAmount)
	{
		if(p1on.spriteName == "FOOTMAN" && tutorialBlockEnableFootman){return;}
			
			p1on.fillAmount = fillAmount;
		
		if (fillAmount == 1.0f && p1FillForEff < 1.0f) {
			p1effect.startEffect();
            EventManager.manager.powerTutorial(false, true);
        }
			p1FillForEff = fillAmount;
	}
	float p2FillForEff = 1.0f;
	/// <summary>
	/// Same as fillPowerIcon1 for slot 2, without the tutorial report.
	/// </summary>
	private void fillPowerIcon2(float fillAmount)
	{
		if(p2on.spriteName == "FOOTMAN" && tutorialBlockEnableFootman){return;}
		
		p2on.fillAmount = fillAmount;
		
		if (fillAmount == 1.0f && p2FillForEff < 1.0f) {
			p2effect.startEffect();
		}
		p2FillForEff = fillAmount;
		
	}
	float p3FillForEff = 1.0f;
	/// <summary>
	/// Same as fillPowerIcon1 for slot 3, without the tutorial report.
	/// </summary>
	private void fillPowerIcon3(float fillAmount)
	{
		if(p3on.spriteName == "FOOTMAN" && tutorialBlockEnableFootman){return;}
			
		p3on.fillAmount = fillAmount;
		
		if (fillAmount == 1.0f && p3FillForEff < 1.0f) {
			p3effect.startEffect();
		}
		p3FillForEff = fillAmount;
	}
	
	/// <summary>
	/// While true, the footman button is not enabled and its fill is frozen by the fillPowerIcon
	/// methods.
	/// </summary>
	[HideInInspector]
	public bool tutorialBlockEnableFootman = false;
	/// <summary>
	/// True from the moment Update opens the revive menu until CloseReviveMenu. RealMoneyShopClosed
	/// keeps the game paused while it is set.
	/// </summary>
	[HideInInspector]
	public bool reviveMenuActive = false;

   

	/// <summary>
	/// Freezes the revive countdown while the pause panel, a rewarded video or a gem purchase is in
	/// progress.
	/// </summary>
	[HideInInspector]
	public bool stopReviveTicking = false;
	[HideInInspector]
	public bool reviveExitAnimationFinished = false;
	
	[HideInInspector]
	private float reviveTicker = 0.0f;
	/// <summary>
	/// Revives used this level. It doubles the gem cost each time and limits the free video revive
	/// to the first death.
	/// </summary>
	private int timesRevived = 0;
	[HideInInspector]
	public int timesRevivedForGA = 0;
	[HideInInspector]
	public int timesRevivedFreeVideoForGA = 0;
	/// <summary>
	/// Counts down with RealTime.deltaTime, NGUI's unscaled time, rather than Time.deltaTime,
	/// because the menu keeps the game paused. When the ticker runs out the revive is declined
	/// through ReviveNoClicked.
	/// </summary>
	private void UpdateReviveMenu(){
		if(stopReviveTicking) { return; }
		
		if(reviveMenuActive)
		{
			if(reviveTicker > 0)
			{
				reviveTicker -= RealTime.deltaTime;
				// Fraction of the countdown left: with a 5 s cooldown and 2 s left it gives 0.4.
				float amount = reviveTicker / Sheets.gameSheet.reviveCooldown;
	
				UpdateReviveTimer(amount);
			}else
			{
				ReviveNoClicked();
			}
		}
	}
	
	/// <summary>
	/// The dot rides a circle of radius 29.5 with angle π/2 - amount·2π. Amount 1 puts it at the
	/// top (0, 29.5), 0.75 at the right (29.5, 0) and 0.5 at the bottom, so it runs clockwise as
	/// time drains.
	/// </summary>
	private void UpdateReviveTimer(float amount)
	{
		reviveCDIcon.fillAmount = amount;
		
		float angle = Mathf.PI/2-amount*Mathf.PI*2;
		reviveDot.transform.localPosition = new Vector3(-29.5f*Mathf.Cos(angle), 29.5f*Mathf.Sin(angle),0);
	}
	
	/// <summary>
	/// Same ring math on a radius of 21, with the center shifted 8 units right: amount 0 gives (8,
	/// 21) at the top, and 0.25 gives (29, 0).
	/// </summary>
	private void UpdateWaveTimer(float amount)
	{
		waveButtonFill.fillAmount = amount;
		if(!nextWaveArrowGreen.gameObject.activeSelf){
			nextWaveArrowGreen.gameObject.SetActive(true);
		}
		
		float angle = Mathf.PI/2-amount*Mathf.PI*2;
		waveDot.transform.localPosition = new Vector3(8+21f*Mathf.Cos(angle), 21f*Mathf.Sin(angle),0);
	}
	
	/// <summary>
	/// Gem cost doubles with each revive: with reviveGemCost 10 it is 10, then 20, then 40.
	/// </summary>
	private int gemCost()
	{
		return Sheets.gameSheet.reviveGemCost * Mathf.RoundToInt((Mathf.Pow(2, timesRevived)));
	}
	
	/// <summary>
	/// Definition of the dragon in play, and free or paid breaths used this level, set back to 0 in
	/// Start. dragonButtonIndex is the slot index of the dragon, or -1 when it has no slot.
	/// </summary>
	private DragonDef dragon;
	private int dragonBreathsUsed = 0;
	private bool dragonAvailable = false;
	private int dragonButtonIndex = -1;
	/// <summary>
	/// Spawns the dragon on the roof only if none exists. Its level comes from the power shop entry
	/// whose name matches the dragon, and the prefab name becomes
	/// "&lt;prefabName&gt;_lvl&lt;currentLevel&gt;". If no entry matches, kind index 0 is used. The
	/// quaternion (0,1,0,0) turns it 180° about Y.
	/// </summary>
	private void CreateDragon()
	{
		if(Game.manager.dragon == null)
		{
			int dragonKind = 0;
			foreach(KeyValuePair<string, ShopItemDefinition> entry in Sheets.powerItemSheet.shopItemDefinitions)
			{
				ShopItemDefinition def = entry.Value;
				if(def.name == dragon.name)
				{
					dragonKind = def.kind;
					break;
				}
			}

			string prefabName = dragon.prefabName
				+ "_lvl" + HQ.center.mapState.powerItemStates[dragonKind].currentLevel;
			
			Game.manager.dragon = WaveManager.manager.CreateAgentNotInWave(prefabName, Tower.sharedTower.roofPos);
			Game.manager.dragon.gameObject.transform.rotation = new Quaternion(0,1,0,0);
		}
	}
	
	/// <summary>
	/// Hides each power button along with its parent container.
	/// </summary>
	public static void DisablePowerButtons()
	{
		if(manager != null){
			manager.p1button.gameObject.SetActive(false);
            manager.p1button.gameObject.transform.parent.gameObject.SetActive(false);
            manager.p2button.gameObject.SetActive(false);
			manager.p2button.gameObject.transform.parent.gameObject.SetActive(false);
            manager.p3button.gameObject.SetActive(false);
			manager.p3button.gameObject.transform.parent.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Re-shows all three buttons and their parents, then SetupPowers hides the ones with no power
	/// or dragon assigned. That call must come after the activation.
	/// </summary>
	public static void EnablePowerButtons()
	{
		if(manager != null){
			manager.p1button.gameObject.SetActive(true);
			manager.p1button.gameObject.transform.parent.gameObject.SetActive(true);
			manager.p2button.gameObject.SetActive(true);
            manager.p2button.gameObject.transform.parent.gameObject.SetActive(true);
			manager.p3button.gameObject.SetActive(true);
			manager.p3button.gameObject.transform.parent.gameObject.SetActive(true);

			manager.SetupPowers();		
		}
	}
	
	public static void DisableBuildButton()
	{
		manager.buildPanel.DisableIcons();
	}
	public static void EnableBuildButton()
	{
		manager.buildPanel.gameObject.SetActive(true);
		
	}
	
	/// <summary>
	/// Hides the next-wave button and stops the countdown. EnableWaveTimer only clears the flag,
	/// and the button returns at the next WaveCountdownStart or WaveStarted.
	/// </summary>
	public static void DisableWaveTimer()
	{
		if(manager != null){
			manager.waveButton.gameObject.SetActive(false);
			manager.waveButtonDisabled = true;
		}
	}
	public static void EnableWaveTimer()
	{
		if(manager != null){
			manager.waveButtonDisabled = false;
		}
	}
	
	public static void ShowWaveProgressBar(bool show)
	{
		if(manager != null){
			manager.waveProgressBar.gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Leaving mid-level counts as an abandon and a defeat. During the tutorial the towers are
	/// restored or saved and the main menu loads; otherwise the map loads.
	/// </summary>
	public void GoToMainMenu()
	{
		HQ.center.markItemsAsUnlockedAfterUseInTutorial();
        RemoveEventsFromLevel();
		HQ.center.gameAnalyticsEvents.levelAbandoned();
        
		if(HQ.center.mapState.tutorialNotFinished())
		{
			Game.manager.Defeat();
			Game.manager.restoreOrSaveTowers();
			HQ.LoadMenu();
		}else
		{
			Game.manager.Defeat();
			LevelLoader.LoadMap(true, false);
		}
	}
	
	
	
	/// <summary>
	/// Toggles the pause and the panel together, and the revive countdown freezes while the panel
	/// is up. Outside the tutorial, pausing routes the back button to Pause, so back resumes the
	/// game; resuming routes it back to PauseGameNotBackButtonPressed. In the tutorial only
	/// PauseGameNotBackButtonPressed is added while paused and removed on resume.
	/// </summary>
	public void Pause()
	{
        AudioController.Play("button");
        
        Game.manager.TogglePause();
		pausePanel.SetActive(!pausePanel.activeInHierarchy);
        stopReviveTicking = pausePanel.activeInHierarchy;

        
        if(HQ.center.playerState.PlayerIsInTutorialLevel){
            EventManager.manager.onBackButtonClick -= Pause;

            if (Game.manager.isPaused){
                Debug.Log(">>> Prijavio Back !! ");
                EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
            }else{
                Debug.Log(">>> Odjavio Back !! ");
                EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
            }
        }else{
            if (Game.manager.isPaused){
                Debug.Log(">>> Odjavio Back   Prijavio pauzu!! ");
                EventManager.manager.onBackButtonClick += Pause;
                EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
            }else{
                Debug.Log(">>> Prijavio Back  Odjavio  pauzu!! ");
                EventManager.manager.onBackButtonClick -= Pause;
                EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
            }
        }
    }
	
	/// <summary>
	/// Acts only in the scene named "level". In the tutorial it always resumes; otherwise it
	/// toggles, and pausing also marks a dialog as on screen. It unsubscribes itself every time, so
	/// the code that later resumes or closes (Pause, AnPauseGameFromDialogBox, CloseReviveMenu) has
	/// to subscribe it again.
	/// </summary>
	public void PauseGameNotBackButtonPressed()
	{
        if (Application.loadedLevelName == "level") {
            AudioController.Play("button");
            if (HQ.center.playerState.PlayerIsInTutorialLevel) {
                Debug.Log(">>> Odjavio  Back !! ");
                EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
                Debug.Log(">>> OVO-1!! ");
                Game.manager.Pause(false);
                pausePanel.SetActive(false);
            } else {
                if (Game.manager.isPaused) {
                    Debug.Log("Brmmm 1");
                    EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
                    Game.manager.Pause(false);
                    pausePanel.SetActive(false);
                } else {
                    BackButtonMenager.dialogBoxOnScreen = true;
                    Debug.Log("Brmmm 2");
                    EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
                    Game.manager.Pause(true);
                    pausePanel.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Resumes after a dialog and routes the back button to the normal pause handler again.
    /// </summary>
    public void AnPauseGameFromDialogBox(){
        if(Application.loadedLevelName == "level"){
            BackButtonMenager.dialogBoxOnScreen = false;
            Debug.Log("Dialog se odpauziro");
            EventManager.manager.onBackButtonClick -= AnPauseGameFromDialogBox;
            EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
            Game.manager.Pause(false);
            pausePanel.SetActive(false);
        }

    }
    /// <summary>
    /// Pauses or resumes according to the argument, and in either case routes the back button to
    /// Pause.
    /// </summary>
    public void PauseIfGameNotInFokus(bool pause)
	{
        Debug.Log(">>> PauseIfGameNotInFokus!! ");
        EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
        EventManager.manager.onBackButtonClick += Pause;
        gameInFokus = true;
        AudioController.Play("button");
		Game.manager.Pause(pause);
		pausePanel.SetActive(pause);
	}
	
	/// <summary>
	/// Does nothing once the battle is over; otherwise it refreshes the floor-upgrade button.
	/// </summary>
	public void BuildFloorMenu() 
	{
		if(battleOver) {
			return;
		}
		
		RefreshUpgradeButton();
	}
	
	/// <summary>
	/// Re-checks that the upgrade is unlocked and affordable, then spends the ore, logs the upgrade
	/// and upgrades the floor at the hero. It then reads the floor definition again, and if the new
	/// level has reached the unlocked level it hides the button. If the ore is short it also hides
	/// the button. The refresh that follows recomputes the real state either way.
	/// </summary>
	public void UpgradeFloor()
	{
		if(Game.manager.thePlayer.isDead){ return; }
		
		int heroFloor = Tower.sharedTower.HeroFloor();
		if(heroFloor != int.MaxValue)
		{
			FloorDefinition floorDef = HQ.center.currentIsland.myTower.floors[lastKnownHeroFloor];
			if(floorDef.level < HQ.center.mapState.floorItemStates[(int)floorDef.kind].currentLevel)
			{
				ShopItemDefinition shopDef = Sheets.floorItemSheet.shopItemDefinitions[floorDef.kind.ToString()];
				int upgradeCost = shopDef.levels[floorDef.level].costOre;
				if(upgradeCost <= Game.manager.Ore)
				{
					Game.manager.SpendOre(upgradeCost);
					
					incrementUpgradedFloorForGA(floorDef.kind.ToString());
					
					Tower.sharedTower.UpgradeFloorAtHero();	
					
					floorDef = HQ.center.currentIsland.myTower.floors[lastKnownHeroFloor];
					if(floorDef.level >= HQ.center.mapState.floorItemStates[(int)floorDef.kind].currentLevel)
					{
						upgradeFloorButton.gameObject.SetActive(false);
						upgradeFloorIcon.gameObject.SetActive(false);
					}
				}else
				{
					upgradeFloorButton.gameObject.SetActive(false);
					upgradeFloorIcon.gameObject.SetActive(false);
				}
			}
			
			RefreshUpgradeButton();
			
			Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();
		}
	}
	
	/// <summary>
	/// Each kind goes into the first slot that already holds it or is empty: the sequence A, B, A
	/// leaves slot 1 as A with 2 and slot 2 as B with 1. A fourth distinct kind is not counted.
	/// </summary>
	public void incrementUpgradedFloorForGA(string kind)
	{
		if (upgradedFloor1KindForGA == kind || upgradedFloor1KindForGA == string.Empty) {
			if (upgradedFloor1KindForGA == string.Empty) {
				upgradedFloor1KindForGA = kind;
			}
			timesUpgradedFloor1ForGA++;
		} else if (upgradedFloor2KindForGA == kind || upgradedFloor2KindForGA == string.Empty) {
			if (upgradedFloor2KindForGA == string.Empty) {
				upgradedFloor2KindForGA = kind;
			}
			timesUpgradedFloor2ForGA++;
		} else if (upgradedFloor3KindForGA == kind || upgradedFloor3KindForGA == string.Empty) {
			if (upgradedFloor3KindForGA == string.Empty) {
				upgradedFloor3KindForGA = kind;
			}
			timesUpgradedFloor3ForGA++;
		}
	}
	
	/// <summary>
	/// Uses the floor index, from 1 to 3, to pick the slot, and records the kind only on that
	/// slot's first use. Other index values are ignored.
	/// </summary>
	public void incrementUsedFloorForGA(string kind, int floorIndex)
	{
		if (floorIndex == 1) {
			if (usedFloor1KindForGA == string.Empty) {
				usedFloor1KindForGA = kind;
			}
			timesUsedFloor1ForGA++;
		} else if (floorIndex == 2) {
			if (usedFloor2KindForGA == string.Empty) {
				usedFloor2KindForGA = kind;
			}
			timesUsedFloor2ForGA++;
		} else if (floorIndex == 3) {
			if (usedFloor3KindForGA == string.Empty) {
				usedFloor3KindForGA = kind;
			}
			timesUsedFloor3ForGA++;
		}
	}
	
	/// <summary>
	/// Same slot rule as incrementUsedFloorForGA, indexed by power button from 1 to 3.
	/// </summary>
	private void incrementUsedPowerForGA(string kind, int powerIndex)
	{
		if (powerIndex == 1) {
			if (usedPower1KindForGA == string.Empty) {
				usedPower1KindForGA = kind;
			}
			timesUsedPower1ForGA++;
		} else if (powerIndex == 2) {
			if (usedPower2KindForGA == string.Empty) {
				usedPower2KindForGA = kind;
			}
			timesUsedPower2ForGA++;
		} else if (powerIndex == 3) {
			if (usedPower3KindForGA == string.Empty) {
				usedPower3KindForGA = kind;
			}
			timesUsedPower3ForGA++;
		}
	}
	
	/// <summary>
	/// Finds the dragon's kind name by matching its name against power shop entries and converting
	/// the entry's kind to the PowerSheet.Kind name. If there is no match, an empty kind is logged.
	/// </summary>
	private void incrementUsedDragonForGA(int dragonIndex)
	{
		string dragonKind = string.Empty;
		foreach(KeyValuePair<string, ShopItemDefinition> entry in Sheets.powerItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition def = entry.Value;
			PowerSheet.Kind kind = (PowerSheet.Kind)def.kind;
			if(dragon.name == def.name)
			{
				dragonKind = kind.ToString();
				break;
			}
		}
		if (dragonIndex == 1) {
			incrementUsedPowerForGA(dragonKind, 1);
		} else if (dragonIndex == 2) {
			incrementUsedPowerForGA(dragonKind, 2);
		} else if (dragonIndex == 3) {
			incrementUsedPowerForGA(dragonKind, 3);
		}
	}
	
	/// <summary>
	/// Checks the footman slot first, then the dragon slot, then a regular power. Analytics counts
	/// a use only when the slot was full at the press; the summon and dragon calls start timers and
	/// leave the fill for later frames to change. Only regular powers are refused after the battle
	/// is over.
	/// </summary>
	public void UsePower1()
	{
		if(Game.manager.thePlayer.isDead){ return; }
		
        if ( footmanButtonIndex == 0 ) {
			SummonFootman();
			if (p1on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(PowerSheet.Kind.FOOTMAN.ToString(), 1);
			}
		} else if ( dragonButtonIndex == 0 ) {
			UseDragon(p1priceLabel);
			if (p1on.fillAmount >= 1.0f) {
				incrementUsedDragonForGA(1);
			}
		} else {
            if (battleOver)
                return;
		
			BattlePower battlePower = HQ.center.playerState.battlePowers[0];
			if (p1on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(battlePower.kind.ToString(), 1);
			}
			Game.manager.thePlayer.Receive(Message.USE_POWER, null, battlePower.kind);
            EventManager.manager.powerTutorial(true, false);
		}
	}
	/// <summary>
	/// Same dispatch as UsePower1 for slot 2 (index 1), without the tutorial report.
	/// </summary>
	public void UsePower2()
	{
		if(Game.manager.thePlayer.isDead){ return; }
		if ( footmanButtonIndex == 1 ) {
			SummonFootman();
			if (p2on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(PowerSheet.Kind.FOOTMAN.ToString(), 2);
			}
		} else if ( dragonButtonIndex == 1 ) {
			UseDragon(p2priceLabel);
			if (p2on.fillAmount >= 1.0f) {
				incrementUsedDragonForGA(2);
			}
		} else {
            if (battleOver)
                return;
			BattlePower battlePower = HQ.center.playerState.battlePowers[1];
			if (p2on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(battlePower.kind.ToString(), 2);
			}
			Game.manager.thePlayer.Receive(Message.USE_POWER, null, battlePower.kind);
		}
	}
	/// <summary>
	/// Same dispatch as UsePower1 for slot 3 (index 2), without the tutorial report.
	/// </summary>
	public void UsePower3()
	{
		if(Game.manager.thePlayer.isDead){ return; }
		if ( footmanButtonIndex == 2 ) {
			SummonFootman();
			if (p3on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(PowerSheet.Kind.FOOTMAN.ToString(), 3);
			}
		} else if ( dragonButtonIndex == 2 ) {
			UseDragon(p3priceLabel);
			if (p3on.fillAmount >= 1.0f) {
				incrementUsedDragonForGA(3);
			}
		} else {
            if (battleOver)
                return;
			BattlePower battlePower = HQ.center.playerState.battlePowers[2];
			if (p3on.fillAmount >= 1.0f) {
				incrementUsedPowerForGA(battlePower.kind.ToString(), 3);
			}
			Game.manager.thePlayer.Receive(Message.USE_POWER, null, battlePower.kind);
		}
	}
	/// <summary>
	/// Refused while a breath is cooling down, and a paid breath is refused when gems are short.
	/// With numFreeBreaths 1, the first breath is free and the second costs breathPriceGems. The
	/// dragon's START reply is kept as the cooldown timer that Update watches.
	/// </summary>
	public void UseDragon(UILabel label)
	{
		if(dragonTimer!=null){ return; }
		
		if ( dragonBreathsUsed >= dragon.numFreeBreaths )
		{
			if (dragon.breathPriceGems > Game.manager.Gems) { return; }
		}
		
		dragonTimer = ((Timer)Game.manager.dragon.Receive(Message.START, null, new object[0]));
        EventManager.manager.powerTutorial(true, false);

        label.gameObject.SetActive(false);
		
		if ( dragonBreathsUsed >= dragon.numFreeBreaths ) {
			Game.manager.SpendGems(dragon.breathPriceGems);	
		}
		dragonBreathsUsed++;
		
		Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();	
	}
	
	public void ReplayLevel()
	{
        AudioController.Play("button");
        RemoveEventsFromLevel();
		Game.manager.Replay();
	}

    /// <summary>
    /// Walks the invocation list and removes every handler, whoever added it, so no back-button
    /// handler stays subscribed afterwards.
    /// </summary>
    public void RemoveEventsFromLevel()
    {
        if (EventManager.manager.onBackButtonClick != null)
        {
            foreach (System.Delegate d in EventManager.manager.onBackButtonClick.GetInvocationList())
            {
                EventManager.manager.onBackButtonClick -= ((EventManager.BackButtonDelegate)d);
            }

        }
    }

    /// <summary>
    /// Needs both enough ore and a finished cooldown. It raises the summon event, pays, spawns the
    /// footman, updates the build pointer and restarts the cooldown.
    /// </summary>
    public void SummonFootman()
	{
		int cost = HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].GetCurrentCostOre();
		if(Game.manager.Ore >= cost && footmanTimer.finished)
		{
			EventManager.manager.SummonFootman();
			Game.manager.SpendOre(cost);
			
			WaveManager.manager.CreateFootman();

			Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();
			
			footmanTimer.SetTime(Sheets.gameSheet.footmanCooldown);
		}
	}
	
	/// <summary>
	/// Same pattern for the mage defender, using the mage ore cost and cooldown from the game
	/// sheet.
	/// </summary>
	public void SummonMageDefender()
	{
		if(Game.manager.Ore >= Sheets.gameSheet.mageOreCost && mageTimer.finished)
		{
			Game.manager.SpendOre(Sheets.gameSheet.mageOreCost);
			
			WaveManager.manager.CreateMageDefender();
			
			mageTimer.SetTime(Sheets.gameSheet.mageCooldown);	
		}
	}
	
	/// <summary>
	/// Turns off global back-button handling and arms the one-second delay after which Update opens
	/// the menu. It also makes this death's decision reportable again.
	/// </summary>
	public void OpenReviveMenu()
	{		
        BackButtonMenager.handleBackButton = false;
        reviveAppearTimer.SetTime(1.0f);
		allowOpenRevive = false;
		reviveReported = false;
	}
	
	/// <summary>
	/// Restores back-button handling, disables the Yes button and unpauses. Setting the ticker to 0
	/// stops the countdown drawing. If nothing has been reported yet, the close is logged as a
	/// declined revive.
	/// </summary>
	public void CloseReviveMenu()
	{
        EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
        BackButtonMenager.handleBackButton = true;
        reviveMenuActive = false;
		reviveMenuButtonIsEnabled = false;
		reviveFreeButton.gameObject.GetComponent<TweenPosition>().duration = 0.2f;
		reviveFreeButton.gameObject.GetComponent<TweenPosition>().PlayReverse();
		reviveBackgroundForSpeedUpTimer.SetActive(false);
		if ( Game.manager.isPaused ) {
			Game.manager.Pause(false);
		}
		
		reviveTicker = 0.0f;
		stopReviveTicking = false;
		// A purchase started for this revive no longer revives once the menu is closed.
		RealMoneyShop.shopWithoutRMStore = false;
		
		if ( !reviveReported ) {
			HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner,
									TabTale.GameApplication.Instance.RewardedAds.IsReady,
		                         (Game.manager.Gems >= gemCost()), false, false, false, timesRevived, 0);
			reviveReported = true;
		}
		
	}

	/// <summary>
	/// Runs at the end of both the opening and the closing animation, and reviveMenuActive tells
	/// the two apart. After opening, the free video button appears only for a first revive with an
	/// ad ready; otherwise the Yes button is enabled. After closing, the tween durations are
	/// restored and success or fail is raised according to heroReviveSuccess.
	/// </summary>
	public void ReviveMenuOpenFinished()
	{
		if (reviveMenuActive) {
			reviveTitle.SetActive(true);
			if (timesRevived < 1 && TabTale.GameApplication.Instance.RewardedAds.IsReady)
            {
				reviveFreeButton.gameObject.SetActive(true);
				reviveFreeButton.gameObject.GetComponent<UIButton>().isEnabled = true;
				reviveFreeButton.gameObject.GetComponent<TweenPosition>().PlayForward();
            }
            else
            {
				reviveFreeButton.gameObject.GetComponent<UIButton>().isEnabled = false;
                reviveMenuButtonIsEnabled = true;
				reviveBackgroundForSpeedUpTimer.SetActive(true);
			}

            reviveGlow.SetActive(true);
            reviveGlow.GetComponent<TweenScale>().Play();
            
			reviveExitAnimationFinished = false;
		} else {
			reviveMenu.SetActive(false);
			reviveTitle.SetActive(false);
			reviveMenu.GetComponent<TweenPosition>().duration = 0.3f;
			reviveMenu.GetComponent<TweenScale>().duration = 0.3f;
			reviveFreeButton.gameObject.GetComponent<TweenPosition>().duration = 0.5f;
			reviveExitAnimationFinished = true;
			reviveMenuButtonIsEnabled = false;
			if (heroReviveSuccess) {
				EventManager.manager.HeroReviveSuccess();
                
			} else {
				EventManager.manager.HeroReviveFail();
				if ( !reviveReported ) {
					HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner,
						TabTale.GameApplication.Instance.RewardedAds.IsReady,
						(Game.manager.Gems >= gemCost()), false, false, false, timesRevived, 0);
					reviveReported = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Once the menu has closed, this reverses the menu's own scale and position tweens. While the
	/// menu is still open, it enables the Yes button instead.
	/// </summary>
	public void ReviveMenuFreeButtonFinished()
	{
		if (!reviveMenuActive) {
			reviveFreeButton.gameObject.SetActive(false);
			reviveTitle.SetActive(false);
			reviveMenu.GetComponent<TweenPosition>().duration = 0.2f;
			reviveMenu.GetComponent<TweenScale>().duration = 0.2f;
			reviveMenu.GetComponent<TweenScale>().PlayReverse();
			reviveMenu.GetComponent<TweenPosition>().PlayReverse();
		} else {
			reviveMenuButtonIsEnabled = true;
			reviveBackgroundForSpeedUpTimer.SetActive(true);
		}
	}
	
	[HideInInspector]
	public bool freeReviveVideoisStarted = false;
	/// <summary>
	/// Freezes the countdown while the rewarded video plays, and OnReviveAdsResult handles the
	/// outcome.
	/// </summary>
	public void WatchVideoForFreeRevive()
	{
		stopReviveTicking = true;
		freeReviveVideoisStarted = true;
        GameApplication.Instance.RewardedAds.Show(ApplicationLocation.RewardedAds, OnReviveAdsResult, showPopupFailAsSuccess:true);
	}

	/// <summary>
	/// Only a consumed video revives: it unpauses, counts the revive, clears the footman and dragon
	/// cooldowns, reports and closes. Any other result resumes the countdown.
	/// </summary>
	public void OnReviveAdsResult(IModalHandle handle, PopupResult result)
	{
		Debug.Log("Received Rewarded Ads result");
		if (result.Result == PopupEndResult.ContentConsumed) {
			Debug.Log("Consume content, revive hero");
			stopReviveTicking = false;
			if(reviveBackgroundForSpeedUpTimer.activeSelf){
				reviveBackgroundForSpeedUpTimer.SetActive(false);
			}
			if(Game.manager.isPaused){ Game.manager.Pause(false); }
			timesRevivedFreeVideoForGA++;
			timesRevived++;
			freeReviveVideoisStarted = false;
			heroReviveSuccess = true;
			footmanTimer.ResetTime();
			if(dragonTimer!=null) {dragonTimer.ResetTime();}
			HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner, true,
							(Game.manager.Gems >= gemCost()), true, false, false, timesRevived, 0);
			reviveReported = true;
			CloseReviveMenu();
		}
        else {
			Debug.Log("Video interrupted, not revive her start ticking again");
			stopReviveTicking = false;
		}
	}

	/// <summary>
	/// Also reached when the countdown runs out in UpdateReviveMenu.
	/// </summary>
	public void ReviveNoClicked()
	{
		heroReviveSuccess = false;
		CloseReviveMenu();
	}
	/// <summary>
	/// Refused until the menu is ready. heroReviveSuccess is read later, in ReviveMenuOpenFinished,
	/// not by CloseReviveMenu, so setting it after the close still counts.
	/// </summary>
	public void ReviveYesClicked()
	{
        if (!reviveMenuButtonIsEnabled){
            return;
        }
		int cost = gemCost();
        AudioController.Play("button");
		if ( cost == 0 ) {
			CloseReviveMenu();
			heroReviveSuccess = true;
            BackButtonMenager.handleBackButton = true;
        } else if ( cost > 0 ) {
			if ( Game.manager.Gems >= cost ) {

                if (RealMoneyShop.shopWithoutRMStore){
                    RealMoneyShop.shopWithoutRMStore = false;
                    Game.manager.Pause(false);
                }

                reviveReported = true;

				Game.manager.SpendGems(cost);
				// The resource event is logged with the current pucketOfGems label, and the label
				// returns to "REVIVE" after spending.
				GameAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink,"GEMS",cost,"GEMS", pucketOfGems);
				CloseReviveMenu();
				pucketOfGems = "REVIVE";

				heroReviveSuccess = true;
				footmanTimer.ResetTime();
				if( dragonTimer != null ){ dragonTimer.ResetTime();}
				timesRevivedForGA++;
				timesRevived++;
				HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner,
									TabTale.GameApplication.Instance.RewardedAds.IsReady,
								true, false, true, false, timesRevived, 0);
                BackButtonMenager.handleBackButton = true;
            }
            else{

                // Method on a multicast delegate names only its last handler, so the back handler
                // is removed only when that last handler is PauseGameNotBackButtonPressed.
                if (EventManager.manager.onBackButtonClick != null) {
                    if (EventManager.manager.onBackButtonClick.Method.Name.Contains("PauseGameNotBackButtonPressed"))
                    {

                        EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
                    }
                }

                // Only one purchase is started at a time. The pack is chosen by the shortfall: up
                // to 20 buys HandfulGems, 21 to 120 SackGems, 121 to 550 ChestGems, and 551 to
                // 3000 MountainGems. With a cost of 40 and 15 gems, 25 are needed, so SackGems is
                // chosen. Above 3000 nothing is bought but the game still pauses, and the outcome
                // returns through RealMoneyShopClosed.
                if (!RealMoneyShop.shopWithoutRMStore) {
                   
                    int gemsNeeded = (cost - Game.manager.Gems);
                    RealMoneyShop.shopWithoutRMStore = true;
                    stopReviveTicking = true;
                    
                    RealMoneyShop.rmcalledfromlocation = RealMoneyShop.RMCalledFromLocation.LEVEL_REVIVE;
                    if (gemsNeeded <= 20)
                    {
                        pucketOfGems = "HandfulGems";
                        RealMoneyShop.BuyItem("HandfulGems", "rm_store");
                    }
                    else if (gemsNeeded > 20 && gemsNeeded <= 120)
                    {
                        pucketOfGems = "SackGems";
                        RealMoneyShop.BuyItem("SackGems", "rm_store");
                    }
                    else if (gemsNeeded > 120 && gemsNeeded <= 550)
                    {
                        pucketOfGems = "ChestGems";
                        RealMoneyShop.BuyItem("ChestGems", "rm_store");
                    }
                    else if (gemsNeeded > 550 && gemsNeeded <= 3000)
                    {
                        pucketOfGems = "MountainGems";
                        RealMoneyShop.BuyItem("MountainGems", "rm_store");
                    }

                }

                Game.manager.Pause(true);

            }
		}
	}
	
	public void ReviveTimerSpeedUp()
	{
	}
	
	/// <summary>
	/// Hides the sliding button, plays the wave name label's scale-in, and re-enables the button
	/// that CallNextWave disabled.
	/// </summary>
	public void WaveButtonFinishedAnimating()
	{
		waveButton.gameObject.SetActive(false);
		waveLabel.text = waveName;
		TweenScale ts = waveLabel.gameObject.GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.PlayForward();
		
		manager.waveButton.isEnabled = true;
	}
	
	public void WaveLabelFinishedAnimating()
	{
		waveLabel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Pulls pending waves forward and receives an ore bonus, ends the countdown at once, and shows
	/// a "+N" popup with fade and slide tweens.
	/// </summary>
	public void CallNextWave()
	{
		int oreBonus = WaveManager.manager.SpeedUpWaveOffsetForActiveWaves();
		
		manager.waveButton.isEnabled = false;
		
		waveButtonTimer.Finish();
		
		oreWaveStartedBonus.gameObject.SetActive(true);
		oreWaveStartedBonus.text = "+"+oreBonus;
		TweenAlpha ta = oreWaveStartedBonus.gameObject.GetComponent<TweenAlpha>();
		TweenPosition tp = oreWaveStartedBonus.gameObject.GetComponent<TweenPosition>();
		ta.ResetToBeginning();
		ta.PlayForward();
		tp.ResetToBeginning();
		tp.PlayForward();
	}
	
	public void DisableOreWavePopup()
	{
		oreWaveStartedBonus.gameObject.SetActive(false);
	}
	
	public void PlusOreOpenShop()
	{
    }

	/// <summary>
	/// Outside the tutorial the back handler is removed and the game paused while the gem store is
	/// open. Closing the store returns through RealMoneyShopClosed, which unpauses unless a revive
	/// menu is up.
	/// </summary>
	public void PlusGemOpenShop()
	{
        AudioController.Play("button");

		if (!HQ.center.playerState.PlayerIsInTutorialLevel) {
            EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
        }
        Game.manager.Pause(true);
        SendGAEvents.instanc.OpenRMStore("level_counter");

		RealMoneyShop.LoadRealMoneyStoreFromIngame(Sheets.realGemsItemSheet.realMoneyItemDefinitions,
			RealMoneyShop.RMCalledFromLocation.LEVEL_PLUS_BUTTON, false,false,"gems", true);
	}
	
	/// <summary>
	/// Treats the volume as on or off: a stored 0.3 counts as off and becomes 1.0, while 0.5 or
	/// more becomes 0.0.
	/// </summary>
	public void ToggleSFX()
	{
        AudioController.Play("button");
        float value = HQ.GetLevelSFXVolume();
		if ( value < 0.5f ) {
			HQ.SetLevelSFXVolume(1.0f);
			toggleSFX.gameObject.SetActive(true);
		} else {
			HQ.SetLevelSFXVolume(0.0f);
			toggleSFX.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same on-off rule as ToggleSFX, applied to music volume.
	/// </summary>
	public void ToggleMusic()
	{
        AudioController.Play("button");
        float value = HQ.GetLevelMusicVolume();
		if ( value < 0.5f ) {
			HQ.SetLevelMusicVolume(1.0f);
			toggleMusic.gameObject.SetActive(true);
		} else {
			HQ.SetLevelMusicVolume(0.0f);
			toggleMusic.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Subscribed in Start and removed in OnDestroy, with an empty body, so the event has no effect
	/// here.
	/// </summary>
	private void PlayerHealthChanged(Agent player, float newHealth, float change) 
	{
	}

	/// <summary>
	/// Hides the base bar. During the dragon tutorial step on "playerBase" no revive is offered.
	/// </summary>
	private void PlayerKilled() 
	{
		HideTowerHealthProgressBar();

		if((HQ.center.currentIsland.name == "playerBase") && TutorialControl.shared.L1T10UseDragonStarted){
			return;
		}
		OpenReviveMenu();
        
	}
	
	private void LevelEndReached() 
	{
		battleOver = true;
	}
	
	private void AllWavesKilled() 
	{
		battleOver = true;
	}
	
	private void DefeatSequenceEnded() 
	{
	}
	
	private void VictorySequenceEnded() 
	{
	}
	
	/// <summary>
	/// Acts only once a countdown has supplied a wave name and the timer is enabled. It replays the
	/// button's slide, stops the ring, and shows the wave number as the zero-based global index
	/// plus one.
	/// </summary>
	private void WaveStarted()
	{
		if(waveName != string.Empty && !waveButtonDisabled){
			waveButton.gameObject.SetActive(nextWaveButtonVisibility());
			TweenPosition tp = waveButton.gameObject.GetComponent<TweenPosition>();
			tp.enabled = true;
			
			tp.ResetToBeginning();
			tp.PlayForward();
			
			waveTimerActive = false;
			nextWaveArrowGreen.gameObject.SetActive(false);
			
			int waveNumber = WaveManager.manager.waveIndexGlobal + 1;
			
			counterWavesLabel.text = waveNumber.ToString(); 
		}
	}
	
	private bool waveTimerActive = false;
	/// <summary>
	/// Default length used by the ring; each WaveCountdownStart replaces it with the real countdown
	/// length.
	/// </summary>
	private float waveTimerMax = 15f;
	
	/// <summary>
	/// Stores the wave name for the label, starts the countdown and ring, and shows the button if
	/// this island allows it.
	/// </summary>
	private void WaveCountdownStart(float time, string waveName)
	{
		if(!waveButtonDisabled){
			this.waveName = waveName;
			waveButtonTimer.SetTime(time);
			waveTimerActive = true;
			waveTimerMax = time;
			waveButton.gameObject.SetActive(nextWaveButtonVisibility());
		}
	}
	
	/// <summary>
	/// The next-wave button stays hidden when no zeppelin island is recorded, and on "playerBase"
	/// and "Island_2".
	/// </summary>
	private bool nextWaveButtonVisibility(){
		if(HQ.center.playerState.zeppelinIslandName == string.Empty || 
             HQ.center.currentIsland.name == "playerBase" || HQ.center.currentIsland.name == "Island_2"
          )
        {
			return false;
		}else{
			return true;
		}
	}
	
	private void WaveButtonTimerFinished()
	{
		EventManager.manager.waveStarted();
	}
	
	/// <summary>
	/// Progress is spawned over total enemies: 12 of 40 gives 0.3.
	/// </summary>
	private void OnEnemySpawnDetected()
	{
		if(waveProgressBar != null){
			spawnedEnemies++;
			waveProgressBar.value = (float)spawnedEnemies/(float)WaveManager.manager.totalEnemies;
		}
	}
	
	
	/// <summary>
	/// Label sent with the gem sink event. It is set to the chosen pack name when a purchase starts
	/// and back to "REVIVE" after a paid revive.
	/// </summary>
	private string pucketOfGems = "REVIVE";
	public void RealMoneyShopClosed()
	{
        // The revive menu keeps the game paused; closing the menu unpauses it.
        Game.manager.Pause(reviveMenuActive);
        // This handler also runs for shop closes with no purchase. In that case gems are still
        // short, nothing is spent, and the revive countdown runs again.
        if (reviveMenuActive)
        {
            // A free cost revives at once. A cost the new balance now covers is paid here and
            // logged as a shop-funded revive, with the revive counter advanced so the next cost
            // doubles.
            if (gemCost() == 0)
            {
                CloseReviveMenu();
                heroReviveSuccess = true;
            }
            else if (gemCost() > 0 && Game.manager.Gems >= gemCost())
            {
                reviveReported = true;

                Game.manager.SpendGems(gemCost());
                CloseReviveMenu();
                heroReviveSuccess = true;
				timesRevived++;
				HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner, TabTale.GameApplication.Instance.RewardedAds.IsReady, false, false, true, true, timesRevived, 0);
            }
            else
            {
                stopReviveTicking = false;
            }
        }
	}
	
	/// <summary>
	/// Called when the CLOSE button for the unlockPopup is clicked/tapped
	/// </summary>
	public void OnUnlockPopupClose()
	{
	}
	#region HideAllMessages ========================================
	/// <summary>
	/// Hides both message sprites at level start.
	/// </summary>
	public void HideAllMessages()
	{
		messageFill.gameObject.SetActive(false);
		messageBackground.gameObject.SetActive(false);
	}
	#endregion HideAllMessages
	#region ShowMessages ========================================
	public void ShowMessages()
	{
		messagesPanel.SetActive(true);
	}
	#endregion ShowMessages
	#region SetMessageIcon ========================================
	/// <summary>
	/// The background sprite uses the icon name with "_cooldown" appended.
	/// </summary>
	public void SetMessageIcon(string iconName)
	{
		messageFill.spriteName = iconName;
		messageBackground.spriteName = iconName + "_cooldown";
	}
	#endregion SetMessageIcon
	#region MessageFill ========================================
	/// <summary>
	/// The message is hidden when the fill is 0 or less, or 0.99 or more, and shown for anything
	/// between, such as 0.5. The fill amount is written in every case.
	/// </summary>
	public void MessageFill(float fillRate)
	{
		if(fillRate >= 0.99f || fillRate <= 0)
		{
			messageFill.gameObject.SetActive(false);
			messageBackground.gameObject.SetActive(false);
		}else
		{
			if(!messageFill.gameObject.activeSelf)
			{
				messageFill.gameObject.SetActive(true);
				messageBackground.gameObject.SetActive(true);
			}
		}
		messageFill.fillAmount = fillRate;
	}
	#endregion MessageFill
	
	/// <summary>
	/// Deactivates every existing projectile rather than destroying it. It runs on level end, on
	/// all waves killed and on a failed revive.
	/// </summary>
	public void RemoveAllProjectilesAfterWinOrLose()
	{
		foreach(Projectile projectile in ProjectileFactory.factory.existingProjectiles)
		{
			projectile.gameObject.SetActive(false);
		}
	}
	
	
	
	
	/// <summary>
	/// Clears the singleton, removes each event subscription made in Start together with the wave
	/// timer callback, then clears all back-button handlers.
	/// </summary>
	void OnDestroy()
	{
		manager = null;
		
		EventManager.manager.playerHealthChangedDelegate -= PlayerHealthChanged;
		EventManager.manager.playerKilled -= PlayerKilled;
		EventManager.manager.levelEnderReached -= LevelEndReached;
		EventManager.manager.allWavesKilled -= AllWavesKilled;
        EventManager.manager.messageFillRate -= MessageFill;
        EventManager.manager.messageFillIcon -= SetMessageIcon;
        EventManager.manager.defeatSequenceEnded -= DefeatSequenceEnded;
        EventManager.manager.victorySequenceEnded -= VictorySequenceEnded;
        EventManager.manager.waveStartedEvent -= WaveStarted;
		EventManager.manager.waveCountdownStartEvent -= WaveCountdownStart;
		EventManager.manager.enemySpawnedDetectedDelegate -= OnEnemySpawnDetected;
        EventManager.manager.realMoneyShopClosedDelegate -= RealMoneyShopClosed;
        EventManager.manager.realMoneyShopClosedWithNoPurchaseDelegate -= RealMoneyShopClosed;
		waveButtonTimer.OnFinishedEvent -= WaveButtonTimerFinished;
		EventManager.manager.levelEnderReached -= RemoveAllProjectilesAfterWinOrLose;
		EventManager.manager.allWavesKilled -= RemoveAllProjectilesAfterWinOrLose;
		EventManager.manager.heroReviveFailDelegate -= RemoveAllProjectilesAfterWinOrLose;
		EventManager.manager.floorAddedEvent -= ShowTowerHeightNotify;
		EventManager.manager.baseHealthChangedDelegate -= BaseHealthChanged;
		EventManager.manager.roofClearedOfEnemiesDelegate -= HideTowerHealthProgressBar;
        
        RemoveEventsFromLevel();

    }
}
