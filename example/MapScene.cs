// The world map scene "map", as a table: "UI Root (2D)" with the UIManager, the UI camera with the
// map panel (the map and its islands from MapSheet.xml, their banners, the map segments, the cover
// clouds, the zeppelin), the sky and the parallax clouds, the top bar's buttons, the announcement
// panels, the item shop, the pre-battle popup, the battle screen, the tutorial panel and the
// popups, with the button wiring the handlers expect.
using System;
using UnityEngine;

namespace Example {

	public static class MapScene {

		/// <summary>The islands in map order, as MapSheet.xml names them.</summary>
		static readonly string[] Islands = {
			"playerBase", "Island_2", "Island_3", "Island_4", "Island_5", "Island_6", "Island_7", "Island_8", "Island_9",
			"Island_10", "Island_11", "Island_12", "Island_13", "Island_14", "Island_15", "Island_16", "Island_17", "Island_18",
		};

		/// <summary>The map segments: the island that unlocks each, and its first and last island.</summary>
		static readonly (string name, int unlockIsland, int firstIsland, int lastIsland)[] Segments = {
			("Segment1", 0, 0, 4),
			("Segment2", 4, 5, 8),
			("Segment3", 8, 9, 12),
			("Segment4", 12, 13, 17),
		};

		/// <summary>Height between one island and the next on the map.</summary>
		const float IslandStep = 300f;
		const float FirstIslandY = -300f;

		public static void Register() {
			Engine.RegisterScene("map", Build);
		}

		static float IslandY(int index) {
			return FirstIslandY + index * IslandStep;
		}

		static UILabel Label(string name, GameObject parent, string text = "", Vector3 position = default(Vector3), bool active = true) {
			GameObject go = Scenes.Obj(name, parent, active);
			go.transform.localPosition = position;
			return Scenes.Add<UILabel>(go, l => {
				l.text = text;
				l.width = 300;
				l.height = 40;
			});
		}

		/// <summary>A button whose tap runs the handler (the inspector's On Click list).</summary>
		static UIButton Button(string name, GameObject parent, EventDelegate.Callback onClick, string spriteName = "", Vector3 position = default(Vector3), bool active = true) {
			GameObject go = Scenes.Sprite(name, parent, spriteName, 120, 60, position, active).gameObject;
			Scenes.Add<BoxCollider>(go, b => b.size = new Vector3(120, 60, 1));
			return Scenes.Add<UIButton>(go, b => {
				if (onClick != null) {
					b.onClick.Add(new EventDelegate(onClick));
				}
			});
		}

		static UIManager ui {
			get { return HQ.center.uiManager; }
		}

		static void Build() {
			GameObject root = Scenes.Obj("UI Root (2D)");
			Scenes.Add<UIRoot>(root);
			Scenes.Add<UIPanel>(root);
			UIManager manager = Scenes.Add<UIManager>(root);

			GameObject camera = Scenes.Obj("Camera", root);
			camera.tag = "MainCamera";
			Scenes.Add<Camera>(camera);
			Scenes.Add<MapUI>(camera);
			manager.uiCamera = camera;
			Scenes.Sprite("ScreenBounds", camera, "", Screen.width, Screen.height);

			GameObject anchor = Scenes.Obj("Anchor", camera);
			manager.anchor = anchor;
			BuildSky(manager, anchor);
			manager.lowClouds = BuildMapClouds("LowClouds", anchor, 50f);
			BuildMapPanel(manager, anchor);
			manager.highClouds = BuildMapClouds("HighClouds", anchor, -50f);

			BuildTopBar(manager, camera);
			BuildAnnouncements(camera);
			ItemShopScene.Build(camera);
			manager.itemShop = camera.transform.Find("ItemShopPanel").gameObject;
			BuildPrePreBattlePopup(manager, camera);
			BuildBattleScreen(manager, camera);
			BuildPanels(manager, camera);
			BuildTutorialPanel(manager, camera);
			manager.map.GetComponent<Map>().tutorialPanel = manager.mapTutorialPanel;
			manager.itemShop.GetComponent<ItemShopGUI>().bubbleMap = manager.mapTutorialPanel.princessBubble.GetComponent<PrincessBubbleMap>();
		}

		/// <summary>The sky behind the map, far away, with the cloud manager's swaying clouds.</summary>
		static void BuildSky(UIManager manager, GameObject anchor) {
			GameObject sky = Scenes.Obj("SkyPanel", anchor);
			manager.skyPanel = sky;
			Scenes.Sprite("skyBg", sky, "sky_bg", Screen.width, Screen.height, new Vector3(0, 0, 100));

			GameObject clouds = Scenes.Obj("CloudManager", sky);
			GameObject templates = Scenes.Obj("CloudTemplates", sky, false);
			Scenes.Add<CloudManager>(clouds, c => c.prefabs = new[] {
				Scenes.Sprite("SkyCloud1", templates, "sky_cloud_1").gameObject,
				Scenes.Sprite("SkyCloud2", templates, "sky_cloud_2").gameObject,
			});
		}

		/// <summary>A layer of drifting map clouds at a depth: behind the map (z above 0) or in front.</summary>
		static GameObject BuildMapClouds(string name, GameObject anchor, float z) {
			GameObject layer = Scenes.Obj(name, anchor);
			for (int i = 0; i < 3; i++) {
				UISprite cloud = Scenes.Sprite(name + "Cloud" + (i + 1), layer, "map_cloud_" + (i + 1), 200, 100, new Vector3(-300 + i * 300, 200 - i * 200, z));
				Scenes.Add<MapCloud>(cloud.gameObject);
			}
			return layer;
		}

		/// <summary>
		/// The map panel: the scrolled panel with the map (islands, banners, segments, cover clouds,
		/// tutorial arrows, markers), the zeppelin and the dark screen.
		/// </summary>
		static void BuildMapPanel(UIManager manager, GameObject anchor) {
			GameObject panel = Scenes.Obj("MapPanel", anchor);
			Scenes.Add<UIPanel>(panel);
			Scenes.Add<UIScrollView>(panel);
			UIScrollMap scrollMap = Scenes.Add<UIScrollMap>(panel);
			manager.mapScrollPanel = panel;

			GameObject mapObject = Scenes.Obj("map", panel);
			manager.map = mapObject;
			Map map = Scenes.Add<Map>(mapObject, m => {
				m.minParalaxLowClouds = 0.2f;
				m.maxParalaxLowClouds = 0.6f;
				m.maxParalaxHighClouds = 1.2f;
				m.minSpeedLowClouds = 10f;
				m.maxSpeedLowClouds = 20f;
				m.minSpeedHighClouds = 20f;
				m.maxSpeedHighClouds = 40f;
				m.cloudWrapXFactor = 0.6f;
				m.cloudWrapYFactor = 0.6f;
			});

			GameObject numbers = Scenes.Obj("IslandNumbers", mapObject);
			Scenes.Sprite("BannerGlow", numbers, "banner_glow", 80, 80, active: false);
			map.bannerTemplate = Scenes.Sprite("BannerTemplate", numbers, "banner_enemy", 40, 50, active: false).gameObject;

			MapIsland[] islands = new MapIsland[Islands.Length];
			for (int i = 0; i < Islands.Length; i++) {
				islands[i] = BuildIsland(Islands[i], i, mapObject, numbers);
			}
			map.lastIslandOnMap = islands[Islands.Length - 1];

			foreach (var segment in Segments) {
				float bottom = IslandY(segment.firstIsland) - IslandStep / 2f;
				float top = IslandY(segment.lastIsland) + IslandStep / 2f;
				GameObject go = Scenes.Obj(segment.name, mapObject);
				go.transform.localPosition = new Vector3(0, (bottom + top) / 2f, 0);
				Scenes.Add<UIWidget>(go, w => {
					w.width = 900;
					w.height = (int)(top - bottom);
				});
				Scenes.Add<BoxCollider>(go, b => b.size = new Vector3(900, top - bottom, 1));
				Scenes.Add<MapScrollLimiter>(go, s => s.unlocksAfterIsland = islands[segment.unlockIsland].gameObject);
				map.scrollLimiters.Add(go);
			}

			map.staticCoverClouds = Scenes.Sprite("StaticCoverClouds", mapObject, "cover_clouds", 1200, 600);
			Scenes.Add<CoverClouds>(map.staticCoverClouds.gameObject);
			Scenes.Sprite("StaticCoverBlank", map.staticCoverClouds.gameObject, "cover_blank", 1200, 3000, active: false);
			map.movingCoverClouds = Scenes.Sprite("MovingCoverClouds", mapObject, "cover_clouds", 1200, 600, active: false);

			map.nextIslandRaysMarker = Scenes.Sprite("NextIslandRays", mapObject, "next_island_rays", 200, 200, active: false).gameObject;
			map.islandTapTutorialArrow = Scenes.Sprite("IslandTapTutorialArrow", mapObject, "tut_arrow", 60, 60, active: false).gameObject;
			map.shopOpenTutorialArrow = Scenes.Sprite("ShopOpenTutorialArrow", mapObject, "tut_arrow", 60, 60, active: false).gameObject;
			map.moreKingdomsToComeLabel = Label("MoreKingdomsToComeLabel", mapObject, "More kingdoms to come!", new Vector3(0, IslandY(Islands.Length), 0));
			scrollMap.marker = Scenes.Sprite("LocatorMarker", mapObject, "locator_marker", 60, 60, active: false).gameObject;

			map.cameraTarget = Scenes.Obj("CameraTarget", anchor);

			GameObject zeppelin = Scenes.Sprite("Zeppelin", panel, "zeppelin", 120, 80).gameObject;
			Scenes.Add<Zeppelin>(zeppelin);
			map.zeppelin = zeppelin;

			Scenes.Sprite("DarkScreen", panel, "dark_screen", Screen.width, Screen.height);
		}

		/// <summary>An island, named as its Location, with its banner under IslandNumbers.</summary>
		static MapIsland BuildIsland(string name, int index, GameObject mapObject, GameObject numbers) {
			Vector3 position = new Vector3(index % 2 == 0 ? -250 : 250, IslandY(index), 0);
			GameObject go = Scenes.Sprite(name, mapObject, "island_grass", 120, 100, position).gameObject;
			Scenes.Add<BoxCollider>(go, b => b.size = new Vector3(120, 100, 1));

			UISprite banner = Scenes.Sprite(name + "Banner", numbers, "banner_enemy", 40, 50, position + new Vector3(60, 50, 0));
			return Scenes.Add<MapIsland>(go, island => {
				island.banner = banner.gameObject;
				island.bannerSprite = banner;
				island.bannerNumberLabel = Label("NumberLabel", banner.gameObject);
			});
		}

		/// <summary>
		/// The bars over the map: the nav bar with the coin and gem "+" buttons, settings and game
		/// services, the nav bar's back arrow, the zeppelin button with its blinking alert, the bottom
		/// tabs with the locked shop tab, the corner elements, and the main panel (header, king icon,
		/// win button), which the battle screen hides apart from the bars.
		/// </summary>
		static void BuildTopBar(UIManager manager, GameObject camera) {
			GameObject main = Scenes.Obj("MainPanel", camera);
			manager.mainPanel = main;
			manager.headerPanel = Scenes.Obj("HeaderPanel", main);
			manager.kingIcon = Scenes.Sprite("KingIcon", main, "king_icon").gameObject;
			manager.winButton = Button("WinButton", main, () => ui.onWinButtonClickHandler()).gameObject;

			GameObject navBar = Scenes.Obj("NavBar", camera);
			manager.navBar = navBar;
			Button("CoinPlusButton", navBar, () => ui.onCoinPlusButtonClickHandler(), "topbar_btn_plus", new Vector3(-300, 350, 0));
			Button("GemPlusButton", navBar, () => ui.onGemPlusButtonClickHandler(), "topbar_btn_plus", new Vector3(-100, 350, 0));
			manager.settingsButton = Button("SettingsButton", navBar, () => ui.onSettingsButtonClickHandler(), "topbar_btn_settings", new Vector3(450, 350, 0)).gameObject;
			manager.gameServicesButton = Button("GameServicesButton", navBar, () => ui.onGameServicesClickHandler(), "", new Vector3(350, 350, 0)).gameObject;
			Button("GameCenterButton", navBar, () => ui.onAppleGameCenterClickHandler(), "topbar_btn_gamecenter", new Vector3(250, 350, 0));

			GameObject navBarBack = Scenes.Obj("NavBarBack", camera, false);
			Scenes.Sprite("BackArrow", navBarBack, "nav_back_arrow", 80, 60, new Vector3(-450, 350, 0));
			manager.navBarBack = navBarBack;

			GameObject zeppelinButton = Button("ZeppelinButton", camera, () => ui.onZeppelinButtonClickHandler(), "btn_zeppelin", new Vector3(450, -300, 0)).gameObject;
			Scenes.Sprite("AlertSprite", zeppelinButton, "alert_blink", 30, 30, new Vector3(40, 20, 0), false);
			manager.zeppelinButton = zeppelinButton;

			GameObject tabs = Scenes.Obj("MenuBottomMainTabs", camera);
			manager.menuBottomMainTabs = tabs;
			Button("LockedShopTab", tabs, () => ui.lockedShopTabButtonClickHandler(), "nav_locked", new Vector3(0, -350, 0));

			manager.cornerElements = Scenes.Obj("CornerElements", camera);
		}

		/// <summary>
		/// The sliding announcement panel (its label, buttons and tap-to-focus hint, hidden until
		/// announcements come) and the modal announcement with its item icon.
		/// </summary>
		static void BuildAnnouncements(GameObject camera) {
			GameObject panel = Scenes.Obj("AnnouncementPanel", camera, false);
			panel.transform.localPosition = new Vector3(0, 250, 0);
			UILabel text = Label("AnnouncementLabel", Scenes.Obj("ScrollView", panel));
			text.width = 600;
			Scenes.Add<UIAnnouncement>(panel, a => {
				a.prevButton = Button("PrevButton", panel, () => a.onPrev(), "btn_prev", new Vector3(-350, 0, 0));
				a.nextButton = Button("NextButton", panel, () => a.onNext(), "btn_next", new Vector3(350, 0, 0));
				a.closeButton = Button("CloseButton", panel, () => a.onClose(), "btn_close", new Vector3(420, 40, 0));
				a.panelButton = Button("BkgButton", panel, () => a.onPanelTap(), "announcement_bg");
				a.tapToFocusLabel = Label("TapToFocusLabel", panel, "Tap to see where", new Vector3(0, -40, 0));
			});

			GameObject modal = Scenes.Obj("ModalAnnouncementPanel", camera, false);
			Scenes.Add<UIModalAnnouncement>(modal, m => {
				m.textLabel = Label("TextLabel", modal);
				m.closeButton = Button("CloseButton", modal, () => m.onClose(), "btn_close", new Vector3(250, 150, 0));
			});
			Scenes.Sprite("ShopItemSprite", modal, "", 100, 100, new Vector3(0, 80, 0));
		}

		/// <summary>
		/// The popup a tapped island opens: its number, holder, strongest enemy and dragon; the battle,
		/// close and guide buttons (the enemy's button opens the guide book on that enemy).
		/// </summary>
		static void BuildPrePreBattlePopup(UIManager manager, GameObject camera) {
			GameObject popup = Scenes.Obj("PrePreBattlePopup", camera);
			manager.prePreBattlePopup = Scenes.Add<PrePreBattlePopup>(popup, p => {
				p.titleLabel = Label("TitleLabel", popup, "", new Vector3(0, 150, 0));
				p.statusLabel = Label("StatusLabel", popup, "", new Vector3(0, 80, 0));
				p.dragonLabel = Label("DragonLabel", popup, "", new Vector3(0, 20, 0));
				UIButton enemy = Button("EnemyButton", popup, null, "enemy_icon", new Vector3(0, -40, 0));
				enemy.onClick.Add(new EventDelegate(() => ui.itemShopGUI.openGuideBookFromPreBattleOnEnemy(enemy)));
				p.enemyButton = enemy;
				p.enemyLabel = Label("EnemyLabel", enemy.gameObject);
				Button("BattleButton", popup, () => p.onBattleClickHandler(), "btn_battle", new Vector3(0, -120, 0));
				Button("CloseButton", popup, () => p.onCloseClickHandler(), "btn_close", new Vector3(250, 150, 0));
				Button("GuideButton", popup, () => ui.itemShopGUI.openGuideBookFromPreBattleOnBottom(), "btn_guide", new Vector3(-250, -120, 0));
			});
		}

		/// <summary>
		/// The battle screen (hero list, floor and power lists, the battle, back, upgrades and guide
		/// buttons) and the battle loading screen.
		/// </summary>
		static void BuildBattleScreen(UIManager manager, GameObject camera) {
			GameObject screen = Scenes.Obj("BattleScreen", camera);
			manager.battleScreen = screen;
			Scenes.Add<BattleScreenGUI>(screen, b => {
				b.scrollViewHeroes = ItemShopScene.HeroList(screen, new Vector3(-240, 200, 0)).gameObject;
				b.floorSelectionTutorialArrow = Scenes.Sprite("FloorSelectionTutorialArrow", screen, "tut_arrow", 60, 60, active: false).gameObject;
				b.floorRows = new GameObject[5];
				for (int i = 0; i < b.floorRows.Length; i++) {
					b.floorRows[i] = Scenes.Sprite("FloorRow" + (i + 1), screen, "floor_row_bg", 300, 50, new Vector3(-200, 100 - 60 * i, 0)).gameObject;
					Label("NameLabel", b.floorRows[i]);
					Scenes.Sprite("SelectedSprite", b.floorRows[i], "floor_selected", 40, 40, new Vector3(130, 0, 0));
				}
				b.powersLabel = Label("PowersLabel", screen, "", new Vector3(200, 0, 0));
			});
			manager.battleButton = Button("BattleButton", screen, () => ui.onBattleClickHandler(), "btn_battle", new Vector3(350, -300, 0));
			Button("BackButton", screen, () => ui.onBackClickHandler(), "btn_back", new Vector3(-350, -300, 0));
			Button("UpgradesButton", screen, () => ui.onUpgradesClickHandler(), "btn_upgrades", new Vector3(0, -300, 0));
			Button("GuideButton", screen, () => ui.itemShopGUI.openGuideBookFromBS(), "btn_guide", new Vector3(-150, -300, 0));

			GameObject loading = Scenes.Obj("BattleLoadingScreen", camera);
			Scenes.Sprite("Background", loading, "loading_bg", Screen.width, Screen.height);
			Label("Label", loading, "Loading battle...");
			manager.battleLoadingScreen = loading;
		}

		/// <summary>The Google Play and Game Center panels, the daily reward, the rate-us popup, the credits.</summary>
		static void BuildPanels(UIManager manager, GameObject camera) {
			GameObject gpgs = Scenes.Obj("GPGSPanel", camera, false);
			GPGSPanel gpgsPanel = Scenes.Add<GPGSPanel>(gpgs);
			Label("TitleLabel", gpgs, "Google Play Games");
			Button("CloseButton", gpgs, () => gpgsPanel.closeClickHandler(), "btn_close", new Vector3(250, 150, 0));
			manager.GPGSPanel = gpgs;

			GameObject gameCenter = Scenes.Obj("GameCenterPanel", camera, false);
			Label("TitleLabel", gameCenter, "Sign in to Game Center to see your achievements");
			Button("CloseButton", gameCenter, () => gameCenter.SetActive(false), "btn_close", new Vector3(250, 150, 0));
			manager.gameCenterPanel = gameCenter;

			GameObject daily = Scenes.Obj("DailyReward", camera);
			Scenes.Add<DailyReward>(daily, d => {
				d.panel = Scenes.Obj("Panel", daily);
				Label("TitleLabel", d.panel, "Daily reward!", new Vector3(0, 100, 0));
				d.rewardLabel = Label("RewardLabel", d.panel);
				Button("CollectButton", d.panel, () => d.onCollectClickHandler(), "btn_collect", new Vector3(0, -100, 0));
			});

			GameObject rateUs = Scenes.Obj("RateUs", camera);
			Scenes.Add<RateUsGUI>(rateUs, r => {
				r.panel = Scenes.Obj("Panel", rateUs);
				r.rateUrl = "market://details";
				Label("TitleLabel", r.panel, "Enjoying the game? Rate us!", new Vector3(0, 100, 0));
				Button("RateNowButton", r.panel, () => r.onRateNowClickHandler(), "btn_rate", new Vector3(-100, -100, 0));
				Button("LaterButton", r.panel, () => r.onLaterClickHandler(), "btn_later", new Vector3(100, -100, 0));
				Button("CloseButton", r.panel, () => r.onCloseClickHandler(), "btn_close", new Vector3(250, 150, 0));
			});

			GameObject credits = Scenes.Obj("Credits", camera, false);
			Credits creditsPanel = Scenes.Add<Credits>(credits);
			Label("TitleLabel", credits, "CREDITS", new Vector3(0, 200, 0));
			Label("TextLabel", credits, "A tower-defence game\nDesign, code and art: the studio's team\nThanks for playing!");
			Button("CloseButton", credits, () => creditsPanel.Hide(), "btn_close", new Vector3(250, 250, 0));
			manager.credits = credits;
			manager.DarkBlockBackground = Scenes.Obj("DarkBlockBackground", camera, false);
		}

		/// <summary>The map's tutorial panel: the princess's bubble, the upgrade arrow and the wizard finger.</summary>
		static void BuildTutorialPanel(UIManager manager, GameObject camera) {
			GameObject panel = Scenes.Obj("MapTutorialPanel", camera);
			manager.mapTutorialPanel = Scenes.Add<MapTutorialPanel>(panel, t => {
				GameObject princess = Scenes.Obj("PrincessBubble", panel);
				Scenes.Add<PrincessBubbleMap>(princess, p => {
					p.bubble = Scenes.Sprite("Bubble", princess, "tut_bubble_princess", 400, 150, new Vector3(-200, -200, 0)).gameObject;
					p.textLabel = Label("Label", p.bubble);
				});
				t.princessBubble = princess;
				t.shopUpgradeTutorialArrow = Scenes.Sprite("ShopUpgradeTutorialArrow", panel, "tut_arrow", 60, 60, active: false).gameObject;
				t.mageUnlockSelectFinger = Scenes.Sprite("MageUnlockSelectFinger", panel, "tut_finger", 60, 60, active: false).gameObject;
			});
		}
	}
}
