using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

	/// <summary>A fresh engine for each test: its own save folder, the example's scenes, the boot scene loaded.</summary>
	public abstract class Play : IDisposable {

		protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		protected Play() {
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", saveDir);
			Environment.SetEnvironmentVariable("GAME_SEED", "7");
			Engine.Reset();
			TabTale.GameApplication.Reset();
			LoadingCounterInit.loadingCounter = 0;
			EventManager.manager = new EventManager();
			GameAnalyticsSDK.GameAnalytics.sent.Clear();
			BackButtonMenager.handleBackButton = true;
			BackButtonMenager.dialogBoxOnScreen = false;
			BackButtonMenager.waitOnLoadingGoldenGate = false;
			RealMoneyShop.openedFromUpgradeStore = false;
			GuideBookBottom.currentClassNameEnemies = "";
			GuideBookBottom.currentClassNameFloors = "";
			GuideBookBottom.currentClassNamePowers = "";
			Example.Scenes.Register();
			Engine.LoadScene(Example.Scenes.Boot);
		}

		/// <summary>A test also fails when a script threw during it.</summary>
		public void Dispose() {
			Exception[] errors = Engine.errors.ToArray();
			Engine.Reset();
			if (Directory.Exists(saveDir)) {
				Directory.Delete(saveDir, true);
			}
			Assert.Empty(errors);
		}

		/// <summary>Runs the start's play commands.</summary>
		protected static void Do(params string[] commands) {
			foreach (string c in commands) {
				Example.Program.Run(c);
			}
		}

		protected static GameObject At(string path) {
			return Example.Program.Find(path);
		}

		/// <summary>Runs frames until the named scene is loaded, at most the given seconds.</summary>
		protected static void WaitForScene(string scene, float seconds = 20f) {
			for (int i = 0; i < seconds * 30 && Application.loadedLevelName != scene; i++) {
				Engine.Step();
			}
			Assert.Equal(scene, Application.loadedLevelName);
		}

		/// <summary>Boots and waits on the menu until it asks for a tap.</summary>
		protected static MainMenu MenuReady() {
			WaitForScene("menu");
			MainMenu menu = At("MainMenu").GetComponent<MainMenu>();
			for (int i = 0; i < 300 && !menu.tapToPlay.gameObject.activeSelf; i++) {
				Engine.Step();
			}
			return menu;
		}

		/// <summary>
		/// A battle on the island with the given floors and powers, loaded as the map's battle button
		/// would, with the back button handled as the map leaves it.
		/// </summary>
		protected static void EnterBattle(string island, Floor.Kind[] floors, params PowerSheet.Kind[] powers) {
			Engine.Step();
			At("Game").SetActive(false);
			HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations["playerBase"]);
			HQ.center.playerState.battleFloors.Clear();
			foreach (Floor.Kind kind in floors) {
				HQ.center.playerState.battleFloors.Add(new BattleFloor { kind = kind, level = 1 });
			}
			HQ.center.playerState.battlePowers.Clear();
			foreach (PowerSheet.Kind kind in powers) {
				HQ.center.playerState.battlePowers.Add(new BattlePower { kind = kind, level = 1 });
			}
			HQ.center.prepareForAttack(HQ.center.mapState.islands[island], 1);
			BackButtonMenager.handleBackButton = true;
			Engine.LoadScene("level");
			Do("wait 0.1");
		}

		/// <summary>Starts the game again on the same save, as a player reopening it.</summary>
		protected static void Restart() {
			Engine.Reset();
			TabTale.GameApplication.Reset();
			LoadingCounterInit.loadingCounter = 0;
			EventManager.manager = new EventManager();
			Engine.LoadScene(Example.Scenes.Boot);
		}

		/// <summary>The text of the label at the path.</summary>
		protected static string Text(string path) {
			return At(path).GetComponent<UILabel>().text;
		}

		/// <summary>The sprite name of the sprite at the path.</summary>
		protected static string SpriteName(string path) {
			return At(path).GetComponent<UISprite>().spriteName;
		}

		protected static string Shown {
			get { return Example.Program.Show(); }
		}
	}
}
