// The battle scene "level", as a table: the Game object (with the wave manager and the projectile
// factory), the tower with its base, the camera (ScriptableCamera, CameraCtrl, CameraShake) and the
// HUD (InGameUI under "UI Root (2D)") with the tween-finished wiring its handlers expect, then the
// tutorial's part (TutorialScene). Also the battle's agent prefabs ("Agents/NAME") and the common
// body of every floor prefab (FloorBody): its trigger and its 32 waypoints winding once round the
// tower as the floor rises.
using System;
using UnityEngine;

namespace Example {

	public static class LevelScene {

		/// <summary>
		/// One full turn of the path per floor: each waypoint steps 360/32 = 11.25 degrees round
		/// the tower and FloorHeight/32 up.
		/// </summary>
		public const int WaypointsPerFloor = 32;
		/// <summary>
		/// Distance of the path from the tower's axis; FloorBody's trigger is 2 * 4 + 2 = 10 units
		/// wide, one unit beyond the path on each side.
		/// </summary>
		public const float PathRadius = 4f;

		/// <summary>
		/// Besides the scene itself, registers every prefab the battle spawns: all floors and the
		/// roof, then the agents, each under "Agents/" plus its sheet name.
		/// </summary>
		public static void Register() {
			Engine.RegisterScene("level", Build);
			FloorPrefabs.Register();
			// Enemies are plain NPCs and keep the "Untagged" tag.
			foreach (string enemy in new[] { "Orc", "Troll", "Footman_lvl1", "Footman_lvl2", "Footman_lvl3", "MageDefender" }) {
				AgentPrefab<NPC>(enemy);
			}
			AgentPrefab<Baron>("BaronNecroTutorial");
			// The three heroes share one agent type and the "Player" tag; only their sheet names
			// differ.
			foreach (string hero in new[] { "knight", "rogue", "wizard" }) {
				AgentPrefab<HumanPlayer>(hero, "Player");
			}
			// Two dragon prefabs: RedDragon_lvl1 and RedDragon_lvl2.
			for (int level = 1; level <= 2; level++) {
				AgentPrefab<Dragon>("RedDragon_lvl" + level);
			}
		}

		/// <summary>An agent prefab: its body (collider, animations) and the agent of that sheet.</summary>
		static void AgentPrefab<T>(string sheetName, string tag = "Untagged") where T : Agent {
			// The lambda captures sheetName and tag, and each run of it makes a new object, so
			// every build gets its own body.
			Engine.RegisterPrefab("Agents/" + sheetName, () => {
				GameObject go = Scenes.Obj(sheetName);
				go.tag = tag;
				Scenes.Add<Animation>(go);
				Scenes.Add<BoxCollider>(go, c => {
					// With a centre of 0.5 and a height of 1, the box runs from the object's
					// origin up to y = 1, so the agent stands on its origin.
					c.center = new Vector3(0, 0.5f, 0);
					c.size = new Vector3(0.6f, 1f, 0.6f);
				});
				// The prefab name and the agent's sheet share one string: "Agents/Orc" gets the
				// sheet "Orc".
				Scenes.Add<T>(go, a => a.defaultSheetName = sheetName);
				return go;
			});
		}

		/// <summary>
		/// A floor's body: the floor component of that kind, a trigger over the floor's space, and its
		/// path of waypoints from the floor's foot (waypoint 0) up to just under the next floor, linked.
		/// </summary>
		public static T FloorBody<T>(string name, Floor.Kind kind) where T : Floor {
			GameObject go = Scenes.Obj(name);
			Scenes.Add<BoxCollider>(go, c => {
				c.isTrigger = true;
				// Centred at half the floor height and 0.1 shorter than it, the box runs from 0.05
				// to FloorHeight - 0.05 in local height.
				c.center = new Vector3(0, Tower.FloorHeight / 2f, 0);
				c.size = new Vector3(2 * PathRadius + 2, Tower.FloorHeight - 0.1f, 2 * PathRadius + 2);
			});
			// The kind is set in the initializer, before any waypoint exists; waypoints are
			// assigned only after the loop.
			T floor = Scenes.Add<T>(go, f => f.kind = kind);
			Waypoint[] waypoints = new Waypoint[WaypointsPerFloor];
			for (int i = 0; i < WaypointsPerFloor; i++) {
				GameObject point = Scenes.Obj("Waypoint" + i, go);
				// Example: i = 8 gives angle PI/2, so the point sits at (4, FloorHeight/4, 0); i =
				// 0 gives (0, 0, -4), on the floor's local -z side.
				float angle = 2f * Mathf.PI * i / WaypointsPerFloor;
				// The last waypoint, i = 31, sits at 31/32 of the floor's height, one step short
				// of a full turn, so the next floor's waypoint 0 can follow on.
				point.transform.localPosition = new Vector3(PathRadius * Mathf.Sin(angle), Tower.FloorHeight * i / WaypointsPerFloor, -PathRadius * Mathf.Cos(angle));
				waypoints[i] = Scenes.Add<Waypoint>(point);
				// Links are made only within this floor: waypoint 0's prev and waypoint 31's next
				// stay unset here.
				if (i > 0) {
					waypoints[i].prev = waypoints[i - 1];
					waypoints[i - 1].next = waypoints[i];
				}
			}
			floor.waypoints = waypoints;
			return floor;
		}

		/// <summary>
		/// Makes a child object holding one component of type T and returns that component; active
		/// = false makes the child start hidden.
		/// </summary>
		static T W<T>(string name, GameObject parent, bool active = true) where T : Component {
			return Scenes.Add<T>(Scenes.Obj(name, parent, active));
		}

		/// <summary>
		/// The sprite takes the object's own name as its sprite name, and the click calls onClick
		/// through an NGUI EventDelegate.
		/// </summary>
		static UIButton Button(string name, GameObject parent, EventDelegate.Callback onClick, bool active = true) {
			GameObject go = Scenes.Obj(name, parent, active);
			Scenes.Add<UISprite>(go, s => s.spriteName = name);
			UIButton button = Scenes.Add<UIButton>(go);
			button.onClick.Add(new EventDelegate(onClick));
			return button;
		}

		/// <summary>A tween that waits to be played (off until then), with what its end calls.</summary>
		static T Tween<T>(GameObject go, float duration, params EventDelegate.Callback[] onFinished) where T : UITweener {
			// Disabled at build time because an NGUI tweener runs while enabled; the HUD's code
			// starts it when needed.
			T tween = Scenes.Add<T>(go, t => {
				t.duration = duration;
				t.enabled = false;
			});
			// Callbacks are added in the order given, so the end of a tween runs them in that
			// order.
			foreach (EventDelegate.Callback callback in onFinished) {
				tween.onFinished.Add(new EventDelegate(callback));
			}
			return tween;
		}

		/// <summary>
		/// Builds the scene in order: game manager, tower, camera, HUD, then the tutorial, which is
		/// handed the same UI root.
		/// </summary>
		static void Build() {
			GameObject game = Scenes.Obj("GameManager");
			Scenes.Add<Game>(game);
			Scenes.Add<WaveManager>(game);
			Scenes.Add<ProjectileFactory>(game);

			GameObject towerObject = Scenes.Obj("Tower");
			Tower tower = Scenes.Add<Tower>(towerObject);
			GameObject baseObject = Scenes.Obj("Base", towerObject);
			// A one-unit box is the base's own collider; the base is a child of the tower.
			Scenes.Add<BoxCollider>(baseObject, c => c.size = new Vector3(1f, 1f, 1f));
			tower.towerBase = Scenes.Add<TowerBase>(baseObject, b => b.defaultSheetName = "Base");

			GameObject camera = Scenes.Obj("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -15);
			Scenes.Add<Camera>(camera);
			Scenes.Add<CameraCtrl>(camera);
			CameraShake shake = Scenes.Add<CameraShake>(camera);
			// The scriptable camera gets the shake component on the same camera object.
			ScriptableCamera scriptableCamera = Scenes.Add<ScriptableCamera>(camera, s => s.cameraShake = shake);

			GameObject uiRoot = Scenes.Obj("UI Root (2D)");
			Scenes.Add<UIRoot>(uiRoot);
			GameObject hud = Scenes.Obj("InGameUI", uiRoot);
			InGameUI ui = Scenes.Add<InGameUI>(hud);
			// The HUD is handed the same scriptable camera built above.
			ui.scriptableCamera = scriptableCamera;
			BuildTopBar(ui, hud);
			BuildPowers(ui, hud);
			BuildWaveButton(ui, hud);
			BuildFloorButtons(ui, hud, tower);
			BuildRevive(ui, hud);
			BuildPause(ui, hud);
			BuildEnd(ui, hud);
			// The bottom left and bottom right of the screen, for a tap to land on: the hero reads the touch.
			Scenes.Obj("MoveLeft", hud).transform.localPosition = new Vector3(-400, -350, 0);
			Scenes.Obj("MoveRight", hud).transform.localPosition = new Vector3(400, -350, 0);

			TutorialScene.Build(uiRoot);
		}

		static void BuildTopBar(InGameUI ui, GameObject hud) {
			// The ore and gem counters start as icon and label pairs showing "0".
			ui.oreIcon = W<UISprite>("OreIcon", hud);
			ui.oreIcon.spriteName = "money1";
			ui.oreLabel = W<UILabel>("OreLabel", hud);
			ui.oreLabel.text = "0";
			ui.gemIcon = W<UISprite>("GemIcon", hud);
			ui.gemIcon.spriteName = "money2";
			ui.gemLabel = W<UILabel>("GemLabel", hud);
			ui.gemLabel.text = "0";
			ui.gemPlus = Button("GemPlus", hud, ui.PlusGemOpenShop);
			ui.counterWavesLabel = W<UILabel>("WaveCounter", hud);
			ui.counterWavesLabel.text = "0";
			ui.totalWavesLabel = W<UILabel>("WaveTotal", hud);
			ui.timerLabel = W<UILabel>("TimerLabel", hud);
			ui.waveProgressBar = W<UIProgressBar>("WaveProgressBar", hud);
			ui.pauseButton = Button("PauseButton", hud, ui.Pause);

			// Starts hidden; its scale tween goes to 1.2 over 0.5 seconds, from whatever start
			// value the tween gets by default.
			ui.baseIconAndHealthBar = W<UISprite>("BaseHealth", hud, false);
			ui.baseIconAndHealthBar.spriteName = "base_icon";
			Tween<TweenScale>(ui.baseIconAndHealthBar.gameObject, 0.5f).to = new Vector3(1.2f, 1.2f, 1f);
			ui.baseHealthBar = W<UISprite>("Bar", ui.baseIconAndHealthBar.gameObject);
			ui.baseHealthBar.spriteName = "base_health";
			ui.baseBlink = W<UISprite>("Blink", ui.baseIconAndHealthBar.gameObject, false);
			ui.baseBlink.spriteName = "base_health_blink";
			// The blink overlay fades from full to clear over 0.3 seconds.
			TweenAlpha blink = Tween<TweenAlpha>(ui.baseBlink.gameObject, 0.3f);
			blink.from = 1f;
			blink.to = 0f;
			ui.baseCracked = W<UISprite>("BaseCracked", hud, false);
			ui.baseCracked.spriteName = "base_cracked";
			ui.towerPower = W<UISprite>("TowerPower", hud, false);
			ui.towerPower.spriteName = "tower_power";
			ui.enemyIndicator = W<UISprite>("EnemyIndicator", hud, false);
			ui.enemyIndicator.spriteName = "enemy_above";

			ui.towerHeightNotify = W<UILabel>("TowerHeightNotify", hud);
			// Only the label component is switched off; its object stays active, and its 0.3
			// second scale tween from zero calls HideTowerNotifyLabel at its end.
			ui.towerHeightNotify.enabled = false;
			TweenScale notifyScale = Tween<TweenScale>(ui.towerHeightNotify.gameObject, 0.3f, ui.HideTowerNotifyLabel);
			notifyScale.from = Vector3.zero;
			notifyScale.to = Vector3.one;
			Tween<TweenPosition>(ui.towerHeightNotify.gameObject, 0.3f);

			ui.messagesPanel = Scenes.Obj("Messages", hud);
			ui.messageFill = W<UISprite>("Fill", ui.messagesPanel);
			ui.messageBackground = W<UISprite>("Background", ui.messagesPanel);
			ui.debugButtons = Scenes.Obj("DebugButtons", hud);
			// Debug buttons win, lose or add ore, all kept under one "DebugButtons" object.
			Button("WinLevel", ui.debugButtons, ui.DebugButtonWinLevel);
			Button("LoseLevel", ui.debugButtons, ui.DebugButtonLoseLevel);
			Button("AddOre", ui.debugButtons, ui.DebugButtonAddOreLevel);
			ui.winPanel = Scenes.Obj("WinPanel", hud, false);
			// The real-money confirm panel comes from RealMoneyStoreScene, built under the HUD.
			ui.rmConfirmPanel = RealMoneyStoreScene.BuildConfirmPanel(hud);
			ui.unlockPopup = W<UnlockItemPopup>("UnlockPopup", hud, false);
			ui.unlockPopupShownPosition = Scenes.Obj("UnlockPopupShownPosition", hud);
		}

		/// <summary>Three power slots, each a button with its fill, grey icon, price and ready glow.</summary>
		static void BuildPowers(InGameUI ui, GameObject hud) {
			ui.powersMenu = W<UIPanel>("PowersMenu", hud);
			// Indexed from 0 while the slots count from 1, so slot i uses uses[i - 1]: "Power2"
			// calls UsePower2.
			EventDelegate.Callback[] uses = { ui.UsePower1, ui.UsePower2, ui.UsePower3 };
			for (int i = 1; i <= 3; i++) {
				GameObject slot = Scenes.Obj("Power" + i, ui.powersMenu.gameObject);
				UIButton button = Button("Button", slot, uses[i - 1]);
				GameObject b = button.gameObject;
				GameObject effect = Scenes.Obj("Effect", b);
				// The glow sprite is made inside the initializer as a hidden child of "Effect".
				BlinkEffect blink = Scenes.Add<BlinkEffect>(effect, e => e.glow = W<UISprite>("Glow", effect, false));
				// Field names are composed per slot, e.g. "p2priceLabel"; InGameUI needs a public
				// field of each such name, with a type that takes the value.
				Set(ui, "p" + i + "button", b.GetComponent<UISprite>());
				Set(ui, "p" + i + "on", W<UISprite>("On", b));
				Set(ui, "p" + i + "gray", W<UISprite>("Gray", b));
				Set(ui, "p" + i + "gemOrOre", W<UISprite>("GemOrOre", b));
				Set(ui, "p" + i + "priceBackground", W<UISprite>("PriceBackground", b));
				Set(ui, "p" + i + "priceLabel", W<UILabel>("Price", b));
				Set(ui, "p" + i + "effect", blink);
			}
			// The mage summon button stores its sprite, not its UIButton.
			ui.summonMageButton = Button("SummonMage", hud, ui.SummonMageDefender).GetComponent<UISprite>();
		}

		static void Set(InGameUI ui, string field, object value) {
			// Type.GetField(string) finds public fields only; a missing name gives null and
			// SetValue then throws, and a value of the wrong type throws too.
			typeof(InGameUI).GetField(field).SetValue(ui, value);
		}

		/// <summary>
		/// The call-next-wave button with its countdown ring; when its slide-out ends, the wave's
		/// name label shows, scales in, and hides when done; the "+N" ore bonus fades out.
		/// </summary>
		static void BuildWaveButton(InGameUI ui, GameObject hud) {
			ui.waveLabel = W<UILabel>("WaveLabel", hud);
			// The wave name grows from half size over 1.5 seconds; its end calls
			// WaveLabelFinishedAnimating.
			TweenScale labelScale = Tween<TweenScale>(ui.waveLabel.gameObject, 1.5f, ui.WaveLabelFinishedAnimating);
			labelScale.from = new Vector3(0.5f, 0.5f, 1f);
			labelScale.to = Vector3.one;
			ui.waveButton = Button("WaveButton", hud, ui.CallNextWave, false);
			GameObject button = ui.waveButton.gameObject;
			// When the button's 0.3 second slide ends, the wave label is shown first and
			// WaveButtonFinishedAnimating is called second.
			Tween<TweenPosition>(button, 0.3f, () => ui.waveLabel.gameObject.SetActive(true), ui.WaveButtonFinishedAnimating);
			ui.waveButtonFill = W<UISprite>("Fill", button);
			ui.waveButtonFill.spriteName = "wave_ring";
			ui.nextWaveArrowGreen = W<UISprite>("ArrowGreen", button, false);
			ui.nextWaveArrowGreen.spriteName = "wave_arrow_green";
			ui.nextWaveArrowGray = W<UISprite>("ArrowGray", button);
			ui.nextWaveArrowGray.spriteName = "wave_arrow_gray";
			ui.waveDot = W<UISprite>("Dot", button);
			ui.waveDot.spriteName = "wave_dot";
			ui.oreWaveStartedBonus = W<UILabel>("OreWaveBonus", hud, false);
			// Over one second the bonus fades out and rises to (0, 40, 0); only the fade's end
			// calls DisableOreWavePopup.
			TweenAlpha fade = Tween<TweenAlpha>(ui.oreWaveStartedBonus.gameObject, 1f, ui.DisableOreWavePopup);
			fade.from = 1f;
			fade.to = 0f;
			Tween<TweenPosition>(ui.oreWaveStartedBonus.gameObject, 1f).to = new Vector3(0, 40, 0);
		}

		/// <summary>The build panel, its three floor buttons (icon and "price"), the build pointer, and the upgrade button.</summary>
		static void BuildFloorButtons(InGameUI ui, GameObject hud, Tower tower) {
			GameObject panel = Scenes.Obj("BuildPanel", hud);
			BuildFloorMenu menu = Scenes.Add<BuildFloorMenu>(panel);
			// builds[i] goes with "Floor(i + 1)Button", so index 0 is "Floor1Button" and calls
			// BuildFloor1.
			EventDelegate.Callback[] builds = { menu.BuildFloor1, menu.BuildFloor2, menu.BuildFloor3 };
			menu.floorButtons = new UIButton[3];
			menu.floorIcons = new UISprite[3];
			menu.floorPrices = new UILabel[3];
			for (int i = 0; i < 3; i++) {
				menu.floorButtons[i] = Button("Floor" + (i + 1) + "Button", panel, builds[i]);
				// Each floor button holds a "price" label and an "icon" sprite; the menu keeps
				// them in arrays of the same index.
				menu.floorPrices[i] = W<UILabel>("price", menu.floorButtons[i].gameObject);
				menu.floorIcons[i] = W<UISprite>("icon", menu.floorButtons[i].gameObject);
			}
			ui.buildPanel = menu;
			// The build pointer is a field of the tower but a hidden child of the build panel.
			tower.buildPointer = Scenes.Obj("BuildPointer", panel, false);
			Scenes.Add<UISprite>(tower.buildPointer, s => s.spriteName = "build_pointer");

			ui.upgradeFloorButton = Button("UpgradeFloorButton", hud, ui.UpgradeFloor);
			GameObject upgrade = ui.upgradeFloorButton.gameObject;
			W<UISprite>("upgradeArrowUp", upgrade).spriteName = "upgrade_arrow";
			ui.upgradeFloorIcon = W<UISprite>("Icon", upgrade);
			ui.upgradeFloorIconGray = W<UISprite>("IconGray", upgrade, false);
			ui.upgradeFloorPrice = W<UILabel>("Price", upgrade);
		}

		/// <summary>
		/// The revive menu: its open tween's end calls ReviveMenuOpenFinished (also when it closes),
		/// the free video button's slide calls ReviveMenuFreeButtonFinished.
		/// </summary>
		static void BuildRevive(InGameUI ui, GameObject hud) {
			ui.reviveMenu = Scenes.Obj("ReviveMenu", hud, false);
			GameObject menu = ui.reviveMenu;
			Tween<TweenPosition>(menu, 0.3f);
			// Two tweens share the menu object: a 0.3 second slide and a 0.3 second growth from
			// 0.1 scale, whose end calls ReviveMenuOpenFinished.
			TweenScale open = Tween<TweenScale>(menu, 0.3f, ui.ReviveMenuOpenFinished);
			open.from = new Vector3(0.1f, 0.1f, 1f);
			open.to = Vector3.one;
			ui.reviveTitle = Scenes.Obj("Title", menu, false);
			Scenes.Add<UILabel>(ui.reviveTitle, l => l.text = "Your hero has fallen!");
			ui.reviveGlow = Scenes.Obj("Glow", menu, false);
			Tween<TweenScale>(ui.reviveGlow, 1f);
			ui.reviveBackgroundForSpeedUpTimer = Scenes.Obj("SpeedUpBackground", menu, false);
			ui.reviveLabel = W<UILabel>("ReviveLabel", menu);
			UIButton yes = Button("YesButton", menu, ui.ReviveYesClicked);
			ui.gemNumberLabel = W<UILabel>("GemNumber", yes.gameObject);
			Button("NoButton", menu, ui.ReviveNoClicked);
			// The free-revive button starts hidden; its 0.5 second slide ends in
			// ReviveMenuFreeButtonFinished.
			UIButton free = Button("FreeButton", menu, ui.WatchVideoForFreeRevive, false);
			ui.reviveFreeButton = free.GetComponent<UISprite>();
			Tween<TweenPosition>(free.gameObject, 0.5f, ui.ReviveMenuFreeButtonFinished);
			ui.reviveCDIcon = W<UISprite>("CooldownRing", menu);
			ui.reviveCDIcon.spriteName = "revive_ring";
			ui.reviveDot = W<UISprite>("Dot", menu);
			ui.reviveDot.spriteName = "revive_dot";
		}

		/// <summary>The pause panel: resume, quit, replay, the sound toggles (their "On" marks) and the leaderboard.</summary>
		static void BuildPause(InGameUI ui, GameObject hud) {
			ui.pausePanel = Scenes.Obj("PausePanel", hud, false);
			GameObject panel = ui.pausePanel;
			// Resume calls the same Pause handler as the top bar's pause button.
			Button("Resume", panel, ui.Pause);
			Button("Quit", panel, ui.GoToMainMenu);
			Button("Replay", panel, ui.ReplayLevel);
			UIButton music = Button("Music", panel, ui.ToggleMusic);
			// Each sound toggle's "On" mark starts with the "toggle_on" sprite.
			ui.toggleMusic = W<UISprite>("On", music.gameObject);
			ui.toggleMusic.spriteName = "toggle_on";
			UIButton sfx = Button("SFX", panel, ui.ToggleSFX);
			ui.toggleSFX = W<UISprite>("On", sfx.gameObject);
			ui.toggleSFX.spriteName = "toggle_on";
			Button("Leaderboard", panel, ui.onLeaderboardButtonClick);
		}

		static void BuildEnd(InGameUI ui, GameObject hud) {
			// The win and lose screens start hidden under "EndSequence", each a single label.
			ui.endSequence = Scenes.Obj("EndSequence", hud);
			EndSequence end = Scenes.Add<EndSequence>(ui.endSequence);
			end.completeWinScreen = Scenes.Obj("WinScreen", ui.endSequence, false);
			Scenes.Add<UILabel>(end.completeWinScreen, l => l.text = "Victory!");
			end.completeLoseScreen = Scenes.Obj("LoseScreen", ui.endSequence, false);
			Scenes.Add<UILabel>(end.completeLoseScreen, l => l.text = "Defeat");
		}
	}
}
