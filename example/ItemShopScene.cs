// The item shop's part of the map scene, as a table: "ItemShopPanel" under the UI camera with the
// ItemShopGUI, its five tabs, the row template its list is cloned from, the heroes panel and hero
// list, the guide book, the confirm panel, the alert arrows, the slide locators and the real-money
// store's page. The shop starts at the open locator and ItemShopGUI.Start moves it to the closed one.
using UnityEngine;

namespace Example {

	public static class ItemShopScene {

		/// <summary>Height of a collapsed row (the rows step down by it).</summary>
		const int RowHeight = 100;

		/// <summary>Makes "ItemShopPanel" under the map scene's "UI Root (2D)/Camera" object.</summary>
		public static void Build(GameObject camera) {
			GameObject panel = Scenes.Obj("ItemShopPanel", camera);
			ItemShopGUI gui = Scenes.Add<ItemShopGUI>(panel);

			// Where the shop sits open, and shut with only its tabs showing.
			gui.locatorOpenPosition = Widget("LocatorOpenPosition", camera, Vector3.zero).gameObject;
			gui.locatorClosedPosition = Widget("LocatorClosedPosition", camera, new Vector3(0, -800, 0)).gameObject;

			GameObject confirmPanel = Scenes.Obj("ConfirmPanel", panel, false);
			Scenes.Add<ItemShopConfirmPanelGUI>(confirmPanel, c => {
				c.titleLabel = Label("TitleLabel", confirmPanel);
				c.messageLabel = Label("MessageLabel", confirmPanel);
			});
			gui.confirmPanel = confirmPanel;

			BuildTabs(gui, panel);

			GameObject background = Scenes.Obj("BackgroundPanel", panel);
			gui.backgroundPanel = background;
			Scenes.Sprite("ItemShopBgYellow", background, "shop_bg_yellow", 640, 900);
			GameObject threeInOne = Scenes.Obj("ThreeInOnePage", background);
			gui.threeInOnePage = threeInOne;
			gui.parchmentShort = Scenes.Sprite("ParchmentShort", threeInOne, "shop_parchment_short", 600, 560).gameObject;
			gui.parchmentFull = Scenes.Sprite("ParchmentFull", threeInOne, "shop_parchment_full", 600, 760).gameObject;
			BuildHeroPanel(gui, threeInOne);
			BuildGuideBook(gui, background);

			BuildScrollView(gui, panel);

			gui.alertArrowUp = AlertArrow("AlertArrowUp", panel, true, new Vector3(0, 330, 0));
			gui.alertArrowDown = AlertArrow("AlertArrowDown", panel, false, new Vector3(0, -390, 0));

			gui.slidingCoverPanel = Scenes.Obj("SlidingCoverPanel", panel, false);
			Scenes.Add<BoxCollider>(gui.slidingCoverPanel, b => b.size = new Vector3(640, 900, 1));
			gui.continueToMapButton = Button("ContinueToMapButton", panel, new Vector3(0, -420, 0), "btn_continue_to_map", false);
			Label("Label", gui.continueToMapButton, "Continue");
			Scenes.Add<UIButton>(gui.continueToMapButton, b => b.onClick.Add(new EventDelegate(() => HQ.center.uiManager.onShopCloseClickHandlerThatAlwaysClosesShop())));

			RealMoneyStoreScene.Build(panel);
			gui.rmShopPage = panel.transform.Find("RMStorePage").gameObject;
		}

		/// <summary>
		/// The five tabs on top of the shop, in ItemShopGUI's order: towers, powers, heroes, store,
		/// guide. Each is a button sprite with an icon, a label, a lock, an alert dot and the raised
		/// tab's back plate; the guide tab also has the close icon it shows while the shop is open.
		/// </summary>
		static void BuildTabs(ItemShopGUI gui, GameObject panel) {
			GameObject tabsPanel = Scenes.Obj("TabsPanel", panel);
			tabsPanel.transform.localPosition = new Vector3(0, 420, 0);
			gui.tabsPanel = tabsPanel;
			gui.floorsButton = Tab("FloorsButton", tabsPanel, -240, "nav_towers", "Towers");
			gui.powersButton = Tab("PowersButton", tabsPanel, -120, "nav_powers", "Powers");
			gui.statsButton = Tab("StatsButton", tabsPanel, 0, "nav_hero_knight", "Heroes");
			gui.rmStoreButton = Tab("RmStoreButton", tabsPanel, 120, "nav_shop", "Shop");
			gui.guideBookButton = Tab("GuideBookButton", tabsPanel, 240, "nav_guide", "Guide");
			Scenes.Sprite("CloseIconSprite", gui.guideBookButton, "nav_close", active: false);
			gui.tabLabelBg = Scenes.Sprite("TabLabelBg", panel, "shop_title_bg", 300, 60, new Vector3(0, 360, 0));
			gui.tabLabel = Label("TabLabel", gui.tabLabelBg.gameObject);
		}

		static GameObject Tab(string name, GameObject parent, float x, string icon, string label) {
			GameObject tab = Scenes.Sprite(name, parent, "nav_btn", 110, 90, new Vector3(x, 0, 0)).gameObject;
			Scenes.Add<BoxCollider>(tab, b => b.size = new Vector3(110, 90, 1));
			Scenes.Sprite("IconSprite", tab, icon, 60, 60);
			Label("Label", tab, label);
			Scenes.Sprite("Lock", tab, "nav_lock", 30, 30, active: false);
			Scenes.Sprite("AlertSprite", tab, "alert_dot", 20, 20, active: false);
			GameObject closeBg = Scenes.Sprite("CloseBg", tab, "nav_tab_back", 110, 40).gameObject;
			Scenes.Sprite("BackArrow", closeBg, "nav_tab_arrow", 20, 20, active: false);
			return tab;
		}

		/// <summary>The heroes tab's panel: the selected hero's name and description, and the hero list.</summary>
		static void BuildHeroPanel(ItemShopGUI gui, GameObject parent) {
			GameObject heroPanel = Scenes.Obj("HeroPanel", parent);
			heroPanel.transform.localPosition = new Vector3(0, 260, 0);
			gui.heroPanel = heroPanel;
			gui.heroSelector = Scenes.Sprite("HeroSelector", heroPanel, "hero_selector").gameObject;
			gui.heroNameLabel = Label("HeroNameLabel", heroPanel);
			gui.heroDescLabel = Label("HeroDescLabel", heroPanel);

			// The shop's hidden link to its hero list, as the scene keeps it.
			gui.heroList = HeroList(heroPanel, new Vector3(-240, -40, 0));
		}

		/// <summary>A hero list ("ScrollViewHeroes") with its item template at the given place.</summary>
		public static HeroList HeroList(GameObject parent, Vector3 firstItem) {
			GameObject list = Scenes.Obj("ScrollViewHeroes", parent);
			GameObject item = Scenes.Sprite("HeroItem1", list, "hero_item_bg", 110, 110, firstItem).gameObject;
			Scenes.Add<BoxCollider>(item, b => b.size = new Vector3(110, 110, 1));
			Scenes.Add<SelectableItemGUI>(item);
			Scenes.Sprite("IconSprite", item, "", 90, 90);
			Label("NameLabel", item);
			Scenes.Sprite("Lock", item, "hero_lock", 30, 30, active: false);
			Scenes.Sprite("SelectedSprite", item, "hero_selected", 110, 110, active: false);
			Scenes.Sprite("AlertSprite", item, "alert_dot", 20, 20, active: false);
			return Scenes.Add<HeroList>(list, h => h.heroItemTemplate = item);
		}

		/// <summary>The guide tab's page: the guide book, with its enemy, floor and power matrices below.</summary>
		static void BuildGuideBook(ItemShopGUI gui, GameObject parent) {
			GameObject page = Scenes.Obj("GuideBookPage", parent);
			gui.guideBookPage = page;
			GameObject bookObject = Scenes.Obj("GuideBookInStore", page);
			gui.guideBookInStore = bookObject;
			GuideBook book = Scenes.Add<GuideBook>(bookObject, b => {
				b.titleLabel = Label("TitleLabel", bookObject, "", new Vector3(0, 250, 0));
				b.iconSprite = Scenes.Sprite("IconSprite", bookObject, "", 120, 120, new Vector3(-200, 150, 0));
				b.descLabel = Label("DescLabel", bookObject, "", new Vector3(60, 150, 0));
				b.statsLabel = Label("StatsLabel", bookObject, "", new Vector3(60, 40, 0));
			});

			GameObject bottom = Scenes.Obj("GuideBookBottom", bookObject);
			bottom.transform.localPosition = new Vector3(0, -120, 0);
			GameObject element = Scenes.Sprite("Element", bottom, "guide_element_bg", 80, 80, new Vector3(-180, -60, 0), false).gameObject;
			Scenes.Add<BoxCollider>(element, b => b.size = new Vector3(80, 80, 1));
			Scenes.Add<UIButton>(element);
			Scenes.Sprite("IconSprite", element, "", 60, 60);
			Label("Label", element);
			Scenes.Add<GuideBookBottom>(bottom, b => {
				b.guideBook = book;
				b.elementTemplate = element;
				b.matrixTabs = new[] {
					MatrixTab("EnemiesTab", bottom, -150, "Enemies"),
					MatrixTab("FloorsTab", bottom, 0, "Floors"),
					MatrixTab("PowersTab", bottom, 150, "Powers"),
				};
			});
		}

		static GameObject MatrixTab(string name, GameObject parent, float x, string label) {
			GameObject tab = Scenes.Sprite(name, parent, "guide_tab", 140, 50, new Vector3(x, 20, 0)).gameObject;
			Scenes.Add<BoxCollider>(tab, b => b.size = new Vector3(140, 50, 1));
			Label("Label", tab, label);
			Scenes.Sprite("SelectedSprite", tab, "guide_tab_selected", 140, 50, active: false);
			return tab;
		}

		/// <summary>
		/// The list: a clipped scroll view (a direct child of the shop, as the rows' upgrade bars find
		/// the shop four parents up) holding the first row, which fillShop fills and clones.
		/// </summary>
		static void BuildScrollView(ItemShopGUI gui, GameObject panel) {
			GameObject scrollView = Scenes.Obj("ScrollView", panel);
			scrollView.transform.localPosition = new Vector3(0, -40, 0);
			Scenes.Add<UIPanel>(scrollView, p => {
				p.topAnchor.relative = 0.62f;
				p.bottomAnchor.relative = 0.05f;
			});
			Scenes.Add<UIScrollView>(scrollView);
			gui.scrollView = scrollView;
			// The clipped area the rows show in.
			Widget("ClipArea", scrollView, Vector3.zero, 600, 620);
			Widget("BottomHolder", scrollView, new Vector3(0, -330, 0), 600, 40);
			gui.templateItem = BuildRow(scrollView);
		}

		/// <summary>The first row (the template): icon, name, level bar, description, stats, price and the buy button with its upgrade bar.</summary>
		static GameObject BuildRow(GameObject scrollView) {
			GameObject row = Scenes.Obj("ItemButton1", scrollView);
			row.transform.localPosition = new Vector3(0, 250, 0);
			Scenes.Add<UIWidget>(row, w => {
				w.width = 560;
				w.height = RowHeight;
			});
			Scenes.Add<BoxCollider>(row, b => b.size = new Vector3(560, RowHeight, 1));
			Scenes.Add<UIButton>(row);
			Scenes.Add<UIDragScrollView>(row);
			ItemShopButtonGUI itemGUI = Scenes.Add<ItemShopButtonGUI>(row);

			itemGUI.itemIcon = Scenes.Sprite("ItemIcon", row, "", 80, 80, new Vector3(-220, 0, 0));
			Scenes.Sprite("UnknownSprite", itemGUI.itemIcon.gameObject, "item_unknown", 80, 80, active: false);
			itemGUI.itemIconGray = Scenes.Sprite("ItemIconGray", row, "", 80, 80, new Vector3(-220, 0, 0), false);
			itemGUI.nameLabel = Label("NameLabel", row, "", new Vector3(-60, 25, 0));
			// The price and its coin sit where "Unlocks at island N" shows for a locked item.
			itemGUI.lockedLabel = Label("LockedLabel", row, "", new Vector3(180, 0, 0), false);
			itemGUI.priceLabel = Label("PriceLabel", row, "", new Vector3(190, 30, 0));
			itemGUI.goldIcon = Scenes.Sprite("GoldIcon", row, "icon_coin", 24, 24, new Vector3(140, 30, 0));
			itemGUI.descLabel = Label("DescLabel", row, "", new Vector3(-60, -60, 0), false);
			Label("HintNextLevelLabel", row, "", new Vector3(-60, -90, 0), false);
			Scenes.Sprite("AlertSprite", row, "alert_dot", 20, 20, new Vector3(-260, 40, 0), false);
			Scenes.Sprite("BottomLine", row, "item_line", 560, 4, new Vector3(0, -50, 0));
			// A tap on the row (its "DescButton" area) opens or closes the description; the arrow
			// at the bottom line shows while it is closed.
			GameObject descButton = Widget("DescButton", row, Vector3.zero, 560, RowHeight).gameObject;
			Scenes.Add<BoxCollider>(descButton, b => b.size = new Vector3(560, RowHeight, 1));
			itemGUI.descButton = Scenes.Sprite("DescArrow", row, "item_arrow_down", 40, 40, new Vector3(240, -30, 0));

			GameObject levelBar = Scenes.Obj("LevelBar", row);
			levelBar.transform.localPosition = new Vector3(-60, -10, 0);
			for (int i = 0; i < 5; i++) {
				GameObject segment = Scenes.Sprite("Level" + (i + 1), levelBar, i == 0 ? "progres_bar_left" : "progres_bar_middle", 30, 10, new Vector3(i * 30, 0, 0)).gameObject;
				Scenes.Sprite("Overlay", segment, i == 0 ? "progres_bar_left_yellow" : "progres_bar_middle_yellow", 30, 10, active: false);
			}
			itemGUI.levelBar = levelBar;
			itemGUI.shortUpgradeBarCover = Scenes.Sprite("ShortUpgradeBarCover", row, "progres_bar_cover", 150, 10, new Vector3(0, -10, 0), false);
			itemGUI.shortUpgradeBarAmount = Scenes.Sprite("ShortUpgradeBarAmount", row, "progres_bar_amount", 150, 10, new Vector3(0, -10, 0));

			// The buy button is a direct child of the row (the shop's buy handler finds the row as its parent).
			GameObject buy = Scenes.Sprite("BuyButton", row, "shop_btn_green", 140, 60, new Vector3(180, 0, 0), false).gameObject;
			Scenes.Add<BoxCollider>(buy, b => b.size = new Vector3(140, 60, 1));
			itemGUI.buyButton = Scenes.Add<UIButton>(buy);
			Scenes.Add<ItemShopBuyButtonGUI>(buy);
			Label("Label", buy, "UPGRADE", new Vector3(0, 15, 0));
			Scenes.Sprite("GemIcon", buy, "icon_gem", 24, 24, new Vector3(-40, 45, 0), false);
			GameObject upgradeBar = Scenes.Sprite("UpgradeBar", buy, "upgrade_bar_fill", 140, 16, new Vector3(0, -40, 0), false).gameObject;
			itemGUI.upgradeBarGUI = Scenes.Add<ItemShopUpgradeBarGUI>(upgradeBar);
			Label("RushLabel", upgradeBar, "SKIP", new Vector3(0, 55, 0), false);
			Label("RushPriceLabel", upgradeBar, "", new Vector3(10, 28, 0), false);
			Scenes.Sprite("RushGoldIcon", upgradeBar, "icon_coin", 24, 24, new Vector3(-40, 28, 0));
			GameObject timerBg = Scenes.Sprite("TimerBg", upgradeBar, "timer_bg", 100, 24, new Vector3(0, -20, 0)).gameObject;
			Label("TimerLabel", timerBg);

			itemGUI.statWidgets = new ItemShopStatsWidget[3];
			for (int i = 0; i < 3; i++) {
				GameObject stat = Widget("Stat" + (i + 1), row, new Vector3(-150 + i * 120, -120, 0), 110, 50).gameObject;
				stat.SetActive(false);
				itemGUI.statWidgets[i] = Scenes.Add<ItemShopStatsWidget>(stat, s => {
					s.statNameLabel = Label("StatNameLabel", stat, "", new Vector3(0, 15, 0));
					s.statValue1Label = Label("StatValue1Label", stat, "", new Vector3(-30, -10, 0));
					s.arrowLabel = Label("ArrowLabel", stat, ">", new Vector3(0, -10, 0));
					s.statValue2Label = Label("StatValue2Label", stat, "", new Vector3(30, -10, 0));
				});
			}
			itemGUI.blinkSprite = Scenes.Sprite("BlinkSprite", row, "item_blink", 560, RowHeight, active: false);
			return row;
		}

		static GameObject AlertArrow(string name, GameObject parent, bool pointsUp, Vector3 position) {
			GameObject go = Scenes.Obj(name, parent);
			go.transform.localPosition = position;
			GameObject arrow = Scenes.Sprite("Arrow", go, pointsUp ? "alert_arrow_up" : "alert_arrow_down", 40, 40, active: false).gameObject;
			Scenes.Add<ItemShopAlertArrow>(go, a => {
				a.pointsUp = pointsUp;
				a.arrow = arrow;
			});
			return go;
		}

		static UIWidget Widget(string name, GameObject parent, Vector3 position, int width = 100, int height = 100) {
			GameObject go = Scenes.Obj(name, parent);
			go.transform.localPosition = position;
			return Scenes.Add<UIWidget>(go, w => {
				w.width = width;
				w.height = height;
			});
		}

		static UILabel Label(string name, GameObject parent, string text = "", Vector3 position = default(Vector3), bool active = true) {
			GameObject go = Scenes.Obj(name, parent, active);
			go.transform.localPosition = position;
			return Scenes.Add<UILabel>(go, l => {
				l.text = text;
				l.color = Color.black;
				l.width = 200;
				l.height = 24;
			});
		}

		static GameObject Button(string name, GameObject parent, Vector3 position, string spriteName, bool active = true) {
			GameObject go = Scenes.Sprite(name, parent, spriteName, 200, 60, position, active).gameObject;
			Scenes.Add<BoxCollider>(go, b => b.size = new Vector3(200, 60, 1));
			return go;
		}
	}
}
