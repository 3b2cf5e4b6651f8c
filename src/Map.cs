/*
 * Runs the map screen's entry sequence as a per-frame state machine over MapSequencePhase. Once
 * mapInitialized is true, it restores purchases once and picks the next unconquered island. It may
 * then open the shop and wait for it to close, pull cover clouds off a newly reached map segment,
 * and fly the zeppelin to that island. After that it raises tutorial triggers and idles in
 * WAITING_TAP. Start must run first: it collects the child islands, resolves the named locations
 * and configures phaseTimer, which the timed phases poll. toggleMapSegments shows or hides scroll
 * segments from conquest state, and the union of the visible segments' bounds decides which
 * islands stay active.
 */
using UnityEngine;
using System.Collections.Generic;
using RTLExtensions;
using TabTale;
using TabTale.Shop;
using TabTaleUtils;
using TabTaleServiceMockups;

[ExecuteInEditMode]
public class Map : Atom
{
	/// <summary>
	/// While false, Update returns early every frame in WAITING_MAP_INITIALIZATION; nothing in this
	/// class sets it to true.
	/// </summary>
	[HideInInspector]
	public bool mapInitialized = false;

	public bool clickingDisabled = false;	
	
	/// <summary>
	/// Start appends every direct child that carries a MapIsland, so the list also keeps any
	/// entries assigned beforehand.
	/// </summary>
	public List<MapIsland> islands = new List<MapIsland>();
	
	/// <summary>
	/// reachedRevealIsland reads this island's name to detect the end of the map, so it must be
	/// assigned before that method runs.
	/// </summary>
	public MapIsland lastIslandOnMap = null;

	/// <summary>
	/// Order matters: reachedRevealIsland and toggleMapSegments treat earlier entries as segments
	/// already passed, each segment opening after its unlocksAfterIsland.
	/// </summary>
	public List<GameObject> scrollLimiters = new List<GameObject>();	
	
	GameObject darkScreen;
	
	public Bounds initialScreenSize = new Bounds();

	/// <summary>
	/// Read by MapCloud in Start: cloud parallax interpolates from minParalaxLowClouds toward the
	/// high or low maximum by depth, and the wrap factors multiply Screen.width and Screen.height.
	/// </summary>
	public float minParalaxLowClouds;
	public float maxParalaxLowClouds;
	public float maxParalaxHighClouds;
	public float minSpeedLowClouds;
	public float maxSpeedLowClouds;
	public float minSpeedHighClouds;
	public float maxSpeedHighClouds;
	public float cloudWrapXFactor;
	public float cloudWrapYFactor;
	
	public float creepScaleFactor;
	public float baronScaleFactor;
	
	public float bannerScaleFactor;

	public float bannerFudgeFactorX;
	public float bannerFudgeFactorY;

	public GameObject zeppelin;
	public GameObject bannerTemplate;
	
	public GameObject cameraTarget;

	public GameObject shopOpenTutorialArrow;
	public GameObject islandTapTutorialArrow;
	public MapTutorialPanel tutorialPanel;
	

	[HideInInspector]
	public Vector3 initialCameraTargetPosition;

	[HideInInspector] public UISprite bannerGlow;

	public GameObject nextIslandRaysMarker;

	Zeppelin zeppelinScript;

	GameObject secondIsland;

	public UISprite staticCoverClouds;
	public UISprite movingCoverClouds;

	public UILabel moreKingdomsToComeLabel;

	public enum MapSequencePhase
	{
        WAITING_MAP_INITIALIZATION,
        WAIT_STORE_UNLOCK,
        WAIT_STORE_CLOSE,
		BEGIN_MAP_ENTER_SEQUENCE,
		WAITING_CLOUD_REVEAL,
		WAITING_NEXT_ISLAND_UNLOCK,
		IGNITING_ZEPPELIN,
		TRAVELING_TO_NEXT_ISLAND,
		NEW_ISLAND_TRIGGERS,
		WAITING_TAP
	};

	/// <summary>
	/// Set in Awake, so it refers to whichever Map woke last.
	/// </summary>
	public static Map manager = null;

	[HideInInspector] public bool anyIslandTapped = false;

	[HideInInspector] public Location secondIslandLoc;
	public Location upgradeTutorialIslandLoc;
	public Location upgradeTutorialNextIslandLoc;
	public Location wizardUnlockTutorialIslandLoc;

	/// <summary>
	/// Configured once in Start; each timed phase restarts it with SetTime and then polls finished.
	/// </summary>
	Timer phaseTimer = new Timer();

	/// <summary>
	/// Seconds spent in WAITING_NEXT_ISLAND_UNLOCK before ignition starts.
	/// </summary>
	float islandUnlockTime = 0.5f;

	/// <summary>
	/// Seconds spent in IGNITING_ZEPPELIN before the travel call.
	/// </summary>
	float zeppelinIgnitionTime = 0.1f;

	[HideInInspector]
	public MapSequencePhase mapSequencePhase = MapSequencePhase.WAITING_MAP_INITIALIZATION;

	[HideInInspector] public Location nextIslandLoc = null;
	[HideInInspector] public MapIsland nextIsland;

	/// <summary>
	/// Chooses the cloud-pull branch in BEGIN_MAP_ENTER_SEQUENCE; set when the zeppelin's island
	/// opens a segment whose previous segment still has clouds.
	/// </summary>
	bool revealingNextSegment = false;

	MapScrollLimiter lastMapSegmentReached;

	/// <summary>
	/// Both are filled as out parameters by reachedRevealIsland. A leaving segment with no segment
	/// to reveal only occurs when the last island on the map is conquered.
	/// </summary>
	MapScrollLimiter segmentToLeaveAfterReveal = null;
	MapScrollLimiter segmentToReveal = null;

	/// <summary>
	/// True when the zeppelin is not yet on nextIslandLoc, so a flight is needed.
	/// </summary>
	bool shouldMoveToNextIsland = false;
	
	/// <summary>
	/// Searches only direct children, comparing GameObject names, and returns the first match or
	/// null.
	/// </summary>
	public MapIsland findIsland(string islandName)
	{
		for (int i = 0; i < this.transform.childCount; ++i)
		{
			Transform child = this.transform.GetChild(i);
			MapIsland island = child.GetComponent<MapIsland>();
			if (island != null && islandName == island.name)
			{
				return island;
			}
		}
		return null;
	}


	void Awake()
    {
		// Published before any Start runs so other components can reach the map through
		// Map.manager.
		manager = this;
        HQ.center.playerState.PlayerIsInTutorialLevel = false;
    }


	// Use this for initialization
	void Start()
	{

        BackButtonMenager.handleBackButton = true;

		// Gathers islands in hierarchy order; later loops over islands refresh visuals in this
		// same order.
		for (int i = 0; i < this.transform.childCount; ++i)
		{
			GameObject child = this.transform.GetChild(i).gameObject;
			MapIsland island = child.GetComponent<MapIsland>();
			if (island != null)
			{
				islands.Add(island);
			}
		}


		// DarkScreen is a sibling under the same parent and stays hidden until disableClicking.
		darkScreen = this.transform.parent.FindChild("DarkScreen").gameObject;
		darkScreen.SetActive(false);


		UIScrollView scPanel = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollView>();
		// Bounds of the map scroll panel's widgets, measured relative to the UI camera.
		initialScreenSize = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, scPanel.transform);

		initialCameraTargetPosition = cameraTarget.transform.position;

		// The player's home island is flagged before the sequence so baron armies may occupy it.
		Location playerBaseIsland = HQ.strategy.namedLocations["playerBase"];
		HQ.strategy.worldState.markIslandInhabitableByBaronArmies(playerBaseIsland);

		bannerGlow = this.transform.FindChild("IslandNumbers/BannerGlow").GetComponent<UISprite>();

		// Tutorial islands are resolved by fixed location names; the same location serves as
		// second island and upgrade-tutorial island.
		secondIslandLoc = HQ.strategy.namedLocations["Island_2"];
		secondIsland = findIsland("Island_2").gameObject;

		upgradeTutorialIslandLoc = HQ.strategy.namedLocations["Island_2"];
		upgradeTutorialNextIslandLoc = HQ.strategy.namedLocations["Island_3"];
		wizardUnlockTutorialIslandLoc = HQ.strategy.namedLocations["Island_18"];


		moreKingdomsToComeLabel.gameObject.SetActive(false);


		phaseTimer.name = "mapEntrancePhaseTimer";
		phaseTimer.countDown = true;
		phaseTimer.forgetAfterFinish = false;
		phaseTimer.autoUpdate = true;


		zeppelinScript = zeppelin.GetComponent<Zeppelin>();

		// Run once here so the shop tutorial flag and tap arrow are right before the state machine
		// reaches WAITING_TAP.
		checkTutorialTriggers();
		checkTutorialUpdates();

		staticCoverClouds.transform.FindChild( "StaticCoverBlank").gameObject.SetActive (true);

		AudioController.PlayMusic("Map_music");
	}

	/// <summary>
	/// Chooses in priority order: Island_2 if never conquered, else the zeppelin's island if never
	/// conquered, else the first never-conquered entry of the player's accessible locations, else
	/// null. Example: zeppelin on a conquered Island_5 with Island_2 conquered falls through to the
	/// accessible scan.
	/// </summary>
	void initializeNextIsland()
	{
		nextIslandLoc = null;

		if (HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc))
        {
			nextIslandLoc = secondIslandLoc;
            nextIsland = secondIsland.GetComponent<MapIsland>();
		}
		else
		{
			Location zeppelinIsland = HQ.strategy.namedLocations[HQ.center.playerState.zeppelinIslandName];

			if (HQ.strategy.worldState.neverConqueredByPlayer(zeppelinIsland))
			{
				nextIslandLoc = zeppelinIsland;
                nextIsland = zeppelinIsland.mapIsland.GetComponent<MapIsland>();
			}
			else
			{
				foreach (Location loc in HQ.strategy.playerStrategist.accessible)
				{
					if (HQ.strategy.worldState.neverConqueredByPlayer(loc))
					{
						nextIslandLoc = loc;
						break;
					}
				}


                if (nextIslandLoc != null)
                {
                    nextIsland = findIsland(nextIslandLoc.name);
                    nextIsland.RefreshVisuals();
                }
                else
                {
                    nextIsland = null;
                }
			}
		}
	}

	/// <summary>
	/// Entry point to the flight: the unlock wait lasts islandUnlockTime (0.5 s), then ignition
	/// follows.
	/// </summary>
	public void startNextIslandSequence()
	{
		mapSequencePhase = MapSequencePhase.WAITING_NEXT_ISLAND_UNLOCK;
		phaseTimer.SetTime(islandUnlockTime);
	}


	// Update is called once per frame
	void Update()
	{
		// Each case either waits on a condition or timer, or sets the next phase; each phase
		// advances at most once per frame.
		switch (mapSequencePhase)
		{
			case MapSequencePhase.WAITING_MAP_INITIALIZATION:
			{

				if (!mapInitialized)
				{
					return;
				}

				// Purchases are restored only once per Map instance, on the first initialized
				// frame.
				if (!rmStoreRestored)
				{
					RealMoneyShop.restoreItem = true;
					GameApplication.Instance.BillingService.RestorePurchases();
					rmStoreRestored = true;
				}

				// nextIsland is only assigned by initializeNextIsland, so this selection runs once
				// unless it finds nothing.
				if (nextIsland == null)
				{
					initializeNextIsland();

					// With no island left to conquer, the label is shown and the sequence skips
					// straight to the entry phase without flying; break leaves the switch and
					// skips the rest of this case.
					if (nextIslandLoc != null)
					{
						findIsland(nextIslandLoc.name).RefreshVisuals();
					}
					else
					{
						moreKingdomsToComeLabel.gameObject.SetActive(true);
						checkNextSegmentReveal();
						prepareCloudsForPulling();
						shouldMoveToNextIsland = false;
						mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
						break;
					}
				}

				// Example: zeppelin on Island_2 just conquered while the next island is Island_3,
				// so the names differ and a move is needed.
				if (nextIslandLoc != null && HQ.center.playerState.zeppelinIslandName != nextIslandLoc.name)
				{
					shouldMoveToNextIsland = true;

					revealingNextSegment = checkNextSegmentReveal();

					if (revealingNextSegment)
					{
						prepareCloudsForPulling();
					}

				}


				if (shouldMoveToNextIsland)
				{
					// True right after conquering Island_2 while Island_3 has never been
					// conquered.
					bool fireStoreUnlockTimer = justConqueredShopUnlockingIsland();

					if (fireStoreUnlockTimer)
					{
						HQ.center.turnOffAlertsRaisedBeforeOpeningOfTheShop();
					}

					if (shouldAutomaticallyOpenShopOnMap())
					{
						if (fireStoreUnlockTimer)
						{
							// Delay of 1.3 s before the shop opens, for the unlock step.
							phaseTimer.SetTime(1.3f);
							mapSequencePhase = MapSequencePhase.WAIT_STORE_UNLOCK;
						}
						else
						{
							HQ.center.uiManager.itemShopGUI.openShopAutomaticallyOnLevelEntrance(false);

							checkStoreTutorials();

							mapSequencePhase = MapSequencePhase.WAIT_STORE_CLOSE;
						}
					}
					else
					{
						mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
					}
				}
				else
				{
					mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
				}

				break;
			}
			case MapSequencePhase.WAIT_STORE_UNLOCK:
			{
				if (phaseTimer.finished)
				{
                    HQ.center.uiManager.itemShopGUI.openShopAutomaticallyOnLevelEntrance(true);

					checkStoreTutorials();

					mapSequencePhase = MapSequencePhase.WAIT_STORE_CLOSE;
				}

				break;
			}
			case MapSequencePhase.WAIT_STORE_CLOSE:
			{
				// Needs both the close-button callback and the shop reporting closed; the flag is
				// not cleared here once set.
				if (shopClosedOnCloseButton && HQ.center.uiManager.itemShopGUI.isClosed())
				{
					mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
				}

				break;
			}
			case MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE:
			{
				//region of segment that zeppelin player just entered, and from which zep will travel, should be revealed
                if (segmentToReveal == null && segmentToLeaveAfterReveal != null)
                {
                    segmentToLeaveAfterReveal.PullUpClouds();
                    mapSequencePhase = MapSequencePhase.WAITING_CLOUD_REVEAL;
                }
				else
					if (shouldMoveToNextIsland)
				{
					// Pull the clouds off the segment being left, then wait for them before
					// starting the flight.
					if (revealingNextSegment )
					{
						segmentToLeaveAfterReveal.PullUpClouds();
						mapSequencePhase = MapSequencePhase.WAITING_CLOUD_REVEAL;
					}
					else
					{
						startNextIslandSequence();
					}
				}
				else
				{
					// Scrolling is turned back on here because prepareCloudsForPulling may have
					// turned it off.
					HQ.center.uiManager.uiScrollViewMap.enabled = true;

					mapSequencePhase = MapSequencePhase.NEW_ISLAND_TRIGGERS;

					if (nextIslandLoc != null)
					{
						findIsland(nextIslandLoc.name).RefreshVisuals();
					}
				}


				break;
			}
			case MapSequencePhase.WAITING_CLOUD_REVEAL:
			{
                // Polled every frame; the flight starts once the leaving segment reports its
                // clouds removed.
                if (segmentToLeaveAfterReveal.cloudsRemoved)
				{
					startNextIslandSequence();
				}

				break;
			}
			case MapSequencePhase.WAITING_NEXT_ISLAND_UNLOCK:
			{
                // A null target skips the flight and goes directly to the triggers.
                if (nextIslandLoc != null)
                {
                    if (phaseTimer.finished)
                    {
                        phaseTimer.SetTime(zeppelinIgnitionTime);
                        mapSequencePhase = MapSequencePhase.IGNITING_ZEPPELIN;


                        findIsland(nextIslandLoc.name).RefreshVisuals();
                    }
                }
                else
				{
					HQ.center.uiManager.uiScrollViewMap.enabled = true;

					mapSequencePhase = MapSequencePhase.NEW_ISLAND_TRIGGERS;
				}

				break;
			}
			case MapSequencePhase.IGNITING_ZEPPELIN:
			{
				// After zeppelinIgnitionTime (0.1 s) the zeppelin is sent to the chosen island.
				if (phaseTimer.finished)
				{
					AudioController.Play("Zeppelin_fly");
					zeppelinScript.travelTo(nextIsland.gameObject);
					mapSequencePhase = MapSequencePhase.TRAVELING_TO_NEXT_ISLAND;
				}



				break;
			}
			case MapSequencePhase.TRAVELING_TO_NEXT_ISLAND:
			{
				// Arrival is detected only through the player's zeppelinIslandName, which Update
				// itself never changes.
				if (HQ.center.playerState.zeppelinIslandName == nextIslandLoc.name)
				{
					HQ.center.uiManager.uiScrollViewMap.enabled = true;

					// Segments and island visibility are recomputed now that the zeppelin sits on
					// its new island.
					toggleMapSegments();

					staticCoverClouds.gameObject.SetActive (true);


					foreach (MapIsland island in islands)
					{
							island.RefreshVisuals();
					}
					mapSequencePhase = MapSequencePhase.NEW_ISLAND_TRIGGERS;

					// Reaching the second island shows the tap tutorial arrow.
					if (nextIslandLoc.name == secondIslandLoc.name)
					{
						islandTapTutorialArrow.SetActive(true);
					}
				}

				break;
			}
			case MapSequencePhase.NEW_ISLAND_TRIGGERS:
			{
				// Runs once per entry, then the state machine rests in WAITING_TAP.
				checkTutorialTriggers();


				mapSequencePhase = MapSequencePhase.WAITING_TAP;

				RateUsGUI.OpenRateUs();
				ConnectToFBGUI.OpenConnectToFB();

				break;
			}
			case MapSequencePhase.WAITING_TAP:
			{
				// The tap-arrow state is re-evaluated every frame while waiting.
				checkTutorialUpdates();
				break;
			}

			default: break;

		}


	}

	/// <summary>
	/// Swaps static cover clouds for moving ones and freezes map scrolling until a later phase
	/// re-enables it.
	/// </summary>
	void prepareCloudsForPulling()
	{
		movingCoverClouds.gameObject.SetActive (true);
		staticCoverClouds.gameObject.SetActive (false);
		HQ.center.uiManager.uiScrollViewMap.enabled = false;
	}

	void checkStoreTutorials()
	{
		if (justConqueredWizardUnlockIsland())
		{
			HQ.center.tutorialState.mageUnlockOpenShopStarted = true;
		}
	}


	/// <summary>
	/// True only before the mage shop tutorial has started, with the zeppelin on the wizard-unlock
	/// island and that island conquered.
	/// </summary>
	public bool justConqueredWizardUnlockIsland()
	{
		if (!HQ.center.tutorialState.mageUnlockOpenShopStarted)
		{
			if (HQ.center.playerState.zeppelinIslandName == wizardUnlockTutorialIslandLoc.name &&
				    HQ.strategy.worldState.conqueredByPlayer(wizardUnlockTutorialIslandLoc))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the shop-open tutorial at most once per Map instance, guarded by shopUnlocked. The
	/// zeppelin must be on a conquered Island_2 or an unconquered Island_3, and Island_3 must still
	/// be unconquered.
	/// </summary>
	void checkTutorialTriggers()
	{
		if (!HQ.center.tutorialState.shopUpgradeTutorialDone)
		{
			if (
                    (HQ.center.playerState.zeppelinIslandName == upgradeTutorialIslandLoc.name &&
                        HQ.strategy.worldState.conqueredByPlayer(upgradeTutorialIslandLoc)) ||
                    (HQ.center.playerState.zeppelinIslandName == upgradeTutorialNextIslandLoc.name &&
                        HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc))
                )
			{
				if (HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc) && !shopUnlocked)
				{
					shopUnlocked = true;
                    HQ.center.tutorialState.shopOpenTutorialStarted = true;
				}
			}
		}
	}


	/// <summary>
	/// True on the frame sequence right after Island_2 falls while Island_3 has never been
	/// conquered.
	/// </summary>
	public bool justConqueredShopUnlockingIsland()
	{
		if (HQ.center.playerState.zeppelinIslandName == upgradeTutorialIslandLoc.name &&
		        HQ.strategy.worldState.conqueredByPlayer(upgradeTutorialIslandLoc) && HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc))
		{
			return true;
		}
		return false;
	}

	public bool betweenFirstAndSecondIsland()
	{
        return HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc);
    }

    bool rmStoreRestored = false;

	void restoreRMStoreIfNeeded()
	{
	}

	/// <summary>
	/// Sets the flag that WAIT_STORE_CLOSE waits for.
	/// </summary>
	public void closeShopOnCloseButton()
	{
		shopClosedOnCloseButton = true;
	}

	bool shopUnlocked = false;

	[HideInInspector]
	public UIWidget lastReachedSegmentWidget;

	/// <summary>
	/// The arrow shows only while Island_2 has never been conquered and the zeppelin is on
	/// "Island_2". Once Island_2 is conquered, mapTutorialFinished latches true and the arrow stays
	/// off.
	/// </summary>
	void checkTutorialUpdates()
	{
		bool newIslandTapArrowState = true;

		if (HQ.center.mapTutorialFinished)
		{
			newIslandTapArrowState = false;
		}
		else
		{
			HQ.center.mapTutorialFinished = !HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc);

			if (!HQ.center.mapTutorialFinished && HQ.center.playerState.zeppelinIslandName == "Island_2")
			{
				newIslandTapArrowState = true;
			}
			else
			{
				newIslandTapArrowState = false;
			}
		}


		islandTapTutorialArrow.SetActive(newIslandTapArrowState);
	}

	bool shouldAutomaticallyOpenShopOnMap()
	{
        // A missing UI manager or shop GUI, or an inaccessible shop, means no automatic opening.
        if (HQ.center.uiManager == null || HQ.center.uiManager.itemShopGUI == null || !HQ.center.uiManager.shopAccesible)
        {
            return false;
        }

		if (HQ.center.uiManager.itemShopGUI.isShopUnlocked())
		{
			return true;
		}

		return false;
	}

	bool shopClosedOnCloseButton = false;

	/// <summary>
	/// The flag is set before the islands are refreshed, and the dark screen covers the map.
	/// </summary>
	public void disableClicking()
	{
		clickingDisabled = true;

		foreach (MapIsland island in islands)
		{
			if (island.gameObject != null)
			{
				island.RefreshVisuals();
			}
		}

		darkScreen.SetActive(true);
	}

	public void enableClicking()
	{
		clickingDisabled = false;

		foreach (MapIsland island in islands)
		{
			island.RefreshVisuals();
		}

		darkScreen.SetActive(false);
	}

	/// <summary>
	/// True only when a reveal point was found and the leaving segment still has clouds. It always
	/// overwrites both segment fields, and reachedRevealIsland rewrites cloudsRemoved flags as a
	/// side effect.
	/// </summary>
	public bool checkNextSegmentReveal()
	{
		if (reachedRevealIsland(out segmentToLeaveAfterReveal, out segmentToReveal))
		{
			if (segmentToLeaveAfterReveal != null && !segmentToLeaveAfterReveal.cloudsRemoved)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Walks scrollLimiters in order, marking earlier segments cleared until one opens after the
	/// zeppelin's conquered island. Example: with A, B and C and the zeppelin on C's conquered
	/// island, A is set true on B's pass, C matches, and B is returned as leaving with
	/// cloudsRemoved set false.
	/// </summary>
	bool reachedRevealIsland(out MapScrollLimiter leavingSegment, out MapScrollLimiter revealingSegment)
	{
		MapScrollLimiter segmentLeft = null;

		foreach (GameObject go in scrollLimiters)
		{
			MapScrollLimiter scrollLimiter = go.GetComponent<MapScrollLimiter>();
			MapIsland untilIsland = scrollLimiter.unlocksAfterIsland.GetComponent<MapIsland>();
			
			Location islandLoc = HQ.strategy.namedLocations[untilIsland.name];
			
			if (HQ.center.playerState.zeppelinIslandName == untilIsland.name &&
				HQ.strategy.worldState.conqueredByPlayer(islandLoc))
			{
				
				revealingSegment = scrollLimiter;
				leavingSegment = segmentLeft;


				// The segment being left gets its clouds back so they can be pulled up visibly.
				if (segmentLeft != null)
				{
					segmentLeft.cloudsRemoved = false;
				}
				
				return true;
			}
			else
			{
				if (segmentLeft != null)
				{
					segmentLeft.cloudsRemoved = true;
				}
			}
			
			segmentLeft = scrollLimiter;
		}

		// No segment opened after this island: when the last island is conquered, the last segment
		// is left and nothing is revealed.
		if (HQ.center.playerState.zeppelinIslandName == lastIslandOnMap.name)
		{
			Location lastIslandLoc = HQ.strategy.namedLocations[lastIslandOnMap.name];
			if (HQ.strategy.worldState.conqueredByPlayer(lastIslandLoc))
			{
				leavingSegment = segmentLeft;
				revealingSegment = null;
				
				return true;
			}
		}

		leavingSegment = null;
		revealingSegment = null;

		return false;
	}

	/// <summary>
	/// Activates each segment whose unlock island is playerBase or conquered, except the segment
	/// about to be revealed, and hides the rest. Visible segment bounds are merged, and islands
	/// outside the merged bounds are hidden with their banners.
	/// </summary>
	public void toggleMapSegments()
	{
		MapScrollLimiter firstSegment = null;
		MapScrollLimiter previousSegment = null;

		lastMapSegmentReached = null;

		Bounds playerIslandsBounds = new Bounds();


		foreach (GameObject go in scrollLimiters)
		{
			MapScrollLimiter scrollLimiter = go.GetComponent<MapScrollLimiter>();
			MapIsland untilIsland = scrollLimiter.unlocksAfterIsland.GetComponent<MapIsland>();
						
			Location islandLoc = HQ.strategy.namedLocations[untilIsland.name];
			
			if (firstSegment == null)
			{
				firstSegment = scrollLimiter;
				// The bounds are seeded from the first segment even if that segment ends up
				// hidden.
				playerIslandsBounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform, scrollLimiter.transform);
			}
			
			// && binds tighter than ||, so playerBase's segment is always shown.
			// checkNextSegmentReveal reruns reachedRevealIsland on every iteration.
			if (islandLoc.name == "playerBase" || 
				HQ.strategy.worldState.conqueredByPlayer(islandLoc) &&
					  (!checkNextSegmentReveal() || //if clouds are about to get pulled, we need to simultanously show + past segment + revealed one till the next island + clouds should show and hide segments appropriately
				       segmentToReveal != scrollLimiter))
			{
				scrollLimiter.gameObject.SetActive(true);
				scrollLimiter.GetComponent<BoxCollider>().enabled = true;
				
				lastMapSegmentReached = scrollLimiter;

                lastReachedSegmentWidget = scrollLimiter.GetComponent<UIWidget>();
                Bounds currentBounds = lastReachedSegmentWidget.CalculateBounds(this.transform);

				// z is pinned to ±1000 so the island intersection test depends only on x and y.
				Vector3 min = new Vector3(Mathf.Min(currentBounds.min.x, playerIslandsBounds.min.x), Mathf.Min(currentBounds.min.y, playerIslandsBounds.min.y), -1000);
				Vector3 max = new Vector3(Mathf.Max(currentBounds.max.x, playerIslandsBounds.max.x), Mathf.Max(currentBounds.max.y, playerIslandsBounds.max.y), 1000);
				playerIslandsBounds.SetMinMax(min, max);
				
				// previousSegment is the last segment activated before this one, which is marked
				// cleared once a later segment is shown.
				if (previousSegment != null)
				{
					previousSegment.cloudsRemoved = true;
				}
			}
			else
			{
				scrollLimiter.gameObject.SetActive(false);
				// Hidden segments are reset so their clouds are present again when they later
				// open.
				scrollLimiter.cloudsRemoved = false;
			}
			
			previousSegment = lastMapSegmentReached;


		}

		foreach (MapIsland island in islands)
		{
			Bounds islandBounds = island.GetComponent<UISprite>().CalculateBounds(this.transform);

			// Islands whose sprite bounds fall outside every visible segment are hidden along with
			// their banners.
			if (!playerIslandsBounds.Intersects(islandBounds))
			{
				island.banner.SetActive(false);
				island.gameObject.SetActive(false);

			}
			else
			{
				island.gameObject.SetActive(true);
				island.banner.SetActive(true);
				island.RefreshVisuals();
			}
		}


		setStaticCoverClouds(lastMapSegmentReached);
	}


	/// <summary>
	/// Targets the static cover clouds at the segment's local y, with x 0 and their own z;
	/// CoverClouds receives the target through newLocalPosition.
	/// </summary>
	void setStaticCoverClouds(MapScrollLimiter mapSegment)
	{
		Vector3 newPosition = new Vector3(0, mapSegment.transform.localPosition.y, staticCoverClouds.transform.localPosition.z);
		staticCoverClouds.GetComponent<CoverClouds>().newLocalPosition = newPosition;
	}
}
