/*
 * Xunit tests of the game's start flow: the menu's loading screen and tips, what a tap to play
 * opens, sign-ins, the loader's gate transitions and the comic book. Each test drives the running
 * game through helpers inherited from Play (WaitForScene, MenuReady, Restart, At, Engine.Step and
 * Do with "tap", "wait" and "focus" commands). It then checks scene names, UI objects and the
 * shared HQ.center state. Some tests first change state and save it, so that what follows starts
 * from it.
 */
using System.Collections.Generic;
using System.IO;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Tests {

	public class StartTests : Play {

		[Fact]
		public void MenuLoadsTheFirstSceneWithPercentNeverBelowTheBootCounter() {
			WaitForScene("menu");
			// Read before the loop: every reading must be at least this value and never lower than
			// the one before, so with a counter of 40 the readings 40, 55, 55, 100 pass but 55
			// then 50 fails.
			int bootCounter = LoadingCounterInit.loadingCounter;
			Assert.Null(GameObject.Find("LoadingCounterInit"));
			MainMenu menu = At("MainMenu").GetComponent<MainMenu>();
			// The menu runs with time paused, so its tips are timed in real time, as the next test
			// expects.
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains(menu.loadingTip.text, menu.tips);
			int last = 0;
			// There is no frame cap, so the test only ends once tap to play shows.
			while (!menu.tapToPlay.gameObject.activeSelf) {
				Engine.Step();
				// The text is parsed after its percent sign is trimmed, so a label holding
				// anything but a number plus "%" fails the test.
				int percent = int.Parse(menu.loadingProgress.text.TrimEnd('%'));
				Assert.True(percent >= bootCounter && percent >= last, menu.loadingProgress.text);
				last = percent;
			}
			Assert.Equal("100%", menu.loadingProgress.text);
			Assert.Equal("Tap to play", menu.tapToPlay.text);
			Assert.True(menu.fbButton.activeSelf);
			Assert.True(menu.gpButton.activeSelf);
			Assert.False(menu.loadingTip.gameObject.activeSelf);
		}

		[Fact]
		public void MenuTipsChangeEveryThreeSecondsOfRealTime() {
			HQ.center.gameFrameworkInitialized = false;
			WaitForScene("menu");
			MainMenu menu = At("MainMenu").GetComponent<MainMenu>();
			HashSet<string> shown = new HashSet<string>();
			// There are four samples taken three seconds apart. At least two must differ, and all
			// must come from the menu's tip list.
			for (int i = 0; i < 4; i++) {
				shown.Add(menu.loadingTip.text);
				Do("wait 3");
			}
			Assert.True(shown.Count > 1);
			Assert.Subset(new HashSet<string>(menu.tips), shown);
		}

		[Fact]
		public void TapToPlayStartsTheTutorialBattleOnAFirstStart() {
			MenuReady();
			Do("tap MainMenu/Background");
			Assert.Null(GameObject.Find("MainMenu"));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("level", Application.loadedLevelName);
			// Assert.Single returns the only element, so the first battle must hold exactly one
			// floor and one power.
			BattleFloor floor = Assert.Single(HQ.center.playerState.battleFloors);
			Assert.Equal(Floor.Kind.ROLLING_FIREBALL, floor.kind);
			Assert.Equal(1, floor.level);
			Assert.Equal(PowerSheet.Kind.HATCHLING, Assert.Single(HQ.center.playerState.battlePowers).kind);
			Assert.Equal("playerBase", HQ.center.currentIsland.name);
			Assert.Contains(GameAnalytics.sent, e => e.Contains("progression") && e.Contains("Map1"));
		}

		[Fact]
		public void TapToPlayRunsTheMapOnceThePlayerBaseIsConquered() {
			WaitForScene("menu");
			// The conquest is saved before the restart, so the rebooted menu starts from it.
			HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations["playerBase"]);
			HQ.center.SaveGame();
			Restart();
			MenuReady();
			Do("tap MainMenu/Background", "wait 1");
			Assert.Equal("map", Application.loadedLevelName);
			Assert.True(HQ.center.uiManager.gameObject.activeSelf);
		}

		[Fact]
		public void SignInFromTheMenu() {
			MainMenu menu = MenuReady();
			// A failed sign-in gives the menu back.
			TabTale.SignIns.failForTests = true;
			Do("tap MainMenu/GooglePlayButton");
			TabTale.SignIns.failForTests = false;
			Assert.Equal("Tap to play", menu.tapToPlay.text);
			Assert.True(menu.gpButton.activeSelf);
			Do("tap MainMenu/FacebookButton");
			Assert.True(HQ.center.socialNetwork.IsLoggedIn);
			Assert.Equal("Tap to play", menu.tapToPlay.text);
			Assert.NotNull(GameObject.Find("MainMenu"));
			Do("tap MainMenu/GooglePlayButton");
			Assert.True(HQ.center.socialService.IsAuthenticated);
			Assert.False(menu.gpButton.activeSelf);
			// The menu heard the first sync only: a second log-in blocks taps until the app has had the focus back for 3 s.
			Do("tap MainMenu/FacebookButton");
			Assert.Equal("Connecting...", menu.tapToPlay.text);
			Do("tap MainMenu/Background");
			Assert.NotNull(GameObject.Find("MainMenu"));
			// Together, 2.8 s and then 0.2 s straddle the 3 s hold, so the label must change only
			// after the full 3 s.
			Do("focus true", "wait 2.8");
			Assert.Equal("Connecting...", menu.tapToPlay.text);
			Do("wait 0.2");
			Assert.Equal("Tap to play", menu.tapToPlay.text);
			Do("tap MainMenu/Background");
			Assert.Null(GameObject.Find("MainMenu"));
		}

		[Fact]
		public void LoaderClosesLoadsThroughTheLoaderSceneAndOpens() {
			MenuReady();
			Do("tap MainMenu/Background");
			LevelLoader.LoadMap();
			Engine.Step();
			GameObject visuals = At("Loader/Visuals");
			Assert.True(visuals.activeSelf);
			Assert.True(At("Loader/Visuals/Gate").GetComponent<Animation>().IsPlaying("close"));
			WaitForScene("loader");
			Assert.Equal(0f, HQ.GetLevelMusicVolume());
			WaitForScene("map");
			Assert.True(visuals.activeSelf);
			Assert.True(At("Loader/Visuals/Gate").GetComponent<Animation>().IsPlaying("open"));
			Do("wait 1");
			Assert.False(visuals.activeSelf);
			Assert.Equal(1f, HQ.GetLevelMusicVolume());
			HQ.center.prepareForAttack(HQ.center.mapState.islands["playerBase"], 1);
			LevelLoader.LoadLevel();
			// The level load gets at most 300 frames.
			for (int i = 0; i < 300 && Application.loadedLevelName != "level"; i++) {
				Engine.Step();
				// The progress and tip texts are only checked once the progress text is visible
				// and non-empty.
				if (At("Loader/Visuals/Progress").activeSelf && At("Loader/Visuals/Progress").GetComponent<TextMesh>().text != "") {
					Assert.EndsWith("%", At("Loader/Visuals/Progress").GetComponent<TextMesh>().text);
					Assert.NotEqual("", At("Loader/Visuals/Tip").GetComponent<TextMesh>().text);
				}
			}
			Assert.Equal("level", Application.loadedLevelName);
			LevelLoader.LoadMenu();
			Engine.Step();
			Assert.Equal("menu", Application.loadedLevelName);
		}

		[Fact]
		public void ComicBookShowsOnceAfterTheTutorialAndLeavesToTheMap() {
			MenuReady();
			Do("tap MainMenu/Background");
			HQ.center.shouldShowComicBook = true;
			LevelLoader.LoadMap(true, false);
			WaitForScene("comicbook");
			Do("wait 1");
			Assert.True(At("ComicBook/Page1").activeSelf);
			Do("tap ComicBook/Page1");
			Assert.True(At("ComicBook/Page2").activeSelf);
			Assert.False(At("ComicBook/Page1").activeSelf);
			Do("tap ComicBook/Page2", "tap ComicBook/Page3");
			WaitForScene("map");
			Assert.True(HQ.center.comicBookShown);
			Assert.Contains("\"comicBookShown\":true", File.ReadAllText(HQ.SavePath));
			// With the comic book already shown, a second map load must stay on the map.
			LevelLoader.LoadMap(true, false);
			Do("wait 5");
			Assert.Equal("map", Application.loadedLevelName);
		}
	}
}
