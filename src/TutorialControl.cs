/*
 * Runs the scripted in-level tutorials as steps tracked by tutorialState and stepIndex, and picks
 * the behavior by the current island's name: playerBase, Island_2, Island_3 and Island_10 get full
 * step sequences, Island_4 and Island_5 a build reminder, and every island but playerBase a
 * low-health hint. Per-frame work runs through two multicast delegates: updater is invoked from
 * Update and lateUpdater from LateUpdate. Each polling method attaches itself when a step needs it
 * and detaches once its condition holds. StartNextStep advances stepIndex and begins the step for
 * the island. EventManager callbacks subscribed in Start call StepStarted and StepFinished, which
 * set up and tear down each step and usually queue the next StartNextStep on lateUpdater. Several
 * pollers share the countdown localTimer, and finished steps are reported to GameAnalytics as
 * design events.
 */
using UnityEngine;
using GameAnalyticsSDK;
using System.Collections.Generic;

public class TutorialControl : MonoBehaviour {

    /// <summary>
    /// Both delegate types take no arguments; the updater and lateUpdater fields below hold
    /// multicast chains of per-frame step handlers rather than single callbacks.
    /// </summary>
    private delegate void Updater();
    private delegate void LateUpdater();

	private Agent dummyOrc;
    /// <summary>
    /// Invoked from every Update. Handlers attach with += and detach themselves with -= once their
    /// condition is met. Awake seeds the chain with Empty, so it is never null and invoking it
    /// cannot throw after every real handler has been removed.
    /// </summary>
    private Updater updater;
    /// <summary>
    /// Same pattern as updater, but invoked from LateUpdate. StartNextStep is normally queued here
    /// so the next step begins after all Update work of the frame. Most StartNextStep cases remove
    /// it again, so each queueing runs it once.
    /// </summary>
    private LateUpdater lateUpdater;

    public GameObject rightMoveArrow;
    public GameObject leftMoveArrow;
    public GameObject arrowUsePower;
    public GameObject arrowUseFootman;
    public GameObject arrowBuildSackTower;
    public GameObject arrowBuildFireball;
    public GameObject arrowUpgradeTower;

    public GameObject arrowOre;
    public TweenScale oreIconScale;
    public GameObject oreInBubble;
    public GameObject darkBackground;
    public GameObject heroFreezeEffectPrefab;
    /// <summary>
    /// Instantiated hidden in Start, on playerBase only. PrepareHeroForDeath activates it at the
    /// hero's position.
    /// </summary>
    private GameObject heroFreezeEffect;
    public GameObject floorMarkerEffectPrefab;
    public GameObject floorMarkerSackTrapEffectPrefab;
    /// <summary>
    /// Floor marker created by StartNextStep on Island_10 or by StepStarted in the Island_3 upgrade
    /// step. It stays null until then, which is why DisableAllForTutorial and StepFinished check it
    /// for null.
    /// </summary>
    private GameObject floorMarkerEffect;
    public GameObject dorcPortalEffectPrefab;
    private GameObject dorcPortalEffect;
    public GameObject standHereEffect;
    /// <summary>
    /// Stand-here effect spawned next to the target floor's second waypoint, in the same two places
    /// as floorMarkerEffect, and hidden again when the step ends.
    /// </summary>
    [HideInInspector]
    public GameObject effectInstance;

    public GameObject princessBubble;
    public UILabel princessLabel;
    public UISprite princessNormalPicture;
    public UISprite princessDistressedPicture;

    public GameObject curveLineHelp;
    public GameObject curveLineHelpDown;
    public UISprite speechBubbleHelp;

    /// <summary>
    /// Makes StartFirstStep start the first playerBase wave once, even though StartFirstStep runs
    /// every frame until localTimer expires.
    /// </summary>
    private bool spawnOrcs = true;
    /// <summary>
    /// Waypoint on floor 0 where SpawnOnTheBottom places the first held enemy. Start changes it to
    /// 23 on Island_2 and to 6 on Island_3, and each placed enemy advances it by relocateOffset.
    /// </summary>
    private int startWaypointIndex = 9;
    /// <summary>
    /// Gap between relocated enemies, in waypoints. With a start of 9 and an offset of 2, three
    /// enemies land on waypoints 9, 11 and 13.
    /// </summary>
    private int relocateOffset = 2;
    private List<int> enemisRelocated = new List<int>();
	/// <summary>
	/// Instance IDs of enemies killed on playerBase and Island_2, added by EnemyKilled.
	/// </summary>
	private List<int> enemisRelocatedAndKilled = new List<int>();

    /// <summary>
    /// Shared countdown in seconds, consumed by localTimerRanOut. Callers set it before attaching a
    /// waiting handler: 2 after steps 6 and 8, 1 after step 7, 6 after step 10, and 2 or 4 for the
    /// move-arrow flash. The initial 1 is the delay StartFirstStep waits on playerBase.
    /// </summary>
    private float localTimer = 1f;

    /// <summary>
    /// Number of StartNextStep calls in this level. StartNextStep increments it before choosing a
    /// case, so its first call runs case 1. ReviveSuccess decrements it to replay the current step.
    /// </summary>
    [HideInInspector]
    public int stepIndex;

    /// <summary>
    /// Set when step 9 ends and again by StopAllEnemiesLocaly in step 12. Cleared by
    /// ReturnNormalTraitsForHero, by the end of step 12 and by OnDestroy.
    /// </summary>
    [HideInInspector]
    public bool fireballStopFire = false;

    public enum TutorialState
    {
		/// <summary>
		/// The values name the tutorial steps, and their names also become the GameAnalytics event
		/// names. NONE means no step is active; the hurt hint, the Help! hint and the build
		/// reminder only start from NONE (and the Help! hint also from step 4), so they do not
		/// override a running step.
		/// </summary>
		NONE=0,
        HELP_HELP,
        YOU_ARE_HURT,
		DONT_FORGET_TO_BUILD,
		LVL1_TUT1_TOO_OLD_TO_FIGHT,
        LVL1_TUT2_KING_RESPONSE,
        LVL1_TUT3_LEFT_AND_RIGHT,
        LVL1_TUT4_ATTACK_ORCS,
        LVL1_TUT5_DROP_ESSENCE,
        LVL1_TUT6_BUILD_DEFENSES,
        LVL1_TUT7_BARON_IS_COMING,                      
        LVL1_TUT8_USE_POWER,
        LVL1_TUT9_WE_NEED_SPARKY,
        LVL1_TUT10_USE_DRAGON,
        LVL1_TUT11_YOUR_REIGN_IS_DONE,
        LVL1_TUT12_FATHER_NOO,
        LVL2_TUT1_BOOBY_TRAP_BLOCK,
        LVL2_TUT2_FOOTMAN_ASSIST,
        LVL3_TUT1_TIME_TO_REDECORATE,
        LVL3_TUT2_TAP_TO_UPGRADE,
        LVL11_TUT1_RELEASE_DEMON,
    }


    [HideInInspector]
	public static TutorialControl shared = null;
    /// <summary>
    /// The current step. StepStarted and StepFinished branch on it, and StepFinished always resets
    /// it to NONE at the end.
    /// </summary>
    [HideInInspector]
    public TutorialState tutorialState;    

    private bool L1T1TooOldToFightFinished = false; 
    private bool L1T2KingResponseFinished = false;   
    private bool L1T3MovementFinished = false;
    private bool movedLeft = false;
    private bool movedRight = false;
    private float tempStopHeroCounter = 0f;     //for simile beh as in HumanPlayer.cs
    private bool tempStopHero = false;     //for simile beh as in HumanPlayer.cs
    private float startingPlayerPosition;
    private float leftMovement;
    private float rightMovement;
    private float movement;
    private bool L1T4AttackOrcsStarted = false; 
    private bool L1T4AttackOrcsFinished = false;
    private bool L1T5DropEssenceFinished = false;
    private bool L1T6BuildDefensesFinished = false;
    private Floor buildedSackTrapFloorL1T5;
    private Agent tutorialBaron;
    private bool L1T7BaronIsComingFinished = false;
    private bool L1T8UsePowerFinished = false;
    private bool allowSparky = false;
    private bool allowViciousStabTutorial = false;
    private bool L1T9WeNeedSparkyFinished = false;
    [HideInInspector]
    public bool L1T10UseDragonStarted = false;
    private bool L1T10UseDragonFinished = false;
    private bool L1T11YourReignIsDoneFinished = false;
    private bool L1T11YourReignIsDoneStarted = false;
    private bool L1T12FatherNooFinished = false;
    private bool L2T1BoobtTrapBlockFinished = false;
    private bool L2T2FootmanAssistFinished = false;
    private bool L2t1CounterFinished = false;
    private bool L3t1RemodelFinished = false;
    private bool L3t2UpgradeFinished = false;
    private bool L3t3BeatUpOrcsFinished = false;
    /// <summary>
    /// Gate for BaseHealthChanged. It is cleared while the Help! Help! hint is shown and set again
    /// by CheckTopOfTower once the roof is clear of enemies.
    /// </summary>
    [HideInInspector]
    public bool checkTowerHealth = true;

    /// <summary>
    /// First rolling fireball floor in the tower, recorded when such a floor is built during the
    /// Island_3 remodel step. StepStarted places markers on it, and ShowUpgradeArrow compares the
    /// hero's position with it.
    /// </summary>
    private Floor floorForUpgrade;
    private float L17t1Counter = 0f;
    private float L17t1CounterArrowAppears;
    /// <summary>
    /// Set when the Island_10 demon step begins. Together with L17t1CounterFinished it gates both
    /// demon pollers, and SaveAndDisableAll saves the finished flag.
    /// </summary>
    private bool L17t1CounterStarted = false;
    private bool L17t1CounterArrowFinished = false;
    private bool L17t1CounterFinished = false;
    /// <summary>
    /// First sacrificial floor in tower order, looked up when the Island_10 step begins.
    /// </summary>
    private Floor buildedDemonFloorL11T1;

    private bool allEnemiesRelocated = false;
    /// <summary>
    /// Latched by ReactivateAllStoppedEnemies after its first call that found at least one enemy,
    /// so later calls do nothing.
    /// </summary>
    private bool allEnemiesReactivate = false;
    /// <summary>
    /// Kills counted on playerBase only. Three kills hide the attack hint and are required by the
    /// power step and the post-revive check.
    /// </summary>
    private int countKilledOrcs = 0;
    private bool firstWaveFinished = false;
    private bool secondWaveFinished = false;
    private Vector3 spawnPointPos;
    private Vector3 dorcPortalPos;
    private float secondWaveStartCounter = 0f;
    private bool secondWaveStarted = false;

    // Check how much floors are built
    private int minPriceForBuild;
    /// <summary>
    /// Set by any floor built on Island_4 or Island_5. WaveStarted starts the build reminder only
    /// if it is still false when the second wave starts.
    /// </summary>
    private bool anyFloorBuilded = false;

    /// <summary>
    /// Event names for GameAnalytics, filled in Start from the matching TutorialState names, for
    /// example LVL1_TUT1_TOO_OLD_TO_FIGHT.
    /// </summary>
    [HideInInspector]
    public string lvl1Tut1EventNameForGA;
    [HideInInspector]
    public string lvl1Tut2EventNameForGA;
    [HideInInspector]
    public string lvl1Tut3EventNameForGA;
    [HideInInspector]
    public string lvl1Tut4EventNameForGA;
    [HideInInspector]
    public string lvl1Tut5EventNameForGA;
    [HideInInspector]
    public string lvl1Tut6EventNameForGA;
    [HideInInspector]
    public string lvl1Tut7EventNameForGA;
    [HideInInspector]
    public string lvl1Tut8EventNameForGA;
    [HideInInspector]
    public string lvl1Tut9EventNameForGA;
    [HideInInspector]
    public string lvl1Tut10EventNameForGA;
    [HideInInspector]
    public string lvl1Tut11EventNameForGA;
    [HideInInspector]
    public string lvl1Tut12EventNameForGA;
    /// <summary>
    /// Event values stay 0 until the matching step finishes and sets them to 1. SendTutorialEvent
    /// sends nothing for a value of 0.
    /// </summary>
    [HideInInspector]
    public float lvl1Tut1EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut2EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut3EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut4EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut5EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut6EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut7EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut8EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut9EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut10EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut11EventValueForGA = 0f;
    [HideInInspector]
    public float lvl1Tut12EventValueForGA = 0f;

    [HideInInspector]
    public string lvl2Tut1EventNameForGA;
    [HideInInspector]
    public string lvl2Tut2EventNameForGA;
    [HideInInspector]
    public float lvl2Tut1EventValueForGA = 0f;
    [HideInInspector]
    public float lvl2Tut2EventValueForGA = 0f;
    [HideInInspector]
    public string lvl3Tut1EventNameForGA;
    [HideInInspector]
    public string lvl3Tut2EventNameForGA;
    [HideInInspector]
    public string lvl3Tut3EventNameForGA;
    [HideInInspector]
    public float lvl3Tut1EventValueForGA = 0f;
    [HideInInspector]
    public float lvl3Tut2EventValueForGA = 0f;

    [HideInInspector]
    public string lvl11Tut1EventNameForGA;
    [HideInInspector]
    public float lvl11Tut1EventValueForGA = 0f;

    [HideInInspector]
    public string tutYouAreHurtEventNameForGA;
    [HideInInspector]
    public float tutYouAreHurtEventValueForGA = 0f;

    [HideInInspector]
    public string tutDontForgetToBuildEventNameForGA;
    [HideInInspector]
    public float tutDontForgetToBuildEventValueForGA = 0f;

    /// <summary>
    /// Base-health baseline. BaseHealthChanged reacts only when the base's health differs from it,
    /// and CheckTopOfTower refreshes it after each Help! episode so the same damage is not reported
    /// twice.
    /// </summary>
    [HideInInspector]
    public float currentHealth;



    // Use this for initialization
    void Awake ()
	{
		// Runs before Start. It registers the singleton, clears the static input blocks, seeds
		// both delegate chains with Empty and sets the starting floor and waypoint for the island.
		// The unfinished-tutorial branch and the playerBase branch both hide the build panel and
		// grant the dragon temporarily; playerBase does so only when the player's dragon level is
		// 0.
		shared = this;   

        // this will eliminatate influence of input block after 1st level
        HumanPlayer.blockRightInput = false;
        HumanPlayer.blockLeftInput = false;

        oreIconScale.enabled = false;
        updater += this.Empty;
        lateUpdater += this.Empty;
        stepIndex = 0;
        tutorialState = TutorialState.NONE;

        // A player who has not finished the tutorial gets the playerBase start (floor 1, waypoint
        // 9) whatever the current island is.
        if (HQ.center.mapState.tutorialNotFinished())
        {                        
            Game.manager.startingFloor = 1;            // needs to be there before Awake for Features objects

            Game.manager.startingWaypoint = 9;
            InGameUI.manager.buildPanel.gameObject.SetActive(false);

            //T1 - make dragon unlocked here - for dragon breath in tutorial level
            UnlockDragonTemporarily();
        }
        else // if is not new player
        {
            // Returning players get per-island start positions. Islands not listed keep the values
            // Game.manager already holds.
            if (HQ.center.currentIsland.name == "playerBase")
            {
                InGameUI.manager.buildPanel.gameObject.SetActive(false);
                Game.manager.startingFloor = 1;
                Game.manager.startingWaypoint = 9;
                // dragon
                int dragonPowerItemIndex = (int)PowerSheet.Kind.RED_DRAGON;
                // The dragon is granted only when its power level is 0, so a dragon the player
                // owns is left as it is.
                if (HQ.center.mapState.powerItemStates[dragonPowerItemIndex].currentLevel == 0)
                {
                    UnlockDragonTemporarily();
                }
            }
            if (HQ.center.currentIsland.name == "Island_2")
            {
                Game.manager.startingFloor = 1;
                Game.manager.startingWaypoint = 2;
                InGameUI.manager.p3button.gameObject.SetActive(false);
                // unlock footman power
                int footmanPowerItemIndex = (int)PowerSheet.Kind.FOOTMAN;
                if (HQ.center.mapState.powerItemStates[footmanPowerItemIndex].currentLevel == 0)
                {                    
                    // The footman is granted for the level 2 tutorial only while the player has not
                    // unlocked it. battlePowers[1] is guarded by the count check.
                    HQ.center.mapState.powerItemStates[footmanPowerItemIndex].LevelUpForTutorial();
                    if (HQ.center.playerState.battlePowers.Count > 1)
                    {
                        HQ.center.playerState.battlePowers[1].level = 1;                        
                    }                                      
                }
            }
            if (HQ.center.currentIsland.name == "Island_3")
            {
                Game.manager.startingFloor = 1;
                Game.manager.startingWaypoint = 1;
                InGameUI.manager.p3button.gameObject.SetActive(false);
            }
            if (HQ.center.currentIsland.name == "Island_7")
            {
                Game.manager.startingFloor = 2;                // needs to be there before Awake for Features objects
                Game.manager.startingWaypoint = 1;                 // needs to be there before Awake for Features objects
            }
            if (HQ.center.currentIsland.name == "Island_10")
            {
                Game.manager.startingFloor = 1;                
                Game.manager.startingWaypoint = 4;                
            }
            if (HQ.center.currentIsland.name == "Island_58")
            {                
                Game.manager.startingFloor = 2;
                Game.manager.startingWaypoint = 1;   
            }
        }        
    }

    /// <summary>
    /// Puts a new BredDragon into playerState.battleDragon and sets the red dragon power item to
    /// level 1.
    /// </summary>
    void UnlockDragonTemporarily()
    {
        int dragonPowerItemIndex = (int)PowerSheet.Kind.RED_DRAGON;
        BredDragon dragon = new BredDragon("Red Dragon");
        HQ.center.playerState.battleDragon = dragon;
        HQ.center.mapState.powerItemStates[dragonPowerItemIndex].currentLevel = 1;
    }


	// Use this for initialization
	void Start ()
    {
        #region Starting step
        // Configures the level per island once every Awake has run. On playerBase it holds the
        // hero, hides the power buttons and attaches SpawnOnTheBottom. Island_2 and Island_3
        // switch waves to tutorial mode and restrict build buttons, and Island_10 only attaches
        // StartFirstStep. It then fills the analytics names and subscribes the EventManager
        // handlers, which OnDestroy removes again.
        currentHealth = Game.manager.theBase.traits.baseHealth;                       //T1 - you are hurt tutorial step - when base gets hurt
        checkTowerHealth = true;

        if (HQ.center.currentIsland.name == "playerBase")
        {
            updater += this.StartFirstStep;
            HQ.center.playerState.PlayerIsInTutorialLevel = true;                //- for some story border events - different in 1st level + some others setings in PlayerState.levelReturned()
            Game.manager.startingFloor = 1;            // needs to be there before Awake for Features objects
            Game.manager.startingWaypoint = 9;            // needs to be there before Awake for Features objects
            // Example: with 4 gems the player receives 6, reaching 10. With 10 or more gems
            // nothing is added.
            if (Game.manager.Gems < 10)
            {                                                                // so player does not need to buy gems for continuing - give player enough gems to open dragon, cage and chains
                HQ.center.AddGems(10 - Game.manager.Gems, Game.ResourceOrigin.TUTORIAL_REWARD);
            }
            InGameUI.manager.p3button.gameObject.SetActive(false);
            // Moves the first wave's orcs to the bottom of the tower in LateUpdate once they
            // exist; see SpawnOnTheBottom.
            lateUpdater += this.SpawnOnTheBottom;
            InGameUI.manager.p1button.gameObject.SetActive(false);
            InGameUI.manager.p2button.gameObject.SetActive(false);
            InGameUI.DisableWaveTimer();

            // Baseline for CheckHeroMovement, which measures the hero's movement along y from
            // here.
            startingPlayerPosition = Game.manager.thePlayer.mytransform.position.y;
            // Hero input stays blocked until StepStarted handles the movement step.
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { true });
            // Created once here, so PrepareHeroForDeath only has to activate and position it.
            heroFreezeEffect = (GameObject)Instantiate(heroFreezeEffectPrefab);
            heroFreezeEffect.SetActive(false);
        }
        else
        {
            HQ.center.playerState.PlayerIsInTutorialLevel = false;
        }
        if (HQ.center.currentIsland.name == "Island_2")
        {
            WaveManager.manager.SetWaveUpdateModeTutorial();
            updater += this.StartFirstStep;
            lateUpdater += this.SpawnOnTheBottom;

            // On Island_2, held enemies are placed from waypoint 23 instead of 9.
            startWaypointIndex = 23;
            // Becouse player builded 1st wall in base - block possibility to build in tutorial
            foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>(true))
            {
                if (b.name == "Floor1Button" && HQ.center.playerState.battleFloors.Count > 0)
                {
                    b.gameObject.SetActive(false);
                }
                else if (b.name == "Floor2Button" && HQ.center.playerState.battleFloors.Count > 1)
                {
                    b.gameObject.SetActive(false);
                }
                else if (b.name == "Floor3Button" && HQ.center.playerState.battleFloors.Count > 2)
                {
                    b.gameObject.SetActive(false);
                }
            }           
        }
        if (HQ.center.currentIsland.name == "Island_3")
        {
            InGameUI.manager.tutorialBlockEnableFootman = true;       //T2 - block btn summon male on lvl17 - mala summon is learned here - on level 17 block btn summon male
            WaveManager.manager.SetWaveUpdateModeTutorial();
            // Without the true argument only active buttons are found, so buttons that are already
            // hidden are skipped. StepFinished for the upgrade step re-enables Floor2Button and
            // Floor3Button.
            foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>())
            {
                if (b.name == "Floor2Button" || b.name == "Floor3Button")
                {
                    b.gameObject.SetActive(false);
                }
            }
            InGameUI.manager.p2button.gameObject.SetActive(false);                          // block dragon breath
            startWaypointIndex = 6;
            updater += this.StartFirstStep;
            lateUpdater += this.SpawnOnTheBottom;           
        }
        if (HQ.center.currentIsland.name == "Island_10")
        {
            updater += this.StartFirstStep;
        }
        // In other scenes Off tutorial arrows
        if (HQ.center.currentIsland.name != "Island_2" && HQ.center.currentIsland.name != "Island_3")
        {
            leftMoveArrow.GetComponent<TweenAlpha>().enabled = false;
            rightMoveArrow.GetComponent<TweenAlpha>().enabled = false;
        }
        #endregion

        #region GA event names
        // Enum names double as event names, because ToString on an enum value returns its
        // identifier text.
        lvl1Tut1EventNameForGA = TutorialState.LVL1_TUT1_TOO_OLD_TO_FIGHT.ToString();
        lvl1Tut2EventNameForGA = TutorialState.LVL1_TUT2_KING_RESPONSE.ToString();
        lvl1Tut3EventNameForGA = TutorialState.LVL1_TUT3_LEFT_AND_RIGHT.ToString();
        lvl1Tut4EventNameForGA = TutorialState.LVL1_TUT4_ATTACK_ORCS.ToString();
        lvl1Tut5EventNameForGA = TutorialState.LVL1_TUT5_DROP_ESSENCE.ToString();
        lvl1Tut6EventNameForGA = TutorialState.LVL1_TUT6_BUILD_DEFENSES.ToString();
        lvl1Tut7EventNameForGA = TutorialState.LVL1_TUT7_BARON_IS_COMING.ToString();
        lvl1Tut8EventNameForGA = TutorialState.LVL1_TUT8_USE_POWER.ToString();
        lvl1Tut9EventNameForGA = TutorialState.LVL1_TUT9_WE_NEED_SPARKY.ToString();
        lvl1Tut10EventNameForGA = TutorialState.LVL1_TUT10_USE_DRAGON.ToString();
        lvl1Tut11EventNameForGA = TutorialState.LVL1_TUT11_YOUR_REIGN_IS_DONE.ToString();
        lvl1Tut12EventNameForGA = TutorialState.LVL1_TUT12_FATHER_NOO.ToString();
        lvl1Tut1EventValueForGA = 0f;
        lvl1Tut2EventValueForGA = 0f;
        lvl1Tut3EventValueForGA = 0f;
        lvl1Tut4EventValueForGA = 0f;
        lvl1Tut5EventValueForGA = 0f;
        lvl1Tut6EventValueForGA = 0f;
        lvl1Tut7EventValueForGA = 0f;
        lvl1Tut8EventValueForGA = 0f;
        lvl1Tut9EventValueForGA = 0f;
        lvl1Tut10EventValueForGA = 0f;
        lvl1Tut11EventValueForGA = 0f;
        lvl1Tut12EventValueForGA = 0f;
        //
        lvl2Tut1EventNameForGA = TutorialState.LVL2_TUT1_BOOBY_TRAP_BLOCK.ToString();
        lvl2Tut2EventNameForGA = TutorialState.LVL2_TUT2_FOOTMAN_ASSIST.ToString();
        lvl2Tut1EventValueForGA = 0f;
        lvl2Tut2EventValueForGA = 0f;
        //
        lvl3Tut1EventNameForGA = TutorialState.LVL3_TUT1_TIME_TO_REDECORATE.ToString();
        lvl3Tut2EventNameForGA = TutorialState.LVL3_TUT2_TAP_TO_UPGRADE.ToString();
        lvl3Tut1EventValueForGA = 0f;
        lvl3Tut2EventValueForGA = 0f;
        //
        lvl11Tut1EventNameForGA = TutorialState.LVL11_TUT1_RELEASE_DEMON.ToString();
        lvl11Tut1EventValueForGA = 0f;
        //
        tutYouAreHurtEventNameForGA = TutorialState.YOU_ARE_HURT.ToString();
        tutYouAreHurtEventValueForGA = 0f;
        //
        tutDontForgetToBuildEventNameForGA = TutorialState.DONT_FORGET_TO_BUILD.ToString();
        tutDontForgetToBuildEventValueForGA = 0f;
        #endregion

        // Every handler subscribed here is removed in OnDestroy; both lists must change together.
        EventManager.manager.powerTutorialEvent += PowerTutorial;
		EventManager.manager.enemyKilled += EnemyKilled;
		EventManager.manager.floorAddedEvent += FloorAdded;
		EventManager.manager.floorUpgradedEvent += FloorUpgraded;
		EventManager.manager.sackTrapOnFire += SackTrapOnFire;
        EventManager.manager.summonFootmanDelegate += SummonFootman;
        EventManager.manager.heroReviveFailDelegate += DisableAllForTutorial;
        EventManager.manager.allWavesKilled += SaveAndDisableAll;
        EventManager.manager.levelEnderReached += DisableAllForTutorial;
        EventManager.manager.playerKilled += DisableAllForTutorial;
        EventManager.manager.tutorialStepFinishedDelegate += StepFinished;
        EventManager.manager.tutorialStepStartedDelegate += StepStarted;
        EventManager.manager.baronReachBottomOfTowerDelegate += BaronIsComing;
        EventManager.manager.playerHealthChangedDelegate += PlayerHealthChanged;
        EventManager.manager.heroReviveSuccessDelegate += ReviveSuccess;
        EventManager.manager.baseHealthChangedDelegate += BaseHealthChanged;
        EventManager.manager.waveStartedEvent += WaveStarted;       
    }

    /// <summary>
    /// No-op kept permanently in updater and lateUpdater, so invoking either chain never hits a
    /// null delegate.
    /// </summary>
    void Empty()
    {
    }

    /// <summary>
    /// Runs the lateUpdater chain once per frame after Update. Queued StartNextStep calls take
    /// effect here.
    /// </summary>
    void LateUpdate()
    {
        lateUpdater();
    }

    /// <summary>
    /// Subtracts this frame's Game.deltaTime from the shared localTimer and reports whether it has
    /// reached 0. Every call consumes time, so two handlers polling it in the same frame count down
    /// twice as fast. It never resets the timer; once expired it keeps returning true until a
    /// caller sets localTimer again.
    /// </summary>
    bool localTimerRanOut()
    {
        localTimer -= Game.deltaTime;
        return localTimer <= 0f;
    }

    /// <summary>
    /// First step handler, run from updater. On playerBase it hides the dragon, starts one wave
    /// once with no warm-up, waits for localTimer (1 second at first) and then calls StartNextStep
    /// directly for step 1. On Island_2, Island_3 and Island_10 it removes itself at once and
    /// queues StartNextStep on lateUpdater. Island_2 and Island_3 also block hero input until their
    /// first step finishes.
    /// </summary>
    void StartFirstStep()
    {
        if (HQ.center.currentIsland.name == "playerBase")
        {
            Game.manager.dragon.gameObject.SetActive(false);
            if (spawnOrcs)
            {
                // Single-wave mode with the warm-up stopped makes the first orcs appear
                // immediately.
                WaveManager.manager.SetWaveUpdateModeSingleWave();     // No warmup when orcs enter
                WaveManager.manager.StopWarmUp();        // No warmup when orcs enter
                WaveManager.manager.StartNextWave();
                ChangeCounterWaveLabel();

			    spawnOrcs = false;

            }
            // The wave is started above, before the timer check, because later frames return here
            // until the countdown ends.
            if (!localTimerRanOut())
            {
                return;
            }
            updater -= this.StartFirstStep;
            StartNextStep();
        }
		else if (HQ.center.currentIsland.name == "Island_2")
        {
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { true });
            // Hides the dragon breath button; StepStarted shows it again for the footman step.
            InGameUI.manager.p2button.gameObject.SetActive(false);
            updater -= this.StartFirstStep;
			lateUpdater += this.StartNextStep;
        }
		else if (HQ.center.currentIsland.name == "Island_3")
		{           
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { true });
			updater -= this.StartFirstStep;
			lateUpdater += this.StartNextStep;
		}
        else if (HQ.center.currentIsland.name == "Island_10")
        {

            updater -= this.StartFirstStep;       
            lateUpdater += this.StartNextStep;
        }
    }

    /// <summary>
    /// Runs only during step 3 and adds the absolute y change since the last reading to movement,
    /// so moving back and forth counts in full. Example: starting at 5.0, a reading of 4.2 adds 0.8
    /// and a later 5.5 adds 1.3. The total of 2.1 exceeds 2, so the hint is hidden, the static
    /// input blocks are cleared and the handler detaches. StepFinished then ends step 3 and hides
    /// the move arrows.
    /// </summary>
    void CheckHeroMovement()
    {       
        if (!L1T3MovementFinished && tutorialState == TutorialState.LVL1_TUT3_LEFT_AND_RIGHT)
		{
			float pos = Game.manager.thePlayer.mytransform.position.y;
			if (pos != startingPlayerPosition)
			{
				if (pos < startingPlayerPosition)
				{
					movement += startingPlayerPosition - pos;
					startingPlayerPosition = pos;
				}
				else if (pos > startingPlayerPosition)
				{
					movement += pos - startingPlayerPosition;
					startingPlayerPosition = pos;
				}
				if (movement > 2)
				{
					updater -= this.CheckHeroMovement;
                    CharacterBubble.Hide();
                    HumanPlayer.blockRightInput = false;
                    HumanPlayer.blockLeftInput = false;

                }
            }
		}
    }

    /// <summary>
    /// Power-step trigger, polled after StartNextStep case 8. It waits for the baron step to
    /// finish, then for localTimer (set to 1 there), then for at least three kills. After that it
    /// looks for a living enemy 0.3 to 0.5 units below the hero on y while the hero is idle or
    /// moving down. A match sets the hero to idle and latches allowViciousStabTutorial. The bubble
    /// is shown and the handler removed on the first frame after that in which the hero is alive.
    /// </summary>
    void Level1Step8()
    {
        if (L1T7BaronIsComingFinished)
        {
            if (!localTimerRanOut())
            {
                return;
            }
            if (countKilledOrcs >= 3)
            {
                foreach (Character enemy in Game.manager.enemies)
                {
                    // Example: a hero at y 10 matches an enemy at y 9.6, which lies between 9.5
                    // and 9.7, but not one at 9.8 or 9.4.
                    if (enemy.transform.position.y > Game.manager.thePlayer.mytransform.position.y - 0.5f)
                    {
                        if (enemy.transform.position.y < Game.manager.thePlayer.mytransform.position.y - 0.3f)
                        {
                            if (((Game.manager.thePlayer.driver.state.direction == EDirection.NONE) || Game.manager.thePlayer.driver.state.direction == EDirection.DOWN)
                                && !enemy.isDead)
                            {
                                Game.manager.thePlayer.anim.Play("idle");
                                allowViciousStabTutorial = true;
                                break;
                            }
                        }
                    }
                }
                if (!Game.manager.thePlayer.isDead)                      // player do not need to be dead for show a bubble!
                {
                    if (allowViciousStabTutorial)
                    {
                        updater -= this.Level1Step8;
                        Debug.Log("Level 1 tutorial 8 start");
                        InGameUI.manager.gemPlus.enabled = false;               // block shop button
                        InGameUI.manager.pauseButton.enabled = false;           // block pause button
                        // Shop and pause stay blocked from here until PowerTutorial handles the
                        // power use.
                        tutorialState = TutorialState.LVL1_TUT8_USE_POWER;
                        CharacterBubble.Show("Use your powers to deal more damage!", 0f, CharacterBubble.ShowIcon.NONE, false, 0f, true, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.POWER);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polled after StartNextStep case 9. Once localTimer (2 after step 8) expires, it waits for
    /// allowSparky, which PowerTutorial sets when the power is used, and then shows the princess's
    /// call for the dragon as step 9.
    /// </summary>
    void Level1Step9()
    {
        if (!localTimerRanOut())
        {
            return;
        }
        if (allowSparky && tutorialState != TutorialState.LVL1_TUT9_WE_NEED_SPARKY)
        {
            updater -= this.Level1Step9;
            Debug.Log("Level 1 tutorial 9 start");
            tutorialState = TutorialState.LVL1_TUT9_WE_NEED_SPARKY;
            CharacterBubble.Show("There’s too many of them! We need Sparky!", 0f, CharacterBubble.ShowIcon.PRINCESS, false, 5f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.PRINCESS);
        }
    }

    /// <summary>
    /// Polled after StartNextStep case 10 until the camera, sent upward when step 9 ended, is on
    /// top of the tower and the dragon is idle. It then hides the first power button, activates
    /// arrowUseFootman and the dark overlay, shows the dragon breath button, blocks shop and pause,
    /// and pauses the game. PowerTutorial unpauses when the breath is used.
    /// </summary>
    void Level1Step10()
    {
        if (InGameUI.manager.scriptableCamera.onTopOfTower())
        {
            if (tutorialState != TutorialState.LVL1_TUT10_USE_DRAGON && ((Dragon)Game.manager.dragon).getState() == Dragon.State.IDLE)
            {
                updater -= this.Level1Step10;
                Debug.Log("Level 1 tutorial 10 start");
                InGameUI.manager.p1button.gameObject.SetActive(false);
                tutorialState = TutorialState.LVL1_TUT10_USE_DRAGON;
                CharacterBubble.Show("Tap to use dragon breath.", 0f, CharacterBubble.ShowIcon.NONE, false, 0f, true, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.BREADTH);
                arrowUseFootman.SetActive(true);
                darkBackground.SetActive(true);
                InGameUI.manager.p2button.gameObject.SetActive(true);
                InGameUI.manager.gemPlus.enabled = false;               // block shop button
                InGameUI.manager.pauseButton.enabled = false;           // block pause button
                Game.manager.Pause(true);
            }
        }
    }

    /// <summary>
    /// Polled after StartNextStep case 11. It waits for localTimer, set to 6 when step 10 ended,
    /// then shows the baron's line as step 11.
    /// </summary>
    void Level1Step11()
    { 
        if (!localTimerRanOut())
        {
            return;
        }
        updater -= this.Level1Step11;
        Debug.Log("Level 1 tutorial 11 start");
        tutorialState = TutorialState.LVL1_TUT11_YOUR_REIGN_IS_DONE;
        CharacterBubble.Show("You think I will be defeated so easily? Your reign is done, old-timer.", 0f, CharacterBubble.ShowIcon.BARON, false, 3.5f, false, false, CharacterBubble.Side.RIGHT, CharacterBubble.BubbleLocator.TUTORIAL_BOTTOM);
    }
    
    /// <summary>
    /// Increments stepIndex and starts the matching step for the current island, usually by setting
    /// tutorialState and showing a bubble. Cases that run from lateUpdater remove the method from
    /// it so they run once per queueing. Cases 8 to 11 on playerBase only attach a polling handler
    /// that starts the step when its condition holds.
    /// </summary>
    void StartNextStep()
    {
        stepIndex++;
        if (HQ.center.currentIsland.name == "playerBase")
        {
            switch (stepIndex)
            {
                case 1://tooOldToFight
                    tutorialState = TutorialState.LVL1_TUT1_TOO_OLD_TO_FIGHT;
                    TowerBubble.Show("Father, stop, you’re too old to fight!", true, 5f);
                    Debug.Log("Level 1 tutorial 1 start");
                    HQ.center.comicBookShown = false;
                    HQ.center.shouldShowComicBook = true;
                    break;
                case 2://kingResponse
                    tutorialState = TutorialState.LVL1_TUT2_KING_RESPONSE;
                    Debug.Log("Level 1 tutorial 2 start");
                    CharacterBubble.Show("Nonsense, child. I will take care of this.", 0, CharacterBubble.ShowIcon.KING, true , 5f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.NONSENSE);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 3://leftAndRight
                    Debug.Log("Level 1 tutorial 3 start");
                    tutorialState = TutorialState.LVL1_TUT3_LEFT_AND_RIGHT;
                    CharacterBubble.Show("Touch the bottom of the screen to move left and right", 0f, CharacterBubble.ShowIcon.NONE, false, -1f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.TUTORIAL_BOTTOM);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 4://attackOrcs
                    tutorialState = TutorialState.LVL1_TUT4_ATTACK_ORCS;
                    Debug.Log("Level 1 tutorial 4 start");
                    CharacterBubble.Show("Stand still in front of enemies to attack!", 0.5f, CharacterBubble.ShowIcon.NONE, false, -1f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.TUTORIAL_TOP);
                    // Enemies held at the bottom by SpawnOnTheBottom are released only now, when
                    // the attack step begins.
                    ReactivateAllStoppedEnemies();
                    lateUpdater -= this.StartNextStep;
                    break;
                case 5://dropEssence
                    Debug.Log("Level 1 tutorial 5 start");
                    tutorialState = TutorialState.LVL1_TUT5_DROP_ESSENCE;
                    InGameUI.manager.gemPlus.enabled = false;               // block shop button
                    InGameUI.manager.pauseButton.enabled = false;           // block pause button
                    CharacterBubble.Show("Enemies drop essence ", 0.02f, CharacterBubble.ShowIcon.NONE, true, 0f, true, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.ESSENCE);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 6://buildDefenses
                    tutorialState = TutorialState.LVL1_TUT6_BUILD_DEFENSES;
                    Debug.Log("Level 1 tutorial 6 start");
                    CharacterBubble.Show("Use essence to build defenses!", 0f, CharacterBubble.ShowIcon.NONE, false, 0f, true, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.BUILD);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 7://baronIsComing
                    tutorialState = TutorialState.LVL1_TUT7_BARON_IS_COMING;
                    CharacterBubble.Show("KILL THE KING!", 0f, CharacterBubble.ShowIcon.BARON, false, 3.5f, false, false, CharacterBubble.Side.RIGHT, CharacterBubble.BubbleLocator.TUTORIAL_BOTTOM);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 8://powers
                    updater += this.Level1Step8;
                    lateUpdater -= this.StartNextStep;

                    break;
                case 9://sparky
                    updater += this.Level1Step9;
                    lateUpdater -= this.StartNextStep;
                    break;
                case 10://dragon
                    updater += this.Level1Step10;
                    lateUpdater -= this.StartNextStep;
                    break;
                case 11://bossIntro
                    updater += this.Level1Step11;
                    lateUpdater -= this.StartNextStep;
                    break;
                case 12:
                   Debug.Log("Level 1 tutorial 12 start");
                    tutorialState = TutorialState.LVL1_TUT12_FATHER_NOO;
                    CharacterBubble.Show("Father, noooo!", 0.5f, CharacterBubble.ShowIcon.PRINCESS, false, 4f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.PRINCESS);
                    lateUpdater -= this.StartNextStep;
                    break;
            }
        }
        else if (HQ.center.currentIsland.name == "Island_2")
        {
            switch (stepIndex)
            {
                case 1://fire
                    Debug.Log("Level 2 tutorial 1 start");
                    tutorialState = TutorialState.LVL2_TUT1_BOOBY_TRAP_BLOCK;
                    CharacterBubble.Show("The booby trap can block enemies’ advance!", 1f, CharacterBubble.ShowIcon.NONE, true, 0f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.TRAP);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 2://footmanAssist
                    Debug.Log("Level 2 tutorial 2 start");
                    tutorialState = TutorialState.LVL2_TUT2_FOOTMAN_ASSIST;
                    CharacterBubble.Show("Footmen can assist you in battle!", 10f, CharacterBubble.ShowIcon.NONE, false, 0f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.BREADTH);
                    lateUpdater -= this.StartNextStep;
                    break;
            }
        }
        else if (HQ.center.currentIsland.name == "Island_3")
        {
            switch (stepIndex)
            {
                case 1:		// remodel					
                    Debug.Log("Level 3 tutorial 1 start");
                    tutorialState = TutorialState.LVL3_TUT1_TIME_TO_REDECORATE;
                    CharacterBubble.Show("Time to remodel! First build the floor.", 1f, CharacterBubble.ShowIcon.NONE, false, 0f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.TUTORIAL_BOTTOM);
                    lateUpdater -= this.StartNextStep;
                    break;
                case 2:		//upgrade
                    Debug.Log("Level 3 tutorial 2 start");
                    tutorialState = TutorialState.LVL3_TUT2_TAP_TO_UPGRADE;
                    CharacterBubble.Show("Good, now stand on the floor and tap to upgrade! Here, have some ore.", 2.5f, CharacterBubble.ShowIcon.NONE, false, 0f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.TAP_TO_UPGRADE);
                    lateUpdater -= this.StartNextStep;
                    break;
            }
        }
        else if (HQ.center.currentIsland.name == "Island_10")
        {
            switch (stepIndex)
            {
                case 1://demon
                    // Takes the first sacrificial floor in tower order. Its second waypoint
                    // positions the floor marker (0.555 below it on y, with x and z at 0) and the
                    // stand-here effect (1 higher on z).
                    foreach (Floor floorIn in Tower.sharedTower.floors)
                    {
                        if (floorIn.kind == Floor.Kind.SACRIFICIAL)
                        {
                            buildedDemonFloorL11T1 = floorIn;
                            break;
                        }
                    }
                    tutorialState = TutorialState.LVL11_TUT1_RELEASE_DEMON;
                    CharacterBubble.Show("Kill three enemies on this floor to release a demon!", 1f, CharacterBubble.ShowIcon.PRINCESS, false, 0f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.PRINCESS);

                    // Arms ShowHideArrowForDemonTutorial and CheckIfDemonReleased, which
                    // StepStarted attaches.
                    L17t1CounterStarted = true;
                    floorMarkerEffect = (GameObject)Instantiate(floorMarkerSackTrapEffectPrefab, new Vector3(0, buildedDemonFloorL11T1.waypoints[1].transform.position.y - 0.555f, 0 ), Quaternion.identity);
                    effectInstance = (GameObject)Instantiate(standHereEffect, new Vector3(buildedDemonFloorL11T1.waypoints[1].transform.position.x, buildedDemonFloorL11T1.waypoints[1].transform.position.y, buildedDemonFloorL11T1.waypoints[1].transform.position.z + 1), Quaternion.identity);
                    effectInstance.SetActive(true);
                    lateUpdater -= this.StartNextStep;
                    break;
            }
        }
    }

    /// <summary>
    /// Points the hero toward the sacrificial floor during the demon step. The left arrow shows
    /// while the hero's y is below the floor's y, the right arrow while it is more than 3.6 above,
    /// and neither in between. Example with the floor at y 10: y 8 shows left, 12 shows neither, 14
    /// shows right. Each arrow is toggled only when its state has to change.
    /// </summary>
    void ShowHideArrowForDemonTutorial()
    {
        if (L17t1CounterStarted && !L17t1CounterFinished && tutorialState == TutorialState.LVL11_TUT1_RELEASE_DEMON)
        {
                if (Game.manager.thePlayer.transform.position.y < buildedDemonFloorL11T1.mytransform.position.y)
                {
                    if (!leftMoveArrow.activeSelf)
                    {
                        leftMoveArrow.SetActive(true);
                    }
                }
                else if (Game.manager.thePlayer.transform.position.y >= buildedDemonFloorL11T1.mytransform.position.y)
                {
                    if (leftMoveArrow.activeSelf)
                    {
                        leftMoveArrow.SetActive(false);
                    }
                }
                if (Game.manager.thePlayer.transform.position.y > buildedDemonFloorL11T1.mytransform.position.y + 3.6f)
                {
                    if (!rightMoveArrow.activeSelf)
                    {
                        rightMoveArrow.SetActive(true);
                    }
                }
                else if (Game.manager.thePlayer.transform.position.y <= buildedDemonFloorL11T1.mytransform.position.y + 3.6f)
                {
                    if (rightMoveArrow.activeSelf)
                    {
                        rightMoveArrow.SetActive(false);
                    }
                }
        }
    }

    /// <summary>
    /// Polls the static SacrificialFloor.tutorialL17T1DemonReleased during the demon step, hides
    /// the bubble when the flag turns true and detaches. StepFinished resets the flag to false so
    /// it does not carry over.
    /// </summary>
    void CheckIfDemonReleased()
    {
        if (L17t1CounterStarted && !L17t1CounterFinished && tutorialState == TutorialState.LVL11_TUT1_RELEASE_DEMON)
        {                        
            if (SacrificialFloor.tutorialL17T1DemonReleased)
            {
                CharacterBubble.Hide();
                updater -= this.CheckIfDemonReleased;
            }            
        }
    }

    /// <summary>
    /// Attached by BaseHealthChanged when the Help! hint interrupts step 4. Once no enemies remain
    /// it restores the step 4 state and calls StepFinished directly, which completes step 4 and
    /// queues step 5.
    /// </summary>
    void ContinueAfterHelp()
    {
        if (Game.manager.enemies.Count == 0)
        {
            tutorialState = TutorialState.LVL1_TUT4_ATTACK_ORCS;
            StepFinished();
            updater -= this.ContinueAfterHelp;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs the updater handlers present at the start of the call. A handler added during the
        // call first runs on the next frame, and one removed during the call still finishes this
        // frame.
        updater();
    }

	/// <summary>
	/// On playerBase every kill increments countKilledOrcs. From the third kill on, the attack hint
	/// is hidden if step 4 is still active.
	/// </summary>
	public void EnemyKilled(Agent enemy, Vector3 position)
	{
        if (HQ.center.currentIsland.name == "playerBase")
        {
            countKilledOrcs++;
            if (countKilledOrcs >= 3)
            {
                if (tutorialState == TutorialState.LVL1_TUT4_ATTACK_ORCS)
                {
                    CharacterBubble.Hide();
                }
            }
        }
        if (HQ.center.currentIsland.name == "playerBase" || HQ.center.currentIsland.name == "Island_2")
        {
            enemisRelocatedAndKilled.Add(enemy.GetInstanceID());
        }
    }

	/// <summary>
	/// Reacts to a floor being built. On playerBase, a rolling fireball floor built during step 6
	/// lifts the pause and hides the hint. On Island_3 the first rolling fireball floor becomes
	/// floorForUpgrade. On Island_4 and Island_5 any floor hides the build reminder and records
	/// that a floor exists.
	/// </summary>
	void FloorAdded(Floor floor)
	{
        if (HQ.center.currentIsland.name == "playerBase")
        {
            if (floor.kind == Floor.Kind.ROLLING_FIREBALL)
            {
                if (!L1T6BuildDefensesFinished)
                {
                    if (tutorialState == TutorialState.LVL1_TUT6_BUILD_DEFENSES)
                    {
                        InGameUI.manager.gemPlus.enabled = true;               // unblock shop button
                        InGameUI.manager.pauseButton.enabled = true;           // unblock pause button
                        Game.manager.Pause(false);
                        CharacterBubble.Hide();
                    }
                }
            }
        }
        else if (HQ.center.currentIsland.name == "Island_3")
        {
            if (floor.kind == Floor.Kind.ROLLING_FIREBALL)
            {
                if (tutorialState == TutorialState.LVL3_TUT1_TIME_TO_REDECORATE)
                {
                    CharacterBubble.Hide();

                    // Searches the tower rather than using the floor argument and takes the first
                    // rolling fireball floor in tower order.
                    foreach (Floor buildFloor in Tower.sharedTower.floors)
                    {
                        if (buildFloor.kind == Floor.Kind.ROLLING_FIREBALL)
                        {
                            floorForUpgrade = buildFloor;
                            break;
                        }
                    }
                }
            }
        }
        else if (HQ.center.currentIsland.name == "Island_4" || HQ.center.currentIsland.name == "Island_5")
        {
            HideDontForgetTutorial();
            anyFloorBuilded = true;
        }
    }

    /// <summary>
    /// Ends the Island_3 upgrade hint when the floor resulting from an upgrade is a rolling
    /// fireball floor, and stops ShowUpgradeArrow.
    /// </summary>
    void FloorUpgraded(Floor floor, Floor removedFloor)
	{
        if (HQ.center.currentIsland.name == "Island_3")
        {
            if (tutorialState == TutorialState.LVL3_TUT2_TAP_TO_UPGRADE)
            {
                if (floor.kind == Floor.Kind.ROLLING_FIREBALL)
                {
                    CharacterBubble.Hide();
                    updater -= this.ShowUpgradeArrow;
                }
            }
        }
    }

    /// <summary>
    /// Polled during the Island_3 upgrade step. While the upgrade button is visible it hides the
    /// move arrows and floor markers and shows the upgrade arrow. When the button disappears it
    /// restores the markers and shows the right arrow if the hero's y is more than 3.6 above the
    /// floor, otherwise the left arrow. The activeSelf checks make each switch happen once per
    /// change.
    /// </summary>
    void ShowUpgradeArrow()
    {
        if (InGameUI.manager.upgradeFloorButton.gameObject.activeSelf && !arrowUpgradeTower.activeSelf)
        {
            leftMoveArrow.SetActive(false);
            rightMoveArrow.SetActive(false);
            floorMarkerEffect.SetActive(false);
            effectInstance.SetActive(false);
            arrowUpgradeTower.SetActive(true);
        }
        else if (!InGameUI.manager.upgradeFloorButton.gameObject.activeSelf && arrowUpgradeTower.activeSelf)
        {
            floorMarkerEffect.SetActive(true);
            effectInstance.SetActive(true);
            arrowUpgradeTower.SetActive(false);
            if (Game.manager.thePlayer.transform.position.y > floorForUpgrade.mytransform.position.y + 3.6f)
            {                
                rightMoveArrow.SetActive(true);
            }
            else
            {               
                leftMoveArrow.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Ends the footman hint on Island_2. While the build reminder is active it recomputes
    /// minPriceForBuild from the current button prices.
    /// </summary>
    void SummonFootman()
    {
        if (tutorialState == TutorialState.LVL2_TUT2_FOOTMAN_ASSIST)
        {
            CharacterBubble.Hide();
        }
        else if (tutorialState == TutorialState.DONT_FORGET_TO_BUILD)
        {
            minPriceForBuild = GetMinPriceForBuild();
        }
    }

    /// <summary>
    /// When the sack trap catches fire during the Island_2 booby trap step, queues StartNextStep.
    /// </summary>
    void SackTrapOnFire()
    {
            if (tutorialState == TutorialState.LVL2_TUT1_BOOBY_TRAP_BLOCK)
            {
                lateUpdater += this.StartNextStep;
            }
    }

    /// <summary>
    /// Raised when a power is used. On playerBase during step 8 or step 10 it unpauses the game,
    /// re-enables shop and pause, and sets allowSparky for Level1Step9. For the dragon step it also
    /// marks the breath as used, attaches PrepareHeroForDeath and ReturnNormalTraitsForHero, shows
    /// the first power button again, drops the enemies to 1 health and moves the camera back to the
    /// hero.
    /// </summary>
    void PowerTutorial(bool clicked, bool ready)
    {
        if (HQ.center.currentIsland.name == "playerBase")
        {
            {
                if (tutorialState == TutorialState.LVL1_TUT8_USE_POWER || tutorialState == TutorialState.LVL1_TUT10_USE_DRAGON)
                {
                    Game.manager.Pause(false);
                    InGameUI.manager.gemPlus.enabled = true;               // unblock shop button
                    InGameUI.manager.pauseButton.enabled = true;           // unblock pause button
                    allowSparky = true;

                    if (tutorialState == TutorialState.LVL1_TUT10_USE_DRAGON)
                    {
                        L1T10UseDragonStarted = true;
                        updater += this.PrepareHeroForDeath;
                        InGameUI.manager.p1button.gameObject.SetActive(true);
                        ReturnNormalTraitsForEnemies();

                        InGameUI.manager.scriptableCamera.StartMovingFromTopOfTowerToHero();
                        updater += this.ReturnNormalTraitsForHero;
                    }
                    CharacterBubble.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Polled from lateUpdater after DisableAllForTutorial until the win or lose screen is active.
    /// It detaches only after finding the bubble active and hiding it.
    /// </summary>
    void CheckIfCharacterBubbleEnabledOnEnd()           // becouse death does not end tutorial - if characterBubble is activated it needs to be turned of when level ends
    {
        if (InGameUI.manager.endSequence.GetComponent<EndSequence>().completeWinScreen.activeSelf || InGameUI.manager.endSequence.GetComponent<EndSequence>().completeLoseScreen.activeSelf)
        {
            if (CharacterBubble.characterBubble.gameObject.activeSelf)
            {
                CharacterBubble.characterBubble.gameObject.SetActive(false);
                lateUpdater -= this.CheckIfCharacterBubbleEnabledOnEnd;
            }
        }
    }

    /// <summary>
    /// Ends any running step when the hero dies, a revive fails, the level ender is reached or all
    /// waves are killed. It clears the state, hides arrows, markers and the overlay, unblocks input
    /// and unpauses. On playerBase, from the dragon step until step 12 finishes, it queues
    /// StartNextStep instead of hiding the pointer arrows. Finally it attaches the poller that
    /// hides a leftover bubble on the end screen.
    /// </summary>
    void DisableAllForTutorial()
    {
        tutorialState = TutorialState.NONE;
        leftMoveArrow.SetActive(false);
        rightMoveArrow.SetActive(false);
        if (floorMarkerEffect != null)
        {
            floorMarkerEffect.SetActive(false);
        }
        if (effectInstance != null)
        {
            effectInstance.SetActive(false);
        }
        darkBackground.SetActive(false);
        HumanPlayer.blockRightInput = false;
        HumanPlayer.blockLeftInput = false;
        Game.manager.Pause(false);

        if (HQ.center.currentIsland.name == "playerBase" && L1T10UseDragonStarted && !L1T12FatherNooFinished)
        {
            lateUpdater += this.StartNextStep;
        }
        else
        {
            DisableAllTutorialArrows();
        }

        HideDontForgetTutorial();
        lateUpdater += this.CheckIfCharacterBubbleEnabledOnEnd;
    }

    /// <summary>
    /// Hides the portal effect and every pointer arrow. The bubble is kept when the state is
    /// HELP_HELP, because BaseHealthChanged calls this right after showing the Help! Help! bubble.
    /// </summary>
    void DisableAllTutorialArrows()
    {
        if (dorcPortalEffect != null && dorcPortalEffect.activeSelf)
        {
            dorcPortalEffect.SetActive(false);
        }
        arrowBuildSackTower.SetActive(false);
        arrowUsePower.SetActive(false);
        arrowUseFootman.SetActive(false);
        arrowBuildFireball.SetActive(false);
        arrowUpgradeTower.SetActive(false);
        arrowOre.SetActive(false);
        if (tutorialState != TutorialState.HELP_HELP)
        {
            CharacterBubble.Hide();
        }
    }

    /// <summary>
    /// Saves completed flags to HQ.center.tutorialState. On playerBase, L1T6 is saved whenever all
    /// waves are killed; other flags are saved only when their local completion flag is set, and
    /// L6T3 is always set. It then runs DisableAllForTutorial.
    /// </summary>
    void SaveAndDisableAll()                            // called when all waves killed - for tutorials with waves
    {
        if (HQ.center.currentIsland.name == "playerBase" && !HQ.center.tutorialState.L1T6_finished)
        {
            HQ.center.tutorialState.L1T6_finished = true;
        }
        if (L2t1CounterFinished && !HQ.center.tutorialState.L2T1_finished)
        {
            HQ.center.tutorialState.L2T1_finished = true;
        }
        if (L3t1RemodelFinished && !HQ.center.tutorialState.L3T1_finished)
        {
            HQ.center.tutorialState.L3T1_finished = true;
        }
        if (L3t2UpgradeFinished && !HQ.center.tutorialState.L3T2_finished)
        {
            HQ.center.tutorialState.L3T2_finished = true;
        }
        HQ.center.tutorialState.L6T3_finished = true;
        if (L17t1CounterFinished && !HQ.center.tutorialState.L17T1_finished)
        {
            HQ.center.tutorialState.L17T1_finished = true;
        }
        DisableAllForTutorial();
    }

    /// <summary>
    /// Used when step 6 starts with the hero on the roof. It shows the right arrow until the hero's
    /// y drops more than 0.3 below the roof, then reruns StepStarted. The state is still step 6 and
    /// the hero is now past the 0.1 threshold there, so the build branch runs. Example with the
    /// roof at 20: a hero at 19.6 is below 19.7 here and below 19.9 in StepStarted.
    /// </summary>
    void MoveDownToAllowBuild()
    {
        if (!rightMoveArrow.activeSelf)
        {
            rightMoveArrow.SetActive(true);
        }
        if (Game.manager.thePlayer.transform.position.y < Tower.sharedTower.roof.transform.position.y - 0.3f)
        {
            rightMoveArrow.SetActive(false);
            StepStarted();
            updater -= this.MoveDownToAllowBuild;
        }
    }

    /// <summary>
    /// Raised through tutorialStepStartedDelegate. It sets up what the current tutorialState needs,
    /// such as unblocking input, pausing with the dark overlay, showing arrows or attaching
    /// pollers.
    /// </summary>
    void StepStarted()
    {
        if (tutorialState == TutorialState.LVL1_TUT3_LEFT_AND_RIGHT)
        {
            // Step 3 frees hero input and starts counting movement in CheckHeroMovement.
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { false });
            rightMoveArrow.SetActive(true);
            leftMoveArrow.SetActive(true);
            updater += this.CheckHeroMovement;
        }
        else if (tutorialState == TutorialState.LVL1_TUT4_ATTACK_ORCS)
        {            
            L1T4AttackOrcsStarted = true;
        }
        else if (tutorialState == TutorialState.LVL1_TUT5_DROP_ESSENCE)
        {
            // The back button stays disabled through the paused essence hint; StepFinished
            // re-enables it when step 6 ends.
            BackButtonMenager.handleBackButton = false;
            darkBackground.SetActive(true);
            oreIconScale.enabled = true;
            oreIconScale.Play();
            Game.manager.Pause(true);
        }
        else if (tutorialState == TutorialState.LVL1_TUT6_BUILD_DEFENSES)
        {
            // When the hero is within 0.1 of the roof, the overlay is dropped and
            // MoveDownToAllowBuild waits for the hero to walk down before rerunning this branch.
            // Otherwise the build button and arrow are shown and the game is paused.
            if (Game.manager.thePlayer.transform.position.y >= Tower.sharedTower.roof.transform.position.y - 0.1f)
            {
                darkBackground.SetActive(false);                
                oreIconScale.enabled = false;
                Game.manager.Pause(false);
                updater += this.MoveDownToAllowBuild;
            }
            else
            {
                InGameUI.EnableBuildButton();
                arrowBuildSackTower.SetActive(true);
                darkBackground.SetActive(true);
                Game.manager.Pause(true);

                // Floor2Button and Floor3Button are hidden for step 6, so only the remaining build
                // buttons are offered.
                foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>())
                {
                    if (b.name == "Floor2Button")
                    {
                        if (b.gameObject.activeSelf)
                        {
                            b.gameObject.SetActive(false);
                        }
                    }
                    if (b.name == "Floor3Button")
                    {
                        if (b.gameObject.activeSelf)
                        {
                            b.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        else if (tutorialState == TutorialState.LVL1_TUT8_USE_POWER)
        {
            // The game stays paused with the power arrow shown until PowerTutorial sees the power
            // used.
            BackButtonMenager.handleBackButton = false;
            arrowUsePower.SetActive(true);
            darkBackground.SetActive(true);
            InGameUI.manager.p1button.gameObject.SetActive(true);
            InGameUI.manager.p1effect.startEffect();
            Game.manager.Pause(true);
        }
        else if (tutorialState == TutorialState.LVL1_TUT7_BARON_IS_COMING)
        {
            // Holds the tutorial baron, created when step 6 finished, in place with the idle
            // animation and speed 0.
            StopEnemy(tutorialBaron);
        }
        else if (tutorialState == TutorialState.LVL1_TUT10_USE_DRAGON)
        {
            BackButtonMenager.handleBackButton = false;
        }
        else if (tutorialState == TutorialState.LVL1_TUT11_YOUR_REIGN_IS_DONE)
        {
            L1T11YourReignIsDoneStarted = true;
        }
        else if (tutorialState == TutorialState.LVL1_TUT12_FATHER_NOO)
        {
            // The closing step freezes every enemy; see StopAllEnemiesLocaly.
            StopAllEnemiesLocaly();
        }
        // LEVEL 2   
        else if (tutorialState == TutorialState.LVL2_TUT2_FOOTMAN_ASSIST)
        {
            arrowUseFootman.SetActive(true);
            InGameUI.manager.p2button.gameObject.SetActive(true);
        }
        // LEVEL 3   
        else if (tutorialState == TutorialState.LVL3_TUT1_TIME_TO_REDECORATE)
        {
            arrowBuildSackTower.SetActive(true);
        }
        else if (tutorialState == TutorialState.LVL3_TUT2_TAP_TO_UPGRADE)
        {
            // Grants 200 ore and marks floorForUpgrade. ShowUpgradeArrow then switches between the
            // move arrows and the upgrade arrow.
            Game.manager.AddOre(200, Game.ResourceOrigin.TUTORIAL_REWARD);
            floorMarkerEffect = (GameObject)Instantiate(floorMarkerSackTrapEffectPrefab, new Vector3(0, floorForUpgrade.waypoints[1].transform.position.y - 0.555f, 0), Quaternion.identity);
            effectInstance = (GameObject)Instantiate(standHereEffect, new Vector3(floorForUpgrade.waypoints[1].transform.position.x, floorForUpgrade.waypoints[1].transform.position.y, floorForUpgrade.waypoints[1].transform.position.z + 1), Quaternion.identity);
            effectInstance.SetActive(true);
            updater += this.ShowUpgradeArrow;
            leftMoveArrow.SetActive(true);
        }
        // LEVEL 11
        else if (tutorialState == TutorialState.LVL11_TUT1_RELEASE_DEMON)
        {

            // Both demon pollers depend on L17t1CounterStarted, which StartNextStep sets.
            updater += this.ShowHideArrowForDemonTutorial;
            updater += CheckIfDemonReleased;
        }
        else if (tutorialState == TutorialState.DONT_FORGET_TO_BUILD)
        {
            // The ore arrow stays up until StepFinished handles the build reminder.
            arrowOre.SetActive(true);
        }
    }

    /// <summary>
    /// Raised through tutorialStepFinishedDelegate. Each branch records completion of the current
    /// step (a local flag, a saved flag where one exists, and a GA event with value 1), undoes that
    /// step's setup and usually queues StartNextStep. Whatever branch runs, tutorialState ends as
    /// NONE, and NONE has no branch, so a second call for the same step does nothing.
    /// </summary>
    void StepFinished()
    {
        if (tutorialState == TutorialState.LVL1_TUT1_TOO_OLD_TO_FIGHT)
        {
            Debug.Log("Level 1 tutorial 1 finished");
            lvl1Tut1EventValueForGA = 1f;
            L1T1TooOldToFightFinished = true;
            //Send GA event
            SendTutorialEvent(lvl1Tut1EventNameForGA, lvl1Tut1EventValueForGA);
            lateUpdater += this.StartNextStep;

        }
        else if (tutorialState == TutorialState.LVL1_TUT2_KING_RESPONSE)
        {
            Debug.Log("Level 1 tutorial 2 finished");
            lvl1Tut2EventValueForGA = 1f;
            L1T2KingResponseFinished = true;
            SendTutorialEvent(lvl1Tut2EventNameForGA, lvl1Tut2EventValueForGA);
            lateUpdater += this.StartNextStep;

        }
        else if (tutorialState == TutorialState.LVL1_TUT3_LEFT_AND_RIGHT)
        {
            // Step 3 saves HQ.center.tutorialState.L1T1_finished, while step 4 below saves
            // L1T3_finished.
            HQ.center.tutorialState.L1T1_finished = true;

            lvl1Tut3EventValueForGA = 1f;
            rightMoveArrow.SetActive(false);
            leftMoveArrow.SetActive(false);
            Debug.Log("Level 1 tutorial 3 finished");
            L1T3MovementFinished = true;
            SendTutorialEvent(lvl1Tut3EventNameForGA, lvl1Tut3EventValueForGA);
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT4_ATTACK_ORCS)
        {
            lvl1Tut4EventValueForGA = 1f;
            Debug.Log("Level 1 tutorial 4 finished");
            HQ.center.tutorialState.L1T3_finished = true;
            L1T4AttackOrcsFinished = true;
            SendTutorialEvent(lvl1Tut4EventNameForGA, lvl1Tut4EventValueForGA);
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT5_DROP_ESSENCE)
        {
            lvl1Tut5EventValueForGA = 1f;
            Debug.Log("Level 1 tutorial 5 finished");
            L1T5DropEssenceFinished = true;
            SendTutorialEvent(lvl1Tut5EventNameForGA, lvl1Tut5EventValueForGA);
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT6_BUILD_DEFENSES)
        {
            lvl1Tut6EventValueForGA = 1f;
            BackButtonMenager.handleBackButton = true;
            Debug.Log("Level 1 tutorial 6 finished");
            L1T6BuildDefensesFinished = true;
            //Send GA
            SendTutorialEvent(lvl1Tut6EventNameForGA, lvl1Tut6EventValueForGA);
            arrowBuildSackTower.SetActive(false);
            darkBackground.SetActive(false);
            oreIconScale.ResetToBeginning();
            oreIconScale.enabled = false;

            // The baron wave spawns at floor 0's first waypoint with spawn distance 1.2. The
            // tutorial baron's minimum health is set to 100. SetFakeTraits buffs enemies and hero
            // once localTimer's 2 seconds run out.
            WaveManager.manager.SetNewSpawnPoint(Tower.sharedTower.floors[0].waypoints[0].transform.position);
            WaveManager.manager.ChangeSpawnDistance(1.2f);
            WaveManager.manager.StartNextWave();
            ChangeCounterWaveLabel();
            tutorialBaron = WaveManager.manager.CreateAgent("BaronNecroTutorial", WaveManager.manager.GetSpawnPos());
			tutorialBaron.GetComponent<Baron>().SetMinimumHealth (100);
            localTimer = 2f;
            updater += this.SetFakeTraits;
        }
        else if (tutorialState == TutorialState.LVL1_TUT7_BARON_IS_COMING)
        {
            lvl1Tut7EventValueForGA = 1f;
            L1T7BaronIsComingFinished = true;
            SendTutorialEvent(lvl1Tut7EventNameForGA, lvl1Tut7EventValueForGA);
            Debug.Log("Level 1 tutorial 7 finished");
            BackButtonMenager.handleBackButton = true;
            // Level1Step8 waits on this 1-second countdown after the baron step.
            localTimer = 1f;
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT8_USE_POWER)
        {
            lvl1Tut8EventValueForGA = 1f;
            Debug.Log("Level 1 tutorial 8 finished");
            BackButtonMenager.handleBackButton = true;
            darkBackground.SetActive(false);
            arrowUsePower.SetActive(false);
            Game.manager.Pause(false);
            L1T8UsePowerFinished = true;
            SendTutorialEvent(lvl1Tut8EventNameForGA, lvl1Tut8EventValueForGA);
            // Level1Step9 waits on this 2-second countdown.
            localTimer = 2f;
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT9_WE_NEED_SPARKY)
        {
            lvl1Tut9EventValueForGA = 1f;
            L1T9WeNeedSparkyFinished = true;
            SendTutorialEvent(lvl1Tut9EventNameForGA, lvl1Tut9EventValueForGA);
            Debug.Log("Level 1 tutorial 9 finished");
            // Step 9 ends by freezing enemies, sending the camera to the tower top for
            // Level1Step10, and setting hero damage to 0 and armor to 100.
            // ReturnNormalTraitsForHero later sets damage to 100 and armor to 5.
            StopAllEnemiesLocaly();
            BackButtonMenager.handleBackButton = false;
            InGameUI.manager.scriptableCamera.StartMovingFromHeroToTopOfTower();
            fireballStopFire = true;
            Game.manager.thePlayer.currentWeapon.damage.physicalDmg = 0f;
            Game.manager.thePlayer.traits.armor = 100;
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT10_USE_DRAGON)
        {
            lvl1Tut10EventValueForGA = 1f;
            L1T10UseDragonFinished = true;
            SendTutorialEvent(lvl1Tut10EventNameForGA, lvl1Tut10EventValueForGA);
            Debug.Log("Level 1 tutorial 10 finished");
            BackButtonMenager.handleBackButton = true;
            arrowUseFootman.SetActive(false);
            darkBackground.SetActive(false);
            // Enemies frozen at the end of step 9 move again, and the 6-second countdown delays
            // the baron's line in Level1Step11.
            GoAllEnemiesLocaly();
            localTimer = 6f;
            lateUpdater += this.StartNextStep;
        }
        else if (tutorialState == TutorialState.LVL1_TUT11_YOUR_REIGN_IS_DONE)
        {
            lvl1Tut11EventValueForGA = 1f;
            L1T11YourReignIsDoneFinished = true;
            SendTutorialEvent(lvl1Tut11EventNameForGA, lvl1Tut11EventValueForGA);
            Debug.Log("Level 1 tutorial 11 finished");
            BackButtonMenager.handleBackButton = true;
        }
        else if (tutorialState == TutorialState.LVL1_TUT12_FATHER_NOO)
        {
            lvl1Tut12EventValueForGA = 1f;
            L1T12FatherNooFinished = true;
            SendTutorialEvent(lvl1Tut12EventNameForGA, lvl1Tut12EventValueForGA);
            Debug.Log("Level 1 tutorial 12 finished");
            BackButtonMenager.handleBackButton = true;
            HQ.center.shouldShowComicBook = true;            //so King story can be started - its started after battle
            HQ.center.comicBookPage = 1;
            fireballStopFire = false;
            Game.manager.KingDied();
        }
        // LEVEL 2
        else if (tutorialState == TutorialState.LVL2_TUT1_BOOBY_TRAP_BLOCK)
        {
            lvl2Tut1EventValueForGA = 1f;
            L2T1BoobtTrapBlockFinished = true;
            // L2t1CounterFinished lets SaveAndDisableAll save the Island_2 step when the waves
            // end. Input blocked in StartFirstStep is freed, held enemies are released and waves
            // return to normal mode.
            L2t1CounterFinished = true;
            SendTutorialEvent(lvl2Tut1EventNameForGA, lvl2Tut1EventValueForGA);
            WaveManager.manager.SetWaveUpdateModeNormal();
            Debug.Log("Level 2 tutorial 1 finished");
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { false });
            ReactivateAllStoppedEnemies();
            lateUpdater += this.StartNextStep;
            ShowMoveArrowsOnStartTemporarily();
        }
        else if (tutorialState == TutorialState.LVL2_TUT2_FOOTMAN_ASSIST)
        {
            lvl2Tut2EventValueForGA = 1f;
            L2T2FootmanAssistFinished = true;
            SendTutorialEvent(lvl2Tut2EventNameForGA, lvl2Tut2EventValueForGA);
            Debug.Log("Level 2 tutorial 2 finished");
            arrowUseFootman.SetActive(false);
            // Shows again the floor buttons that Start hid, using the same battleFloors counts.
            foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>(true))
            {
                if (b.name == "Floor1Button" && HQ.center.playerState.battleFloors.Count > 0)
                {
                    b.gameObject.SetActive(true);
                }
                else if (b.name == "Floor2Button" && HQ.center.playerState.battleFloors.Count > 1)
                {
                    b.gameObject.SetActive(true);
                }
                else if (b.name == "Floor3Button" && HQ.center.playerState.battleFloors.Count > 2)
                {
                    b.gameObject.SetActive(true);
                }
            }
            Tower.sharedTower.ShowBuildPointerIfPossible();
        }
        // LEVEL 3
        else if (tutorialState == TutorialState.LVL3_TUT1_TIME_TO_REDECORATE)
        {
            Debug.Log("Level 3 tutorial 1 finished");
            tutorialState = TutorialState.NONE;
            arrowBuildSackTower.SetActive(false);                 
            
            // Set for the duration of the upgrade step and cleared again when that step finishes.
            ChangeableFloor.tutorialBlockChangeIconL6t2 = true;

            L3t1RemodelFinished = true;
            Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { false });
            lvl3Tut1EventValueForGA = 1f;
            SendTutorialEvent(lvl3Tut1EventNameForGA, lvl3Tut1EventValueForGA);
            lateUpdater += this.StartNextStep;
            ShowMoveArrowsOnStartTemporarily();             // can not be in StepStarted - it will be immediately hide - hide arrows are called after StepStarted           
        }
        else if (tutorialState == TutorialState.LVL3_TUT2_TAP_TO_UPGRADE)
        {
            tutorialState = TutorialState.NONE;
            // Restores what Start blocked on Island_3: Floor2Button always, Floor3Button when
            // three floors are owned, the footman button and the dragon breath button. Waves
            // return to normal mode and held enemies are released.
            ChangeableFloor.tutorialBlockChangeIconL6t2 = false;
            InGameUI.manager.tutorialBlockEnableFootman = false; // unblock btn summon male - on l17
            foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>(true))
            {
                if (b.name == "Floor2Button")
                {
                    b.gameObject.SetActive(true);
                }
                else if (b.name == "Floor3Button" && HQ.center.playerState.battleFloors.Count > 2)
                {
                    b.gameObject.SetActive(true);
                }
            }
            effectInstance.SetActive(false);
            floorMarkerEffect.SetActive(false);
            InGameUI.manager.p2button.gameObject.SetActive(true);

            WaveManager.manager.SetWaveUpdateModeNormal();
            ReactivateAllStoppedEnemies();
            arrowUpgradeTower.SetActive(false);
            Debug.Log("Level 3 tutorial 2 finished");
            leftMoveArrow.SetActive(false);
            L3t2UpgradeFinished = true;
            lvl3Tut2EventValueForGA = 1f;
            SendTutorialEvent(lvl3Tut2EventNameForGA, lvl3Tut2EventValueForGA);

        }
        else if (tutorialState == TutorialState.DONT_FORGET_TO_BUILD)
        {
            // The build reminder ends by hiding the ore arrow and reporting a GA event.
            arrowOre.SetActive(false);
            tutDontForgetToBuildEventValueForGA = 1f;
            SendTutorialEvent(tutDontForgetToBuildEventNameForGA, tutDontForgetToBuildEventValueForGA);
        }

        // LEVEL 11
        else if (tutorialState == TutorialState.LVL11_TUT1_RELEASE_DEMON)
        {
            Debug.Log("Level 11 tutorial 1 finished");
            SacrificialFloor.tutorialL17T1DemonReleased = false; //reseting sacrificial floor for tutorial 
            if (effectInstance != null)
            {
                effectInstance.SetActive(false);
            }
            if (floorMarkerEffect != null)
            {
                floorMarkerEffect.SetActive(false);
            }            
            L17t1CounterFinished = true;
            rightMoveArrow.SetActive(false);            
            leftMoveArrow.SetActive(false);
            lvl11Tut1EventValueForGA = 1f;
            SendTutorialEvent(lvl11Tut1EventNameForGA, lvl11Tut1EventValueForGA);
            updater -= this.ShowHideArrowForDemonTutorial;
        }

        // Resets the state after every branch, so pollers gated on NONE can start again.
        tutorialState = TutorialState.NONE;
    }

    /// <summary>
    /// Briefly flashes both move arrows after the Island_2 or Island_3 first step. It sets
    /// localTimer to 2 seconds on Island_3 and 4 elsewhere, starts the arrows fully transparent
    /// with their scale tweens off, fades them in and attaches WaitAndHideMoveArrows to fade them
    /// out when the timer ends.
    /// </summary>
    void ShowMoveArrowsOnStartTemporarily()
    {
        if (HQ.center.currentIsland.name == "Island_3")
        {
            localTimer = 2f;
        }
        else
        {
            localTimer = 4f;
        }
        //Changing colors or sprites should have no effect if the alpha component is 0
        leftMoveArrow.GetComponent<UISprite>().alpha = 0;
        rightMoveArrow.GetComponent<UISprite>().alpha = 0;
        leftMoveArrow.SetActive(true);
        rightMoveArrow.SetActive(true);
        leftMoveArrow.GetComponent<TweenScale>().enabled = false;
        rightMoveArrow.GetComponent<TweenScale>().enabled = false;
        leftMoveArrow.GetComponent<TweenAlpha>().PlayForward();
        rightMoveArrow.GetComponent<TweenAlpha>().PlayForward();
        updater += this.WaitAndHideMoveArrows;
    }
    /// <summary>
    /// Once the countdown has ended it calls PlayReverse on both alpha tweens every frame. It never
    /// removes itself; EnableTweenScaleForMoveArrows detaches it.
    /// </summary>
    void WaitAndHideMoveArrows()
    {
        if (!localTimerRanOut())
        {
            return;
        }
        leftMoveArrow.GetComponent<TweenAlpha>().PlayReverse();
        rightMoveArrow.GetComponent<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// Public entry that turns the arrows' scale tweens back on. If the arrows are fully faded out
    /// it also stops WaitAndHideMoveArrows, deactivates the arrows and resets alpha to 1, so the
    /// next SetActive(true) shows them visible.
    /// </summary>
    public void EnableTweenScaleForMoveArrows()
    {
        leftMoveArrow.GetComponent<TweenScale>().enabled = true;
        rightMoveArrow.GetComponent<TweenScale>().enabled = true;
        if (leftMoveArrow.GetComponent<UISprite>().alpha == 0)
        {
            updater -= this.WaitAndHideMoveArrows;
            leftMoveArrow.SetActive(false);
            rightMoveArrow.SetActive(false);
            //Changing colors or sprites should have no effect if the alpha component is 0
            leftMoveArrow.GetComponent<UISprite>().alpha = 1;
            rightMoveArrow.GetComponent<UISprite>().alpha = 1;
        }
    }

    #region GameAnalytics
    /// <summary>
    /// Builds the design event id from the banner island number, its three-digit zero-padded form
    /// and the world id, and sends it only for positive values. Example: island 7 with YOU_ARE_HURT
    /// gives tutorial_level_7:&lt;world&gt;:level_007:YOU_ARE_HURT, where &lt;world&gt; is what
    /// getWorldID returns.
    /// </summary>
    void SendTutorialEvent(string eventName, float eventValue)
    {
        string islandNumberForGA = HQ.center.islandNumberOnTheBanner.ToString();
        string paddedIslandNumberForGA = islandNumberForGA.PadLeft(3, '0');
        string worldIdForGA = HQ.center.gameAnalyticsEvents.getWorldID();
        string feautureName = string.Empty;

        if (eventValue > 0)
        {
            feautureName = "tutorial_level_" + islandNumberForGA + ":" + worldIdForGA + ":level_" + paddedIslandNumberForGA + ":" + eventName;
            GameAnalytics.NewDesignEvent(feautureName, eventValue);
        }
    }
    #endregion


    /// <summary>
    /// Freezes an enemy in place by clearing its animations, playing idle and setting its speed to
    /// 0. StartEnemy reverses it with the run animation and baseSpeed.
    /// </summary>
    void StopEnemy(Agent enemy)
    {
        enemy.ClearAnimations();
        enemy.PlayAnimation("idle");
        enemy.traits.speed = 0f;
    }
    void StartEnemy(Agent enemy)
    {
        enemy.ClearAnimations();
        enemy.PlayAnimation("run");
        enemy.traits.speed = enemy.traits.baseSpeed;
    }

    /// <summary>
    /// Runs from lateUpdater until enemies exist. On that frame it moves every enemy to waypoint
    /// startWaypointIndex of floor 0, advancing by relocateOffset for each one, and tells it to
    /// stay at the bottom. numSet always equals the count after the loop, so the handler detaches
    /// after the first frame that had enemies, and enemies spawned later are not moved. Example on
    /// playerBase: three enemies go to waypoints 9, 11 and 13.
    /// </summary>
    void SpawnOnTheBottom()
    {
        if (Game.manager.enemies.Count > 0)
        {
            int numSet = 0;
            for (int i = 0; i < Game.manager.enemies.Count; i++)
            {
                Character enemy = Game.manager.enemies[i];
                enemy.Receive(Message.SET_POSITION, null, new object[] { Tower.sharedTower.floors[0].waypoints[startWaypointIndex].transform.position });
                enemy.Receive(Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM, null);
                // Reports each relocated enemy as a detected spawn.
                EventManager.manager.EnemySpawnDetected();
                startWaypointIndex += relocateOffset;
                numSet++;
            }
            if (numSet == Game.manager.enemies.Count && Game.manager.enemies.Count > 0)
            {
                lateUpdater -= this.SpawnOnTheBottom;
            }
        }
    }

    /// <summary>
    /// Sends the reactivate message to every enemy and turns inactive ones back on. It latches
    /// after a call that found enemies, so only the first such call acts. A call with no enemies
    /// leaves it armed.
    /// </summary>
    void ReactivateAllStoppedEnemies()
    {
        if (!allEnemiesReactivate)
        {
            int numSet = 0;
            for (int i = 0; i < Game.manager.enemies.Count; i++)
            {
                Game.manager.enemies[i].Receive(Message.TUTORIAL_REACTIVATE_ENEMIES_ON_BOTTOM, null);
                if (!Game.manager.enemies[i].gameObject.activeSelf)
                {
                    Game.manager.enemies[i].gameObject.SetActive(true);
                }
                numSet++;
            }
            if (numSet == Game.manager.enemies.Count && Game.manager.enemies.Count > 0)
            {
                allEnemiesReactivate = true;
            }
        }
    }

    /// <summary>
    /// Walks numWaypoints prev links back from the hero's target waypoint and teleports the hero
    /// there. With 0 the hero goes to the target waypoint itself.
    /// </summary>
    void MoveHeroBack(int numWaypoints)
    {
        Waypoint targetWaypoint = Game.manager.thePlayer.driver.state.targetWaypoint;
        for (int i = 0; i < numWaypoints; i++)
        {
            targetWaypoint = targetWaypoint.prev;
        }
        Game.manager.thePlayer.Receive(Message.SET_POSITION, null, new object[] { targetWaypoint.transform.position });
    }

    /// <summary>
    /// Runs after step 6 once localTimer's 2 seconds end. Every enemy alive at that moment becomes
    /// immune to falling with four times its health and base health. The hero gets six times the
    /// heal rate, health and base health. Example: a hero at 40 of 50 becomes 240 of 300, keeping
    /// the 0.8 ratio. ReturnNormalTraitsForHero later divides the hero's values by 6.
    /// </summary>
    void SetFakeTraits()
    {
        if (!localTimerRanOut())
        {
            return;
        }

        for (int i = 0; i < Game.manager.enemies.Count; i++)
        {
            Character enemy = Game.manager.enemies[i];
            enemy.traits.immuneToFall = true;
            enemy.traits.health = enemy.traits.health * 4;
            enemy.traits.baseHealth = enemy.traits.baseHealth * 4;
        }

        Game.manager.thePlayer.traits.selfHealPerSec = Game.manager.thePlayer.traits.selfHealPerSec * 6;
        Game.manager.thePlayer.traits.health = Game.manager.thePlayer.traits.health * 6;
        Game.manager.thePlayer.traits.baseHealth = Game.manager.thePlayer.traits.baseHealth * 6;
        updater -= this.SetFakeTraits;
    }

    /// <summary>
    /// Public. For every living enemy whose sheet name does not contain Baron, it removes fall and
    /// knockback immunity and sets health to 1. Base health is not changed.
    /// </summary>
    public void ReturnNormalTraitsForEnemies()
    {
        for (int i = 0; i < Game.manager.enemies.Count; i++)
        {
            Character enemy = Game.manager.enemies[i];
			if (!enemy.defaultSheetName.Contains("Baron") && enemy.traits.health > 0 && !enemy.isDead)
			{
				enemy.traits.immuneToFall = false;
				enemy.traits.immuneToKnockback = false;

				enemy.traits.health = 1;
			}
        }
    }

    /// <summary>
    /// Freezes every enemy. In step 12 it also sets fireballStopFire and plays the tutorial baron's
    /// victory animation.
    /// </summary>
    void StopAllEnemiesLocaly()
    {
        for (int i = 0; i < Game.manager.enemies.Count; i++)
        {
            StopEnemy(Game.manager.enemies[i]);
        }
        if (tutorialState == TutorialState.LVL1_TUT12_FATHER_NOO)
        {
            fireballStopFire = true;
            tutorialBaron.ClearAnimations();
            tutorialBaron.PlayAnimation("victory");
        }
    }

    /// <summary>
    /// Sets every current enemy running again at its base speed.
    /// </summary>
    void GoAllEnemiesLocaly()
    {
        for (int i = 0; i < Game.manager.enemies.Count; i++)
        {
            StartEnemy(Game.manager.enemies[i]);
        }
    }

    /// <summary>
    /// When the tutorial baron reaches the bottom of the tower on playerBase, queues StartNextStep,
    /// which starts step 7.
    /// </summary>
    void BaronIsComing(Agent baron)
    {
        if (HQ.center.currentIsland.name == "playerBase")
        {
            if (baron.defaultSheetName == "BaronNecroTutorial")
            {
                lateUpdater += this.StartNextStep;
            }
        }
    }

    /// <summary>
    /// The health ratio is health divided by base health; for example, 25 of 100 gives 0.25. In
    /// step 9 a ratio under 0.3 starts the current step at once. On any island except playerBase,
    /// until lowHealthTutorialDone is saved, a ratio under 0.3 while the state is NONE or HELP_HELP
    /// shows the hurt hint, sets YOU_ARE_HURT, shows the left arrow and attaches WaitToRegenerate.
    /// </summary>
    void PlayerHealthChanged(Agent player, float newHealth, float change)
    {
        if (!Game.manager.thePlayer.isDead) {                 // player do not need to be dead for show a bubble!
            if (tutorialState == TutorialState.LVL1_TUT9_WE_NEED_SPARKY) {
                float playerHealth = Game.manager.thePlayer.traits.health / Game.manager.thePlayer.traits.baseHealth;
                if (playerHealth < 0.3)
                {
                    CharacterBubble.StartCurrentTutorialStepImmediatly();
                }
            }

            if (HQ.center.currentIsland.name != "playerBase" && !HQ.center.tutorialState.lowHealthTutorialDone)
            {
                if (tutorialState == TutorialState.NONE || tutorialState == TutorialState.HELP_HELP)
                {
                    float playerHealth = Game.manager.thePlayer.traits.health / Game.manager.thePlayer.traits.baseHealth;
                    if (playerHealth < 0.3)
                    {
                        CharacterBubble.Show("You're hurt! Move away from enemies and wait to regenerate!", 0f, CharacterBubble.ShowIcon.NONE, false, 0f, false, true, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.YOU_ARE_HURT);
                        tutorialState = TutorialState.YOU_ARE_HURT;
                        leftMoveArrow.SetActive(true);
                        updater += this.WaitToRegenerate;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the hurt hint when the ratio climbs above 0.32 or no enemies remain. The gap between
    /// 0.3 and 0.32 keeps it from ending at the health that started it: at 31 of 100 it keeps
    /// waiting, at 33 it ends. Completion is saved in lowHealthTutorialDone, so the hint does not
    /// return, and a GA event is sent.
    /// </summary>
    void WaitToRegenerate()
    {
        if (tutorialState == TutorialState.YOU_ARE_HURT && !HQ.center.tutorialState.lowHealthTutorialDone)
        {
            float playerHealth = Game.manager.thePlayer.traits.health / Game.manager.thePlayer.traits.baseHealth;
            if (playerHealth > 0.32 || Game.manager.enemies.Count == 0)
            {
                tutorialState = TutorialState.NONE;
                CharacterBubble.Hide();
                leftMoveArrow.SetActive(false);
                HQ.center.tutorialState.lowHealthTutorialDone = true;
                tutYouAreHurtEventValueForGA = 1f;
                SendTutorialEvent(tutYouAreHurtEventNameForGA, tutYouAreHurtEventValueForGA);
                updater -= this.WaitToRegenerate;
            }
        }
    }

    /// <summary>
    /// Polled after the dragon breath until the tutorial baron is in the hero's target list. It
    /// then blocks input, stuns the hero with 100, places the freeze effect on the hero and
    /// detaches.
    /// </summary>
    void PrepareHeroForDeath()
    {
        //Target need to be in list of targets to be called - this method stop animation 
        foreach (Target target in Game.manager.thePlayer.targetList.targets)
        {
            if (target.agent.defaultSheetName == "BaronNecroTutorial")
            {
                Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, new object[] { true });
                Vector3 playerPos = Game.manager.thePlayer.transform.position;
                heroFreezeEffect.SetActive(true);
                Game.manager.thePlayer.Receive(Message.STUN, null, new object[] { 100f });
                heroFreezeEffect.transform.position = playerPos;
                updater -= this.PrepareHeroForDeath;
            }
        }
    }

    /// <summary>
    /// Polled after the dragon breath. When fewer than two enemies remain or step 11 has started,
    /// it reverses the sixfold hero buff from SetFakeTraits and the weapon and armor changes from
    /// step 9, then detaches.
    /// </summary>
    void ReturnNormalTraitsForHero()
    {
        if (Game.manager.enemies.Count < 2 || L1T11YourReignIsDoneStarted)
        {
            Game.manager.thePlayer.traits.selfHealPerSec = Game.manager.thePlayer.traits.selfHealPerSec / 6;
            Game.manager.thePlayer.traits.health = Game.manager.thePlayer.traits.health / 6;
            Game.manager.thePlayer.traits.baseHealth = Game.manager.thePlayer.traits.baseHealth / 6;
            fireballStopFire = false;
            Game.manager.thePlayer.currentWeapon.damage.physicalDmg = 100f;
            Game.manager.thePlayer.traits.armor = 5; 
            updater -= this.ReturnNormalTraitsForHero;
        }
    }

    /// <summary>
    /// Parses the ore counter label; text that is not a whole number leaves oreAmount at 0. After
    /// three kills and more than 130 ore, it detaches and starts the next step directly.
    /// </summary>
    void CheckKilledOrcsAfterReviveExplosion()
    {
        int oreAmount = 0;
        int.TryParse(InGameUI.manager.oreLabel.text, out oreAmount);
        if (countKilledOrcs >= 3 && oreAmount > 130)
        {
            updater -= this.CheckKilledOrcsAfterReviveExplosion;
            StartNextStep();
        }
    }

    /// <summary>
    /// On playerBase after a revive: if the attack step has started and there are fewer than three
    /// kills, it waits on CheckKilledOrcsAfterReviveExplosion. Otherwise it moves stepIndex back
    /// one and calls StartNextStep, replaying the current step. Example: at stepIndex 7 it drops to
    /// 6, and StartNextStep raises it to 7 and shows step 7 again.
    /// </summary>
    void ReviveSuccess()
    {
        if (HQ.center.currentIsland.name == "playerBase")
        {
            if (L1T4AttackOrcsStarted && countKilledOrcs < 3)
            {
                updater += this.CheckKilledOrcsAfterReviveExplosion;
            }
            else
            {
                stepIndex--;
                StartNextStep();
            }
        }
    }

    /// <summary>
    /// Shows the Help! Help! hint when the base's health has changed since currentHealth was
    /// recorded, the hero is at least 2 units below the roof on y, and no step other than step 4 is
    /// running. Health checks then pause until CheckTopOfTower finds the roof clear. If step 4 was
    /// running, ContinueAfterHelp finishes it once all enemies are gone.
    /// </summary>
    void BaseHealthChanged()
    {       
            if (checkTowerHealth)
            {
                // Approximately keeps float rounding from counting as a change in base health.
                if (!Mathf.Approximately(currentHealth, Game.manager.theBase.traits.health))
                {
                if (Game.manager.thePlayer.mytransform.position.y <= Tower.sharedTower.roof.transform.position.y - 2f)
                {
                    if (tutorialState == TutorialState.NONE || tutorialState == TutorialState.LVL1_TUT4_ATTACK_ORCS)
                    {
                        if (tutorialState == TutorialState.LVL1_TUT4_ATTACK_ORCS)
                        {
                            updater += this.ContinueAfterHelp;
                        }
                        CharacterBubble.Show("Help! Help!", 0f, CharacterBubble.ShowIcon.PRINCESS, false, 0f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.HELP);
                        tutorialState = TutorialState.HELP_HELP;
                        DisableAllTutorialArrows();                        
                        checkTowerHealth = false;
                        updater += this.CheckTopOfTower;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polled during the Help! hint. The roof counts as clear when no enemy's y is at or above 0.7
    /// below the roof. It then hides the hint and its helper graphics, records the base's health as
    /// the new baseline, re-enables health checks, raises RoofClearedOfEnemies and detaches.
    /// </summary>
    void CheckTopOfTower()
    {
        if (!checkTowerHealth && tutorialState == TutorialState.HELP_HELP)
        {
            bool enemyAreaIsSave = true;
            foreach (Character enemy in Game.manager.enemies)
            {
                if (enemy.transform.position.y >= Tower.sharedTower.roof.transform.position.y - 0.7f)
                {
                    enemyAreaIsSave = false;
                    break;
                }
            }
            if (enemyAreaIsSave)
            {
                CharacterBubble.Hide();
                curveLineHelpDown.SetActive(false);
                speechBubbleHelp.gameObject.SetActive(false);
                tutorialState = TutorialState.NONE;
                currentHealth = Game.manager.theBase.traits.health;
                checkTowerHealth = true;
                EventManager.manager.RoofClearedOfEnemies();
                updater -= this.CheckTopOfTower;
            }
        }
    }

    /// <summary>
    /// waveIndexGlobal counts from 0, so the first wave is shown as 1.
    /// </summary>
    void ChangeCounterWaveLabel()
    {
        var cWave = WaveManager.manager.waveIndexGlobal + 1;
        InGameUI.manager.counterWavesLabel.text = cWave.ToString();
    }

    /// <summary>
    /// On Island_4 and Island_5, when the second wave starts (index 1) and no floor has been built,
    /// it records the cheapest build price and starts polling StartDontForgetStep.
    /// </summary>
    void WaveStarted()
    {
        if (HQ.center.currentIsland.name == "Island_4" || HQ.center.currentIsland.name == "Island_5")
        {
            var cWave = WaveManager.manager.waveIndexGlobal + 1;
            if (cWave == 2 && !anyFloorBuilded)
            {
                updater += this.StartDontForgetStep;
                minPriceForBuild = GetMinPriceForBuild();
            }

        }
    }

    /// <summary>
    /// Shows the build reminder once ore reaches the cheapest build price and no other step is
    /// active. Until both conditions hold, it keeps polling.
    /// </summary>
    void StartDontForgetStep()
    {
            if (Game.manager.Ore >= minPriceForBuild) 
            {
            if (tutorialState == TutorialState.NONE)                             //to not override another tutorial step
            {
                tutorialState = TutorialState.DONT_FORGET_TO_BUILD;
                CharacterBubble.Show("Don't forget to build floors!", 0f, CharacterBubble.ShowIcon.NONE, false, 0f, false, false, CharacterBubble.Side.MIDDLE, CharacterBubble.BubbleLocator.DONT_FORGET);
                updater -= this.StartDontForgetStep;
            }
            }
    }

    /// <summary>
    /// Hides the bubble only when it belongs to the build reminder, leaving other steps' bubbles
    /// alone.
    /// </summary>
    void HideDontForgetTutorial()
    {
        if (tutorialState == TutorialState.DONT_FORGET_TO_BUILD)
        {
            CharacterBubble.Hide();
        }
    }

    /// <summary>
    /// Returns the lowest price among active build buttons whose first child label is named price,
    /// starting from 1000. Example: active buttons priced 150 and 300 give 150; with no such button
    /// the result is 1000. int.TryParse sets price to 0 when the text does not parse.
    /// </summary>
    int GetMinPriceForBuild()
    {
        int minPrice = 1000;
        foreach (UIButton b in InGameUI.manager.buildPanel.GetComponentsInChildren<UIButton>(true))
        {
            int price = 1000;
            if (b.gameObject.activeSelf)
            {
                UILabel label = b.gameObject.GetComponentInChildren<UILabel>();
                if (label.gameObject.name == "price")
                {
                    int.TryParse(label.text, out price);
                    if (price < minPrice)
                    {
                        minPrice = price;
                    }
                }
            }
        }
        return minPrice;
    }



    #region OnDestroy
    /// <summary>
    /// Resets fireballStopFire and re-enables back-button handling, then removes every EventManager
    /// handler that Start subscribed, so events raised after this component is destroyed no longer
    /// reach it.
    /// </summary>
    void OnDestroy()
    {
        fireballStopFire = false;
        BackButtonMenager.handleBackButton = true;
        EventManager.manager.powerTutorialEvent -= PowerTutorial;
        EventManager.manager.enemyKilled -= EnemyKilled;
        EventManager.manager.floorAddedEvent -= FloorAdded;
        EventManager.manager.floorUpgradedEvent -= FloorUpgraded;
        EventManager.manager.summonFootmanDelegate -= SummonFootman;
        EventManager.manager.sackTrapOnFire -= SackTrapOnFire;
        EventManager.manager.heroReviveFailDelegate -= DisableAllForTutorial;
        EventManager.manager.allWavesKilled -= SaveAndDisableAll;
        EventManager.manager.playerKilled -= DisableAllForTutorial;
        EventManager.manager.levelEnderReached -= DisableAllForTutorial;
        EventManager.manager.tutorialStepFinishedDelegate -= StepFinished;
        EventManager.manager.tutorialStepStartedDelegate -= StepStarted;
        EventManager.manager.baronReachBottomOfTowerDelegate -= BaronIsComing;
        EventManager.manager.playerHealthChangedDelegate -= PlayerHealthChanged;
        EventManager.manager.heroReviveSuccessDelegate -= ReviveSuccess;
        EventManager.manager.baseHealthChangedDelegate -= BaseHealthChanged;
        EventManager.manager.waveStartedEvent -= WaveStarted;         
    }
    #endregion

    #region OnApplicationQuit

    //Called when user quits game , before the app closes
    void OnApplicationQuit()
    {
    }
    #endregion
}
