// The real-money store's part of the scenes, as tables: the item shop's "RMStorePage" (the page the
// tabbed store docks in), the store prefab "Prefabs/RealMoneyShop" (tabs, the row template,
// balances, the confirm/result panel), the settings panel "Prefabs/SettingPanel" and the Facebook
// popup "Prefabs/ConnectToFB", with the button and tween wiring their handlers expect.
using System;
using UnityEngine;

namespace Example {

	public static class RealMoneyStoreScene {

		/// <summary>Makes "RMStorePage" inside the item shop panel: the store is put into it when opened with tabs.</summary>
		public static void Build(GameObject itemShopPanel) {
			Scenes.Add<UIWidget>(Scenes.Obj("RMStorePage", itemShopPanel));
		}

		/// <summary>Registers the store, the settings panel and the Facebook popup prefabs.</summary>
		public static void Register() {
			Engine.RegisterPrefab(RealMoneyShop.PrefabPath, BuildStore);
			Engine.RegisterPrefab("Prefabs/SettingPanel", BuildSettingPanel);
			Engine.RegisterPrefab("Prefabs/ConnectToFB", BuildConnectToFB);
		}

		static UILabel Label(string name, GameObject parent, string text = "", bool active = true) {
			return Scenes.Add<UILabel>(Scenes.Obj(name, parent, active), l => l.text = text);
		}

		static UISprite Sprite(string name, GameObject parent, string spriteName = "", bool active = true) {
			return Scenes.Add<UISprite>(Scenes.Obj(name, parent, active), s => s.spriteName = spriteName);
		}

		/// <summary>A button whose tap runs the handler (the inspector's On Click list).</summary>
		static GameObject Button(string name, GameObject parent, EventDelegate.Callback onClick = null, string spriteName = "", bool active = true) {
			GameObject go = Sprite(name, parent, spriteName, active).gameObject;
			Scenes.Add<UIButton>(go, b => {
				if (onClick != null) {
					b.onClick.Add(new EventDelegate(onClick));
				}
			});
			return go;
		}

		static GameObject BuildStore() {
			GameObject root = Scenes.Obj("_RealMoneyShop");
			Scenes.Add<UIPanel>(root);
			RealMoneyShopGUI gui = root.AddComponent<RealMoneyShopGUI>();

			// Balances and their "+" buttons.
			GameObject goldTotal = Sprite("goldTotal", root, "icon_coin").gameObject;
			Label("RMgoldLabel", goldTotal);
			Button("PlusButton", goldTotal, gui.onCoinPlusButtonClickHandler, "btn_plus");
			GameObject gemTotal = Sprite("gemTotal", root, "icon_gem").gameObject;
			Label("RMgemLabel", gemTotal);
			Button("PlusButton", gemTotal, gui.onGemsPlusButtonClickHandler, "btn_plus");

			// The tabs, on their own panel.
			GameObject switchShopPanel = Scenes.Obj("SwitchShopPanel", root);
			Scenes.Add<UIPanel>(switchShopPanel);
			gui.switchShopPanel = switchShopPanel;
			gui.shopTabs = new[] {
				Tab("HeroesTab", switchShopPanel, RealMoneyShopGUI.Tab.HERO, "HEROES", "nav_sub_rm_btn_01"),
				Tab("ExtrasTab", switchShopPanel, RealMoneyShopGUI.Tab.EXTRAS, "EXTRAS", "nav_sub_rm_btn_02"),
				Tab("CoinsTab", switchShopPanel, RealMoneyShopGUI.Tab.COINS, "COINS", "nav_sub_rm_btn_02"),
				Tab("GemsTab", switchShopPanel, RealMoneyShopGUI.Tab.GEMS, "GEMS", "nav_sub_rm_btn_01"),
				Tab("AllItemsTab", switchShopPanel, RealMoneyShopGUI.Tab.ALLITEMS, "ALL", "nav_sub_rm_btn_01"),
			};
			gui.bigShop = new[] { Sprite("BigShopBackground", root, "rm_shop_bg").gameObject };

			// The list slides in from below for the mini shop; the reverse slide's end removes the store.
			GameObject group = Scenes.Obj("GroupToMove", root);
			gui.tweenGroup = group;
			gui.tweenPosRM = Scenes.Add<TweenPosition>(group, t => {
				t.from = new Vector3(0, -630, 0);
				t.to = Vector3.zero;
				t.duration = 0.5f;
				t.enabled = false;
			});
			TweenPosition slide = gui.tweenPosRM;
			slide.onFinished.Add(new EventDelegate(() => {
				if (slide.amountPerDelta < 0) {
					gui.ClosingRMtabAfterSlideOut();
				} else {
					gui.LivingRMtab();
				}
			}));
			gui.miniShop = new[] {
				Sprite("MiniShopBackground", group, "rm_mini_shop_bg").gameObject,
				Label("MiniShopTitleLabel", group).gameObject,
				Button("CloseButton", group, gui.closeShop, "btn_close"),
			};

			// The scroll view and its one row template: RMItemButton1.
			GameObject scrollView = Scenes.Obj("RealMoneyShopScrollView", group);
			Scenes.Add<UIPanel>(scrollView);
			Scenes.Add<UIScrollView>(scrollView);
			gui.scrollView = scrollView;
			gui.templateButton = Row(scrollView);
			Scenes.Obj("BottomHolder", scrollView);

			gui.restoreButton = Button("RestoreButton", root, null, "btn_restore");
			Sprite("BlockWaitForRespone", root, "block_wait", false);
			gui.confirmPanel = BuildConfirmPanel(root);
			return root;
		}

		static GameObject Tab(string name, GameObject parent, RealMoneyShopGUI.Tab tab, string text, string spriteName) {
			GameObject go = Sprite(name, parent, spriteName).gameObject;
			RealMoneyShopTabGUI tabGUI = Scenes.Add<RealMoneyShopTabGUI>(go, t => t.tab = tab);
			Scenes.Add<UIButton>(go, b => b.onClick.Add(new EventDelegate(tabGUI.onButtonClick)));
			Label("Label", go, text);
			Sprite("AlertSprite", go, "alert", false);
			return go;
		}

		/// <summary>One pack's row: icon, name, reward or description, and the buy button with its price.</summary>
		static GameObject Row(GameObject scrollView) {
			GameObject row = Scenes.Obj("RMItemButton1", scrollView);
			row.transform.localPosition = new Vector3(0, 120, 0);
			Scenes.Add<UISprite>(row, s => {
				s.spriteName = "shop_item_bg";
				s.width = 600;
				s.height = 120;
			});
			Scenes.Add<UIButton>(row);
			Scenes.Add<RealMoneyShopButtonGUI>(row);
			Sprite("ItemIcon", row);
			Label("NameLabel", row);
			Label("RewardLabel", row);
			Label("DescriptionLabel", row);
			Label("BuyLabel", row, "BUY");
			Sprite("GoldIcon", row, "icon_coin", false);
			Sprite("GemIcon", row, "icon_gem", false);
			Label("PlayLabel", row, "PLAY", false);
			Sprite("cameraIcon", row, "icon_camera", false);
			GameObject buy = Button("BuyButton", row, null, "shop_btn_gold");
			Scenes.Add<RealMoneyShopBuyButtonGUI>(buy);
			Label("PriceLabel", buy);
			return row;
		}

		/// <summary>
		/// The confirm/result panel "RMConfirmPanel" (hidden): name, price or result text, the currency
		/// icons and its buttons. The store and the settings panel hold one; a level can hold one for the
		/// revive's purchase, which is made with no store open.
		/// </summary>
		public static GameObject BuildConfirmPanel(GameObject parent) {
			GameObject panel = Scenes.Obj("RMConfirmPanel", parent, false);
			Scenes.Add<RealMoneyShopConfirmPanelGUI>(panel, c => c.RMConfirmPanel = panel);
			Label("BuyItemNameLabel", panel);
			Label("ForAmountLabel", panel);
			Sprite("GoldIconSprite", panel, "icon_coin");
			Sprite("GemIconSprite", panel, "icon_gem");
			Button("ConfirmButton", panel, null, "btn_confirm");
			Button("CancelButton", panel, null, "btn_cancel");
			Button("OKButton", panel, null, "btn_ok");
			return panel;
		}

		static GameObject BuildSettingPanel() {
			GameObject root = Scenes.Obj("SettingPanel");
			Scenes.Add<UIPanel>(root);
			SettingPanelGUI gui = root.AddComponent<SettingPanelGUI>();
			Label("TitleLabel", root, "SETTINGS");
			Button("CloseButton", root, gui.onCloseButtonClickHandler, "btn_close");

			gui.threeOptionsInFirstRow = Scenes.Obj("ThreeOptionsInFirstRow", root);
			GameObject row = Scenes.Obj("TwoOptionsInFirstRow", root);
			gui.twoOptionsInFirstRow = row;
			gui.sound = Button("SoundButton", row, gui.onSoundButtonClickHandler);
			gui.sfx = Button("SFXButton", row, gui.onSFXButtonClickHandler);

			gui.connectToFB = Button("ConnectToFBButton", root, gui.FBBUtton, "btn_facebook").GetComponent<UIButton>();
			gui.faceBook = gui.connectToFB.gameObject;
			gui.fbCheckmark = Sprite("Checkmark", gui.faceBook, "checkmark").gameObject;
			gui.connectToGP = Button("ConnectToGPButton", root, gui.GPBUtton, "btn_google_play").GetComponent<UIButton>();
			gui.gplusButton = gui.connectToGP.gameObject;
			gui.gpCheckmark = Sprite("Checkmark", gui.gplusButton, "checkmark").gameObject;
			gui.connectTitleLabel = Label("ConnectTitleLabel", root, "CONNECT");
			gui.connectTextLabel = Label("ConnectTextLabel", root, "Save your progress and play with friends.");

			gui.tutorial = Button("TutorialButton", root, gui.onTutorialButtonClickHandler, "btn_tutorial");
			gui.restorePurchases = Button("RestorePurchasesButton", root, gui.OnRestoreButtonClickHandler, "btn_restore");
			Button("RestartButton", root, gui.onRestartGameClickHandler, "btn_restart");
			Button("MoreGamesButton", root, gui.onMoreGamesClickHandler, "btn_more_games");
			Button("CreditsButton", root, gui.OpenCredits, "btn_credits");
			Button("FollowFBButton", root, gui.OnFollowFBButtonClickHandler, "btn_follow_facebook");
			Button("FollowTwitterButton", root, gui.OnFollowTwitterButtonClickHandler, "btn_follow_twitter");
			gui.buildVer = Label("BuildVersionLabel", root).gameObject;

			GameObject confirm = Scenes.Obj("RestartConfirmPanel", root);
			gui.confirmPanle = confirm;
			Label("QuestionLabel", confirm, "Restart the game? All progress will be lost.");
			Button("YesButton", confirm, gui.onYesClickHandler, "btn_yes");
			Button("NoButton", confirm, gui.onNoClickHandler, "btn_no");

			// The restore result is shown here; its OK button also hides it, as no store is behind it.
			GameObject result = BuildConfirmPanel(root);
			result.transform.Find("OKButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => result.SetActive(false)));
			return root;
		}

		static GameObject BuildConnectToFB() {
			GameObject root = Scenes.Obj("ConnectToFB");
			Scenes.Add<UIPanel>(root);
			Scenes.Add<ConnectToFB>(root);
			ConnectToFBGUI gui = root.AddComponent<ConnectToFBGUI>();
			// Slides in from below the screen; the end of the slide out removes the popup.
			gui.moveFB = Scenes.Add<TweenPosition>(root, t => {
				t.from = new Vector3(0, -660, 0);
				t.to = Vector3.zero;
				t.duration = 0.5f;
				t.enabled = false;
			});
			gui.moveFB.onFinished.Add(new EventDelegate(gui.CloseFBConnect));
			Label("TitleLabel", root, "CONNECT TO FACEBOOK");
			Label("TextLabel", root, "Connect to Facebook and get 1,500 coins!");
			Button("LogInButton", root, gui.LogInToFB, "btn_facebook");
			Button("CloseButton", root, gui.HideFBConnect, "btn_close");
			return root;
		}
	}
}
