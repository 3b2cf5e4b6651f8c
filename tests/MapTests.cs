/*
 * Runs the world map scene through xUnit facts, each on a fresh engine from Play. Each fact marks
 * islands conquered and sets the zeppelin's island, boots to the menu and taps into the map, then
 * issues play commands. It checks objects by hierarchy path, the save file's text and what the
 * game printed. Console output is captured into a StringWriter from construction until disposal,
 * so facts can search it for audio, analytics and service lines. Disposal puts the console back
 * before the base Dispose resets the engine, removes the save folder and fails on script errors.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary>The world map scene: its entry sequence, buttons, battle screen, clouds, announcements and islands' popup.</summary>
	public class MapTests : Play, IDisposable {

		/// <summary>
		/// Map and NavBar are built on Camera, so changing the camera root changes every path in
		/// the class.
		/// </summary>
		const string Camera = "UI Root (2D)/Camera/";
		const string Map = Camera + "Anchor/MapPanel/map/";
		const string NavBar = Camera + "NavBar/";

		/// <summary>
		/// Collects everything written to Console during the fact; facts search it for lines such
		/// as "[Audio] play Zeppelin_fly".
		/// </summary>
		readonly StringWriter output = new StringWriter();
		/// <summary>
		/// Field initializers run before the base constructor, so this holds the writer that was in
		/// place before Play booted the engine.
		/// </summary>
		readonly TextWriter console = Console.Out;

		/// <summary>
		/// SetOut runs only after the base constructor has loaded the boot scene, so anything
		/// printed during that load reaches the old console, not output.
		/// </summary>
		public MapTests() {
			Console.SetOut(output);
		}

		/// <summary>
		/// xUnit disposes through IDisposable, which reaches this explicit method. The console is
		/// put back first so that it is restored even when the base Dispose throws on recorded
		/// script errors.
		/// </summary>
		void IDisposable.Dispose() {
			Console.SetOut(console);
			// Calls the inherited public Play.Dispose, since this explicit implementation can't be
			// called by name.
			Dispose();
		}

		/// <summary>Wins the islands, then plays from the menu into the map with the zeppelin where it was left.</summary>
		static void EnterMap(string zeppelinIsland, params string[] conquered) {
			// Conquests are written straight into the strategy state after the boot scene was
			// loaded and before the menu is ready; the map reads them when it opens.
			foreach (string island in conquered) {
				HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[island]);
			}
			HQ.center.playerState.zeppelinIslandName = zeppelinIsland;
			// An empty zeppelin island, as most facts pass, leaves the flight to the map; the
			// first fact shows it then flies to Island_2.
			MenuReady();
			// The tap starts the map, and a tenth of a second is enough for the scene name to read
			// "map".
			Do("tap MainMenu/Background", "wait 0.1");
			Assert.Equal("map", Application.loadedLevelName);
		}

		[Fact]
		public void AfterTheTutorialTheZeppelinFliesToTheSecondIslandAndTheArrivalIsSaved() {
			// Only playerBase won is the state right after the tutorial. Island_2 is shown, while
			// Island_6 and the second segment stay hidden.
			EnterMap("", "playerBase");
			Assert.True(At(Map + "Island_2").activeSelf);
			Assert.False(At(Map + "Island_6").activeSelf);
			Assert.False(At(Map + "Segment2").activeSelf);
			// Three seconds cover the flight. The arrival is then checked in memory, in the save
			// file's JSON text and on the Zeppelin component's currentIsland.
			Do("wait 3");
			Assert.Contains("[Audio] play Zeppelin_fly", output.ToString());
			Assert.Equal("Island_2", HQ.center.playerState.zeppelinIslandName);
			Assert.Contains("\"zeppelinIslandName\":\"Island_2\"", File.ReadAllText(HQ.SavePath));
			Assert.Same(At(Map + "Island_2"), At(Camera + "Anchor/MapPanel/Zeppelin").GetComponent<Zeppelin>().currentIsland);
			Assert.True(At(Map + "IslandTapTutorialArrow").activeSelf);
			Assert.True(At(Camera + "ZeppelinButton").activeSelf);
		}

		[Fact]
		public void ConqueringASegmentsLastIslandPullsUpTheCloudsAndAtTheEndMoreKingdomsAreToCome() {
			// Island_5 closes the first segment, so the map opens with the moving cover clouds on
			// and the static ones off.
			EnterMap("Island_5", "playerBase", "Island_2", "Island_3", "Island_4", "Island_5");
			Assert.True(At(Map + "MovingCoverClouds").activeSelf);
			Assert.False(At(Map + "StaticCoverClouds").activeSelf);
			// After two seconds the sequence stops in WAIT_STORE_CLOSE with the shop open; the
			// close handler's tap lets it go on.
			Do("wait 2");
			Assert.Equal(global::Map.MapSequencePhase.WAIT_STORE_CLOSE, global::Map.manager.mapSequencePhase);
			Assert.False(HQ.center.uiManager.itemShopGUI.isClosed());
			Do("tap UIManager.onShopCloseClickHandlerThatAlwaysClosesShop", "wait 5");
			// Five seconds after the close, the zeppelin is on Island_6 and the clouds have
			// swapped. Segment2 shows up to Island_9 but not Island_10, and the map tutorial
			// counts as finished.
			Assert.Equal("Island_6", HQ.center.playerState.zeppelinIslandName);
			Assert.False(At(Map + "MovingCoverClouds").activeSelf);
			Assert.True(At(Map + "StaticCoverClouds").activeSelf);
			Assert.True(At(Map + "Segment2").activeSelf);
			Assert.True(At(Map + "Island_9").activeSelf);
			Assert.False(At(Map + "Island_10").activeSelf);
			Assert.True(HQ.center.mapTutorialFinished);
			Assert.False(At(Map + "IslandTapTutorialArrow").activeSelf);
			Assert.False(At(Map + "MoreKingdomsToComeLabel").activeSelf);

			// The second half wins every location and puts the zeppelin on Island_18. It then
			// reloads the map straight through LevelLoader, without the menu.
			foreach (Location island in HQ.strategy.locations) {
				HQ.strategy.worldState.markConqueredByPlayer(island);
			}
			HQ.center.playerState.zeppelinIslandName = "Island_18";
			LevelLoader.LoadMap();
			// Eight seconds are waited before the label's text is read from the shown tree.
			Do("wait 8");
			Assert.Equal("map", Application.loadedLevelName);
			Assert.Contains(Map + "MoreKingdomsToComeLabel: More kingdoms to come!", Shown);
			Assert.Equal("Island_18", HQ.center.playerState.zeppelinIslandName);
		}

		[Fact]
		public void BackFromWinningIsland5TheMapFollowsTheZeppelinIntoTheNewSegmentAndIsland6AsksForFacebook() {
			// Island_5 is set as the attacked island before entering, so the map opens as it does
			// when coming back from that battle.
			HQ.center.prepareForAttack(HQ.center.mapState.islands["Island_5"], 1);
			EnterMap("Island_5", "playerBase", "Island_2", "Island_3", "Island_4", "Island_5");
			// The same close-the-shop sequence as the previous fact moves the zeppelin into
			// Island_6.
			Do("wait 2", "tap UIManager.onShopCloseClickHandlerThatAlwaysClosesShop", "wait 5");
			Assert.Equal("Island_6", HQ.center.playerState.zeppelinIslandName);
			Transform zeppelin = At(Camera + "Anchor/MapPanel/Zeppelin").transform;
			// A world position within half the screen on both axes means the map scrolled after
			// the zeppelin. For example, on a 1280 by 720 screen, y must lie in -360..360.
			Assert.InRange(zeppelin.position.y, -Screen.height / 2f, Screen.height / 2f);
			Assert.InRange(zeppelin.position.x, -Screen.width / 2f, Screen.width / 2f);
			// The Facebook popup exists once the zeppelin stands on Island_6.
			Assert.NotNull(At("UI Root (2D)/ConnectToFB"));
		}

		[Fact]
		public void CloudsScrolledPastTheLeftAndBottomComeInAsFarFromTheRightAndTop() {
			EnterMap("", "playerBase");
			Do("wait 3");
			// Moving the map panel 1500 left and down pushes every low cloud's perspective
			// position off the left and bottom edges.
			At(Camera + "Anchor/MapPanel").transform.localPosition += new Vector3(-1500, -1500, 0);
			// One engine step is enough for each cloud to be placed back. With a 1280-wide screen,
			// x must then lie in -768..768.
			Engine.Step();
			foreach (MapCloud cloud in At(Camera + "Anchor/LowClouds").GetComponentsInChildren<MapCloud>()) {
				Assert.InRange(cloud.perspPos.x, -0.6f * Screen.width, 0.6f * Screen.width);
				Assert.InRange(cloud.perspPos.y, -0.6f * Screen.height, 0.6f * Screen.height);
			}
		}

		[Fact]
		public void TheZeppelinButtonScrollsTheMapToTheZeppelinAndASecondTapWhileScrollingIsIgnored() {
			EnterMap("", "playerBase");
			Do("wait 3");
			UIScrollMap scrollMap = HQ.center.uiManager.uiScrollMap;
			// The map is scrolled to Island_5 first, so the zeppelin ends up more than 200 units
			// off centre vertically.
			scrollMap.scrollMap(At(Map + "Island_5"), true, true);
			Transform zeppelin = At(Camera + "Anchor/MapPanel/Zeppelin").transform;
			Assert.True(Math.Abs(zeppelin.position.y) > 200);

			// The first tap starts the scroll and hides the button's alert sprite.
			Do("tap " + Camera + "ZeppelinButton");
			Assert.True(scrollMap.scrollingStarted);
			Assert.False(scrollMap.reachedTarget);
			Assert.False(At(Camera + "ZeppelinButton/AlertSprite").activeSelf);
			// The sprite is turned back on. Because it stays on after the second tap, that tap did
			// nothing while the scroll ran.
			At(Camera + "ZeppelinButton/AlertSprite").SetActive(true);
			Do("tap " + Camera + "ZeppelinButton");
			Assert.True(At(Camera + "ZeppelinButton/AlertSprite").activeSelf);

			// After two seconds the scroll has reached its target, and the zeppelin's y is 0 to
			// three decimals.
			Do("wait 2");
			Assert.True(scrollMap.reachedTarget);
			Assert.Equal(0f, zeppelin.position.y, 3);
		}

		[Fact]
		public void TheBattleScreenHidesTheMapGoesBackToTheIslandsPopupAndItsBattleButtonLoadsTheLevel() {
			EnterMap("", "playerBase");
			// These raise the crossbow to level 2 and the red dragon power to level 1, and add a
			// bred dragon named "Red Dragon" for the battle setup.
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.CROSSBOW].currentLevel = 2;
			HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.RED_DRAGON].currentLevel = 1;
			HQ.center.mapState.dragons.Add(new BredDragon("Red Dragon"));
			// Tapping Island_2 opens the pre-battle popup titled "Island 2" over the darkened map.
			Do("wait 3", "tap " + Map + "Island_2");
			Assert.Contains(Camera + "PrePreBattlePopup/TitleLabel: Island 2", Shown);
			Assert.True(At(Camera + "Anchor/MapPanel/DarkScreen").activeSelf);

			// The battle screen replaces the map panel, main panel and nav bar. NavBar loses its
			// trailing slash because At takes an object path.
			Do("tap " + Camera + "PrePreBattlePopup/BattleButton");
			Assert.True(At(Camera + "BattleScreen").activeSelf);
			Assert.False(At(Camera + "Anchor/MapPanel").activeSelf);
			Assert.False(At(Camera + "MainPanel").activeSelf);
			Assert.False(At(NavBar.TrimEnd('/')).activeInHierarchy);
			// Row 1 lists Rolling Fireball at level 1 without it being set here, and row 2 lists
			// the crossbow at the level set above.
			Assert.Equal("Rolling Fireball 1", Text(Camera + "BattleScreen/FloorRow1/NameLabel"));
			Assert.Equal("Crossbow 2", Text(Camera + "BattleScreen/FloorRow2/NameLabel"));

			// Back returns to the map and nav bar, with the popup still open on the same island.
			Do("tap " + Camera + "BattleScreen/BackButton");
			Assert.False(At(Camera + "BattleScreen").activeSelf);
			Assert.True(At(Camera + "Anchor/MapPanel").activeSelf);
			Assert.True(At(NavBar.TrimEnd('/')).activeInHierarchy);
			Assert.True(At(Camera + "PrePreBattlePopup").activeSelf);
			Assert.Equal("Island 2", Text(Camera + "PrePreBattlePopup/TitleLabel"));

			// Gold 250 and nonzero level counters are set and the save is deleted. Starting the
			// battle must then copy 250 into coinsOnLevelStart, zero both counters and write a new
			// save with battleFloors.
			HQ.center.currency.gold = 250;
			HQ.center.coinsColletedInLevel = 40;
			HQ.center.gemsCollectedInLevel = 3;
			File.Delete(HQ.SavePath);
			Do("tap " + Camera + "PrePreBattlePopup/BattleButton", "tap " + Camera + "BattleScreen/BattleButton");
			Assert.True(At(Camera + "BattleLoadingScreen").activeSelf);
			Assert.Equal("Island_2", HQ.center.currentIsland.name);
			Assert.Same(Sheets.waveSets["Island_2"], HQ.center.currentWaveSet);
			Assert.Equal(250, HQ.center.coinsOnLevelStart);
			Assert.Equal(0, HQ.center.coinsColletedInLevel);
			Assert.Equal(0, HQ.center.gemsCollectedInLevel);
			Assert.Contains("\"battleFloors\":[{", File.ReadAllText(HQ.SavePath));
			// The stored battle floors all read level 1, and the battle powers are hatchling then
			// footman, in that order.
			Assert.All(HQ.center.playerState.battleFloors, floor => Assert.Equal(1, floor.level));
			Assert.Equal("Red Dragon", HQ.center.playerState.battleDragon.name);
			Assert.Equal(new[] { PowerSheet.Kind.HATCHLING, PowerSheet.Kind.FOOTMAN },
				HQ.center.playerState.battlePowers.ConvertAll(power => power.kind));
			// Waiting into the level scene and two more seconds lets any error in the level's
			// start reach Dispose.
			WaitForScene("level");
			Do("wait 2");
		}

		[Fact]
		public void TheBattleScreensFloorRowsPickAtMostThreeFloorsForTheBuildPanel() {
			// Crossbow, sack trap and seducer are unlocked, along with the footman power, before
			// the map opens on Island_4.
			foreach (Floor.Kind kind in new[] { Floor.Kind.CROSSBOW, Floor.Kind.SACK_TRAP, Floor.Kind.SEDUCER }) {
				HQ.center.mapState.floorItemStates[(int)kind].currentLevel = 1;
			}
			HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].currentLevel = 1;
			EnterMap("Island_4", "playerBase", "Island_2", "Island_3");
			Do("wait 2", "tap " + Map + "Island_4", "tap " + Camera + "PrePreBattlePopup/BattleButton");
			string rows = Camera + "BattleScreen/FloorRow";
			// Four floor rows are shown, with seducer in row 4 and no row 5. At first row 3 is
			// selected and row 4 is not.
			Assert.Equal("Seducer 1", Text(rows + "4/NameLabel"));
			Assert.False(At(rows + "5").activeSelf);
			Assert.True(At(rows + "3/SelectedSprite").activeSelf);
			Assert.False(At(rows + "4/SelectedSprite").activeSelf);
			// Deselecting row 3 frees a slot, so row 4 can be selected.
			Do("tap " + rows + "3", "tap " + rows + "4");
			Assert.False(At(rows + "3/SelectedSprite").activeSelf);
			Assert.True(At(rows + "4/SelectedSprite").activeSelf);
			// A fourth floor has no build button: it stays out.
			Do("tap " + rows + "3");
			Assert.False(At(rows + "3/SelectedSprite").activeSelf);

			Do("tap " + Camera + "BattleScreen/BattleButton");
			WaitForScene("level");
			Do("wait 1");
			// In the level, the build panel's third floor button carries the seducer icon. With
			// 1000 ore, its tap puts a seducer on top of the tower.
			Assert.Equal("floor_seducer_1", SpriteName("UI Root (2D)/InGameUI/BuildPanel/Floor3Button/icon"));
			HQ.center.currency.ore = 1000;
			Do("tap UI Root (2D)/InGameUI/BuildPanel/Floor3Button");
			Assert.Equal(Floor.Kind.SEDUCER, Tower.sharedTower.floors[Tower.sharedTower.floors.Count - 1].kind);
		}

		[Fact]
		public void MapButtonsOpenSettingsGooglePlayGameCenterAndThePrincessSaysWhatIsLocked() {
			EnterMap("", "playerBase");
			Do("wait 3");

			// The settings panel is created on demand, so the check is that it exists rather than
			// that it is active.
			Do("tap " + NavBar + "SettingsButton");
			Assert.NotNull(At("UI Root (2D)/SettingPanel"));

			// The game services panel opens from the nav bar and is closed by the back-button
			// handler.
			Do("tap " + NavBar + "GameServicesButton");
			Assert.True(At(Camera + "GPGSPanel").activeSelf);
			Do("tap BackButtonMenager.BackButtonPressed");
			Assert.False(At(Camera + "GPGSPanel").activeSelf);

			// The first tap only shows the Game Center panel. After Authenticate, a second tap
			// prints a line containing "achievements".
			Do("tap " + NavBar + "GameCenterButton");
			Assert.True(At(Camera + "GameCenterPanel").activeSelf);
			HQ.center.socialService.Authenticate();
			Do("tap " + NavBar + "GameCenterButton");
			Assert.Contains("achievements", output.ToString());

			// With island 3 not yet won, the locked shop tab makes the princess say so. Her bubble
			// is gone within 3.1 seconds.
			Do("tap " + Camera + "MenuBottomMainTabs/LockedShopTab");
			Assert.Contains("Bubble/Label: Conquer island 3 to unlock these!", Shown);
			Do("wait 3.1");
			Assert.False(At(Camera + "MapTutorialPanel/PrincessBubble/Bubble").activeSelf);

			// Before the second island is won, the coin plus button gets a bubble instead of the
			// real-money store tab.
			Do("tap " + NavBar + "CoinPlusButton");
			Assert.Contains("Bubble/Label: We'll shop later, let's first reclaim another island!", Shown);
			Assert.False(HQ.center.uiManager.itemShopGUI.tabAlertKind == Alert.Kind.RM_STORE);
		}

		[Fact]
		public void CoinAndGemPlusButtonsOpenTheStoreOnTheirTabsOnceTheSecondIslandIsWon() {
			// With Island_2 won, each plus button opens the store on its own tab. The gems tab
			// also logs an analytics design event.
			EnterMap("Island_3", "playerBase", "Island_2");
			Do("wait 3");
			ItemShopGUI shop = HQ.center.uiManager.itemShopGUI;

			Do("tap " + NavBar + "CoinPlusButton", "wait 1");
			Assert.Equal(Alert.Kind.RM_STORE, shop.tabAlertKind);
			Assert.Equal((int)RealMoneyShopGUI.Tab.COINS, shop.lastTabClict);
			Assert.NotNull(RealMoneyShopGUI.realShopGUI);

			Do("tap " + NavBar + "GemPlusButton", "wait 1");
			Assert.Equal((int)RealMoneyShopGUI.Tab.GEMS, shop.lastTabClict);
			Assert.Contains("[GA] design gems_tab:counter", output.ToString());
		}

		[Fact]
		public void MapCloudsDriftWrapAndScrollWithParallaxAndSkyCloudsSwayAndFaceTheCamera() {
			EnterMap("", "playerBase");
			Do("wait 3");

			// Within a second the first low cloud has drifted right, or it has wrapped past -500.
			MapCloud low = At(Camera + "Anchor/LowClouds/LowCloudsCloud1").GetComponent<MapCloud>();
			Vector3 before = low.transform.localPosition;
			Do("wait 1");
			Assert.True(low.transform.localPosition.x > before.x || low.transform.localPosition.x < -500);
			// After thirty seconds of drifting and wrapping, every map cloud is still within 0.6
			// of the screen's size, with one unit of slack.
			Do("wait 30");
			foreach (MapCloud cloud in At(Camera + "Anchor").GetComponentsInChildren<MapCloud>()) {
				Assert.InRange(cloud.transform.localPosition.x, -0.6f * Screen.width - 1, 0.6f * Screen.width + 1);
				Assert.InRange(cloud.transform.localPosition.y, -0.6f * Screen.height - 1, 0.6f * Screen.height + 1);
			}

			// A cloud halfway between the sky and the map moves 0.2 + 0.5 * (0.6 - 0.2) = 0.4 of the map's scroll.
			low.traveling = false;
			// With travel off, only the map's scroll moves the cloud. Moving the map by -100 in y
			// must then move it by -40, to two decimals.
			Do("wait 0.1");
			Vector3 still = low.perspPos;
			At(Camera + "Anchor/MapPanel").transform.localPosition += new Vector3(0, -100, 0);
			Do("wait 0.1");
			Assert.Equal(-40f, low.perspPos.y - still.y, 2);

			// The sky holds 15 to 21 clouds. Turning the camera 30 degrees about y must move the
			// first cloud and turn it to match the camera's rotation, to four decimals.
			Transform sky = At(Camera + "Anchor/SkyPanel/CloudManager").transform;
			Assert.InRange(sky.childCount, 15, 21);
			Transform skyCloud = sky.GetChild(0);
			float x = skyCloud.position.x;
			At(Camera.TrimEnd('/')).transform.rotation = Quaternion.Euler(0, 30, 0);
			Do("wait 2");
			Assert.NotEqual(x, skyCloud.position.x);
			Quaternion facing = At(Camera.TrimEnd('/')).transform.rotation;
			Assert.Equal(facing.y, skyCloud.rotation.y, 4);
			Assert.Equal(facing.w, skyCloud.rotation.w, 4);
		}

		[Fact]
		public void AnnouncementsSlideInAdvanceGoBackAndForthFocusTheMapAndCloseAndAModalShowsAnItem() {
			EnterMap("", "playerBase");
			Do("wait 3");
			UIManager ui = HQ.center.uiManager;
			// Three announcements are queued. The last has no island and kind NONE.
			ui.announce("The Baron's army landed on island 4", "Island_4", Alert.Kind.MAP);
			ui.announce("A dragon egg was seen on island 3", "Island_3", Alert.Kind.MAP);
			ui.announce("Welcome back", "", Alert.Kind.NONE);
			string label = Camera + "AnnouncementPanel/ScrollView/AnnouncementLabel";

			// After a second the first is shown, with Next visible and Prev hidden, and the
			// locator marker sits on Island_4.
			Do("wait 1");
			Assert.Equal("The Baron's army landed on island 4", Text(label));
			Assert.True(At(Camera + "AnnouncementPanel/NextButton").activeSelf);
			Assert.False(At(Camera + "AnnouncementPanel/PrevButton").activeSelf);
			Assert.Equal(At(Map + "Island_4").transform.position, At(Map + "LocatorMarker").transform.position);

			// Four seconds later the panel has moved on by itself. Prev and Next each switch the
			// text and centre the map on that announcement's island (y is 0).
			Do("wait 4");
			Assert.Equal("A dragon egg was seen on island 3", Text(label));
			Do("tap " + Camera + "AnnouncementPanel/PrevButton", "wait 1");
			Assert.Equal("The Baron's army landed on island 4", Text(label));
			Assert.Equal(0f, At(Map + "Island_4").transform.position.y, 3);
			Do("tap " + Camera + "AnnouncementPanel/NextButton", "wait 1");
			Assert.Equal("A dragon egg was seen on island 3", Text(label));
			Assert.Equal(0f, At(Map + "Island_3").transform.position.y, 3);

			// After the map is scrolled away, tapping the panel's background centres it on
			// Island_3 again.
			ui.uiScrollMap.scrollMap(At(Map + "playerBase"), true, true);
			Assert.NotEqual(0f, At(Map + "Island_3").transform.position.y);
			Do("tap " + Camera + "AnnouncementPanel/BkgButton", "wait 2");
			Assert.Equal(0f, At(Map + "Island_3").transform.position.y, 3);
			// Five more seconds later the label still reads the second announcement, and the close
			// button hides the panel.
			Do("wait 5");
			Assert.Equal("A dragon egg was seen on island 3", Text(label));
			Do("tap " + Camera + "AnnouncementPanel/CloseButton");
			Assert.False(At(Camera + "AnnouncementPanel").activeSelf);

			UIModalAnnouncement modal = At(Camera + "ModalAnnouncementPanel").GetComponent<UIModalAnnouncement>();
			// The modal panel shows the given text with the sprite named by the second argument,
			// and its close button hides it.
			modal.showAnnouncement("You unlocked the Crossbow!", "icon_crossbow");
			Do("wait 0.1");
			Assert.Contains(Camera + "ModalAnnouncementPanel/TextLabel: You unlocked the Crossbow!", Shown);
			Assert.Contains(Camera + "ModalAnnouncementPanel/ShopItemSprite [sprite icon_crossbow]", Shown);
			Do("tap " + Camera + "ModalAnnouncementPanel/CloseButton");
			Assert.False(At(Camera + "ModalAnnouncementPanel").activeSelf);
		}

		[Fact]
		public void TheIslandsPopupNamesTheStrongestEnemyOfItsWaves() {
			WaveSet waves = Sheets.waveSets["Island_2"];
			// The expected name is the one whose ordering is highest across all spawns of all
			// groups of all waves. For example, orderings 1, 4 and 2 give agentOrder[4]. Max
			// throws if the wave set has no spawns.
			int strongest = waves.waves.SelectMany(w => w.groups).SelectMany(g => g.spawns).Max(s => Sheets.agentSheets[s.name].ordering);
			EnterMap("", "playerBase");
			Do("wait 3", "tap " + Map + "Island_2");
			Assert.Contains("Strongest enemy: " + Sheets.agentOrder[strongest].name, Shown);
		}
	}
}
