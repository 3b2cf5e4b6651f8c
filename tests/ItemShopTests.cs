/*
 * Exercises the map's upgrade shop. MapWithShop writes a save with the first three islands
 * conquered and the shop tutorials marked done, restarts so that save is loaded, walks into the
 * map scene and returns the ItemShopGUI. Tests then tap tabs and rows by object paths built from
 * the Shop, Tabs and Rows prefixes, using RowOf to find a row by the item it shows. Item levels
 * and upgrade timers are read and written through HQ.center.mapState. Several tests check the save
 * file, GameAnalytics.sent or captured console output. BackHandlers, ToBattleScreen and TapBack
 * support the tests of back navigation.
 */
using System;
using System.IO;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary>The map's upgrade shop, through the example's "map" scene.</summary>
	public class ItemShopTests : Play {

		/// <summary>
		/// Tabs and Rows end with a slash, so a child name can be appended directly.
		/// </summary>
		const string Shop = "UI Root (2D)/Camera/ItemShopPanel";
		const string Tabs = Shop + "/TabsPanel/";
		const string Rows = Shop + "/ScrollView/";

		/// <summary>
		/// Boots on a save where the first three islands are conquered (the shop is unlocked) and
		/// the zeppelin waits on the given island, with the given money, and goes on to the map:
		/// when the zeppelin still has to fly on to the next island (after a conquest), the shop
		/// opens by itself; otherwise the map waits for a tap with the shop closed.
		/// </summary>
		static ItemShopGUI MapWithShop(int gold, int gems = 0, string zeppelinIsland = "Island_4", string justWon = null) {
			WaitForScene("menu");
			foreach (string island in new[] { "playerBase", "Island_2", "Island_3" }) {
				HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[island]);
			}
			HQ.center.playerState.zeppelinIslandName = zeppelinIsland;
			HQ.center.tutorialState.shopOpenTutorialStarted = true;
			HQ.center.tutorialState.shopUpgradeTutorialStarted = true;
			HQ.center.tutorialState.shopUpgradeTutorialDone = true;
			HQ.center.currency.gold = gold;
			HQ.center.currency.gems = gems;
			// The state is saved and the game restarted, so the map starts from the loaded save.
			HQ.center.SaveGame();
			Restart();
			MenuReady();
			// justWon is marked after the restart, so it is in the running state but not in the
			// save written above.
			if (justWon != null) {
				HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[justWon]);
			}
			Do("tap MainMenu/Background", "wait 1");
			WaitForScene("map");
			// For Island_4 it steps up to 300 frames until the map reaches WAITING_TAP. Other
			// islands return at once, and the caller waits for the shop to open by itself.
			if (zeppelinIsland == "Island_4") {
				for (int i = 0; i < 300 && Map.manager.mapSequencePhase != Map.MapSequencePhase.WAITING_TAP; i++) {
					Engine.Step();
				}
			}
			return HQ.center.uiManager.itemShopGUI;
		}

		/// <summary>How many of the back button's handlers are the named method.</summary>
		static int BackHandlers(string method) {
			int count = 0;
			// The event field is null when no handler is attached, which gives a count of 0.
			if (EventManager.manager.onBackButtonClick != null) {
				foreach (Delegate handler in EventManager.manager.onBackButtonClick.GetInvocationList()) {
					if (handler.Method.Name == method) {
						count++;
					}
				}
			}
			return count;
		}

		static ShopItemState FloorState(Floor.Kind kind) {
			return HQ.center.mapState.floorItemStates[(int)kind];
		}

		/// <summary>The row (ItemButtonN) showing the named item.</summary>
		static string RowOf(string itemName) {
			// Scans every child of the scroll view. A row only matches when its item state points
			// back to that same row object, so a state attached to another row is ignored.
			foreach (Transform row in At(Shop + "/ScrollView").transform) {
				ItemShopButtonGUI itemGUI = row.GetComponent<ItemShopButtonGUI>();
				if (itemGUI != null && itemGUI.itemState != null && itemGUI.itemState.itemButton == row.gameObject
				    && itemGUI.itemState.definition.name == itemName) {
					return Rows + row.name;
				}
			}
			// Fails the test when no row shows the item; one test expects this to prove an item is
			// absent from a tab.
			throw new Xunit.Sdk.XunitException("no row shows " + itemName);
		}

		[Fact]
		public void ShopOpensByItselfAfterAConquestSlidesFromATabShutsAndShowsItsLock() {
			// Back from winning the dragon's island: the shop opens by itself on the powers.
			ItemShopGUI shop = MapWithShop(1000, 0, "Island_3", "Island_7");
			Do("wait 1");
			Assert.True(shop.isOpen());
			Assert.Equal("POWERS", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.NotNull(HQ.center.checkAlerts(Alert.Kind.POWER, "Red Dragon", string.Empty));
			Assert.Equal("Close", Text(Tabs + "GuideBookButton/Label"));
			// The open and closed heights are recorded to check the slide: 0.2 seconds after a tab
			// tap, the shop must be at least one unit from either end.
			float openY = shop.transform.position.y;

			// The open tab shuts it, and the zeppelin flies on.
			Do("tap " + Tabs + "PowersButton", "wait 1");
			Assert.True(shop.isClosed());
			// Closing removes the handler that always closes the shop from the back button's list.
			Assert.Equal(0, BackHandlers("onBackButtonClickHandlerThatAlwaysClosesShop"));
			Assert.False(shop.backgroundPanel.activeSelf);
			Assert.Equal("Guide", Text(Tabs + "GuideBookButton/Label"));
			float closedY = shop.transform.position.y;
			Assert.True(closedY < openY);

			// A tab slides it open over a few frames; the close button shuts it.
			Do("tap " + Tabs + "FloorsButton", "wait 0.2");
			Assert.True(shop.GetOpeningFlag());
			Assert.InRange(shop.transform.position.y, closedY + 1, openY - 1);
			Do("wait 1");
			Assert.True(shop.isOpen());
			Assert.Equal(openY, shop.transform.position.y);
			Assert.Equal("TOWERS", Text(Shop + "/TabLabelBg/TabLabel"));
			Do("tap " + Tabs + "GuideBookButton", "wait 1");
			Assert.True(shop.isClosed());
			Assert.Equal(closedY, shop.transform.position.y);

			// Back at the player base the shop is locked: its tabs show the lock, a tap the princess.
			HQ.center.playerState.zeppelinIslandName = "playerBase";
			// Run again after the zeppelin's island changes, so the tabs show the lock for
			// playerBase.
			shop.lockOrUnlockShopTabs();
			Assert.True(At(Tabs + "FloorsButton/Lock").activeSelf);
			Assert.Equal("nav_towers_off", SpriteName(Tabs + "FloorsButton/IconSprite"));
			Do("tap " + Tabs + "FloorsButton", "wait 0.1");
			Assert.True(shop.isClosed());
			Assert.Contains("Conquer island 3 to unlock this!", Shown);
		}

		[Fact]
		public void EachTabShowsItsRowsAndLooks() {
			// With 150 gold and 20 gems, the crossbow at 100 is affordable and shows a black
			// price, while the altar at 300 is not and shows another colour.
			ItemShopGUI shop = MapWithShop(150, 20);
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			Assert.Equal("nav_towers_on", SpriteName(Tabs + "FloorsButton/IconSprite"));
			Assert.Equal("nav_btn_lit", SpriteName(Tabs + "FloorsButton"));
			Assert.Equal("nav_powers", SpriteName(Tabs + "PowersButton/IconSprite"));
			string crossbow = RowOf("Crossbow");
			Assert.Equal("floor_crossbow_1", SpriteName(crossbow + "/ItemIcon"));
			Assert.Equal("100", Text(crossbow + "/PriceLabel"));
			Assert.Equal(Color.black, At(crossbow + "/PriceLabel").GetComponent<UILabel>().color);
			Assert.True(At(crossbow + "/LevelBar/Level1/Overlay").activeSelf);
			Assert.False(At(crossbow + "/LevelBar/Level2/Overlay").activeSelf);
			Assert.False(At(crossbow + "/LevelBar/Level5").activeSelf);
			string altar = RowOf("Sacrificial Altar");
			Assert.Equal("300", Text(altar + "/PriceLabel"));
			Assert.NotEqual(Color.black, At(altar + "/PriceLabel").GetComponent<UILabel>().color);
			Assert.True(At(RowOf("Rolling Fireball") + "/GoldIcon").activeSelf);
			// A level sold for gems shows its gem price, without the coin.
			FloorState(Floor.Kind.CROSSBOW).currentLevel = 3;
			shop.RefreshItems();
			// At level 3 the next level costs 10 gems, which 20 gems cover, so the price is black.
			Assert.Equal("10", Text(crossbow + "/PriceLabel"));
			Assert.False(At(crossbow + "/GoldIcon").activeSelf);
			Assert.Equal(Color.black, At(crossbow + "/PriceLabel").GetComponent<UILabel>().color);
			// Opening the description shows the buy button, which carries the gem icon.
			Do("tap " + crossbow + "/DescButton");
			Assert.True(At(crossbow + "/BuyButton/GemIcon").activeSelf);

			Do("tap " + Tabs + "PowersButton", "wait 1");
			Assert.Equal("POWERS", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.Equal("nav_powers_on", SpriteName(Tabs + "PowersButton/IconSprite"));
			Assert.Equal("nav_towers", SpriteName(Tabs + "FloorsButton/IconSprite"));
			string dragon = RowOf("Red Dragon");
			Assert.Equal("Unlocks at\nisland 7", Text(dragon + "/LockedLabel"));
			Assert.True(At(dragon + "/ItemIcon/UnknownSprite").activeSelf);
			Assert.False(At(dragon + "/PriceLabel").activeSelf);
			Assert.Equal("Footman", Text(RowOf("Footman") + "/NameLabel"));
			// Shield Bash is not on the powers tab, so RowOf fails; on the heroes tab it is the
			// first row.
			Assert.Throws<Xunit.Sdk.XunitException>(() => RowOf("Shield Bash"));

			Do("tap " + Tabs + "StatsButton", "wait 1");
			Assert.Equal("HEROES", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.Equal("Knight", Text(Shop + "/BackgroundPanel/ThreeInOnePage/HeroPanel/HeroNameLabel"));
			Assert.Equal("Shield Bash", Text(Rows + "ItemButton1/NameLabel"));
			Assert.Equal("Health", Text(RowOf("Health") + "/NameLabel"));
			Assert.Equal("150", Text(RowOf("Health") + "/PriceLabel"));
			Assert.Equal("Speed", Text(Rows + "ItemButton4/NameLabel"));

			Do("tap " + Tabs + "RmStoreButton", "wait 1");
			Assert.Equal("SHOP", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.True(At(Shop + "/RMStorePage").activeSelf);
			Assert.False(At(Shop + "/ScrollView").activeSelf);

			// The first tap on the guide button closes the open shop; the second opens the guide
			// page.
			Do("tap " + Tabs + "GuideBookButton", "wait 1");
			Assert.True(shop.isClosed());
			Do("tap " + Tabs + "GuideBookButton", "wait 1");
			Assert.Equal("GUIDE", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.True(shop.guideBookPage.activeInHierarchy);
		}

		[Fact]
		public void BuyingTheNextLevelTakesTheGoldRaisesTheLevelAndIsSaved() {
			ItemShopGUI shop = MapWithShop(1000);
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			string crossbow = RowOf("Crossbow");
			Do("tap " + crossbow + "/DescButton");
			// The console is captured to find the upgrade sound's log line and restored in
			// finally.
			StringWriter console = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(console);
			try {
				Do("tap " + crossbow + "/BuyButton");
			} finally {
				Console.SetOut(stdout);
			}
			// 1000 - 100 = 900 gold. The crossbow reaches level 2 and the next level is priced at
			// 400.
			Assert.Equal(900, HQ.center.currency.gold);
			Assert.Equal(2, FloorState(Floor.Kind.CROSSBOW).currentLevel);
			Assert.Contains("[Audio] play Upgrade_Shop_Item", console.ToString());
			Assert.Contains(GameAnalytics.sent, e => e.Contains("COINS:FLOOR_UPGRADE:CROSSBOW 100"));
			Assert.Contains(GameAnalytics.sent, e => e.Contains("upgrade_floor:CROSSBOW:2"));
			Assert.Equal("floor_crossbow_2", SpriteName(crossbow + "/ItemIcon"));
			Assert.Equal("400", Text(crossbow + "/PriceLabel"));
			Assert.True(At(crossbow + "/LevelBar/Level2/Overlay").activeSelf);

			// After a restart, the level and the gold come back from the save.
			Restart();
			WaitForScene("menu");
			Assert.Equal(2, FloorState(Floor.Kind.CROSSBOW).currentLevel);
			Assert.Equal(900, HQ.center.currency.gold);
		}

		[Fact]
		public void ATimedUpgradeShowsItsBarAndSkipPriceAndSkippingFinishesIt() {
			ItemShopGUI shop = MapWithShop(1000);
			// At level 2 the fireball's next level costs 500 and takes time: gold goes from 1000
			// to 500, but the level stays at 2 while upgrading.
			FloorState(Floor.Kind.ROLLING_FIREBALL).currentLevel = 2;
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			string fireball = RowOf("Rolling Fireball");
			Do("tap " + fireball + "/DescButton", "tap " + fireball + "/BuyButton");
			ShopItemState state = FloorState(Floor.Kind.ROLLING_FIREBALL);
			Assert.Equal(500, HQ.center.currency.gold);
			Assert.True(state.upgrading);
			Assert.Equal(2, state.currentLevel);
			Assert.True(At(fireball + "/BuyButton/UpgradeBar").activeSelf);
			Assert.Equal("SKIP", Text(fireball + "/BuyButton/UpgradeBar/RushLabel"));
			// 60 gold to skip at once (59 once the first instant has passed).
			Assert.InRange(int.Parse(Text(fireball + "/BuyButton/UpgradeBar/RushPriceLabel")), 59, 60);
			Assert.False(At(fireball + "/PriceLabel").activeSelf);

			// The running upgrade is in the save, from when it was bought.
			Assert.Contains("\"itemUpgradeStarts\":{\"floor:" + (int)Floor.Kind.ROLLING_FIREBALL + "\":" + state.upgradeStartTime.Ticks + "}", File.ReadAllText(HQ.SavePath));

			// Half of the ten minutes passes: the skip price halves and the timer shows what is left.
			state.upgradeStartTime = DateTime.Now.AddSeconds(-300);
			Do("wait 0.1");
			Assert.InRange(int.Parse(Text(fireball + "/BuyButton/UpgradeBar/RushPriceLabel")), 29, 30);
			Assert.StartsWith("00:0", Text(fireball + "/BuyButton/UpgradeBar/TimerBg/TimerLabel"));
			Assert.InRange(At(fireball + "/BuyButton/UpgradeBar").GetComponent<UISprite>().fillAmount, 0.49f, 0.51f);

			// Tapping the bar pays the current skip price of about 30, leaving 500 - 30 = 470 or
			// 500 - 29 = 471. The level goes to 3 and the buy button hides.
			Do("tap " + fireball + "/BuyButton");
			Assert.False(state.upgrading);
			Assert.Equal(3, state.currentLevel);
			Assert.InRange(HQ.center.currency.gold, 470, 471);
			Assert.False(At(fireball + "/BuyButton").activeSelf);
		}

		/// <summary>A timed upgrade whose time is up is reached, and saved, before the battle screen's lists and when the save is loaded.</summary>
		[Fact]
		public void ATimedUpgradeWhoseTimeIsUpIsReachedForTheBattleScreenAndAtLoad() {
			MapWithShop(1000);
			ShopItemState altar = FloorState(Floor.Kind.SACRIFICIAL);
			altar.currentLevel = 1;
			altar.upgrading = true;
			// Started 2000 seconds ago, so the timer has run out before the battle screen is
			// opened.
			altar.upgradeStartTime = DateTime.Now.AddSeconds(-2000);
			ToBattleScreen();
			// The battle screen lists the altar at level 2, and the save already holds that level.
			Assert.Matches("BattleScreen/FloorRow\\d/NameLabel: Sacrificial Altar 2", Shown);
			Assert.Contains("\"floor:4\":2", File.ReadAllText(HQ.SavePath));

			// Level and flag are reset but the old start time is kept. Saving and restarting must
			// finish the upgrade during load and leave no running upgrades in the save.
			altar.currentLevel = 1;
			altar.upgrading = true;
			HQ.center.SaveGame();
			Restart();
			WaitForScene("menu");
			Assert.Equal(2, FloorState(Floor.Kind.SACRIFICIAL).currentLevel);
			Assert.Contains("\"floor:4\":2", File.ReadAllText(HQ.SavePath));
			Assert.Contains("\"itemUpgradeStarts\":{}", File.ReadAllText(HQ.SavePath));
		}

		[Fact]
		public void BuyingWithoutEnoughMoneyOpensTheCoinStoreAndBackReturnsToTheTab() {
			// Back from a conquest the shop opens by itself; it is shut and the zeppelin flies on.
			ItemShopGUI shop = MapWithShop(50, 0, "Island_3");
			Do("wait 1", "tap " + Tabs + "StatsButton", "wait 4");
			Assert.True(shop.isClosed());
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			string crossbow = RowOf("Crossbow");
			Assert.NotEqual(Color.black, At(crossbow + "/PriceLabel").GetComponent<UILabel>().color);
			// 50 gold against the crossbow's 100: nothing is bought, and the shop switches to its
			// SHOP tab with the coin store, recording 2 in lastTabClict.
			Do("tap " + crossbow + "/DescButton", "tap " + crossbow + "/BuyButton", "wait 1");
			Assert.Equal(50, HQ.center.currency.gold);
			Assert.Equal(1, FloorState(Floor.Kind.CROSSBOW).currentLevel);
			Assert.Equal(Alert.Kind.RM_STORE, shop.tabAlertKind);
			Assert.Equal("SHOP", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.True(RealMoneyShop.openedFromUpgradeStore);
			Assert.Equal(2, shop.lastTabClict);
			Assert.Contains(GameAnalytics.sent, e => e.Contains("store_enter:insufficient_funds"));

			// Back returns to the towers tab and clears the store's opened-from-upgrade flag.
			Do("tap BackButtonMenager.BackButtonPressed", "wait 1");
			Assert.Equal(Alert.Kind.FLOOR, shop.tabAlertKind);
			Assert.Equal("TOWERS", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.True(shop.isOpen());
			Assert.False(RealMoneyShop.openedFromUpgradeStore);
		}

		[Fact]
		public void ADescriptionOpensAndClosesOneRowAtATimeMovingTheRowsBelow() {
			ItemShopGUI shop = MapWithShop(1000);
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			Transform row1 = At(Rows + "ItemButton1").transform;
			Transform row2 = At(Rows + "ItemButton2").transform;
			Transform row3 = At(Rows + "ItemButton3").transform;
			// step is the normal gap between rows; an open description must widen only the gap
			// below its own row.
			float step = row1.localPosition.y - row2.localPosition.y;
			Assert.Equal(step, row2.localPosition.y - row3.localPosition.y);

			Do("tap " + Rows + "ItemButton1/DescButton");
			Assert.True(At(Rows + "ItemButton1/DescLabel").activeSelf);
			Assert.Equal("Rolls a fireball down on the climbers.", Text(Rows + "ItemButton1/DescLabel"));
			Assert.True(row1.localPosition.y - row2.localPosition.y > step);
			Assert.Equal(step, row2.localPosition.y - row3.localPosition.y);

			// Opening row 2's description closes row 1's and gives back its normal gap.
			Do("tap " + Rows + "ItemButton2/DescButton");
			Assert.False(At(Rows + "ItemButton1/DescLabel").activeSelf);
			Assert.True(At(Rows + "ItemButton2/DescLabel").activeSelf);
			Assert.Equal(step, row1.localPosition.y - row2.localPosition.y);
			Assert.True(row2.localPosition.y - row3.localPosition.y > step);

			// Tapping the open description again closes it.
			Do("tap " + Rows + "ItemButton2/DescButton");
			Assert.False(At(Rows + "ItemButton2/DescLabel").activeSelf);
			Assert.Equal(step, row2.localPosition.y - row3.localPosition.y);
		}

		[Fact]
		public void TabAlertDotsFollowTheAlerts() {
			ItemShopGUI shop = MapWithShop(1000);
			Assert.False(At(Tabs + "FloorsButton/AlertSprite").activeSelf);
			HQ.center.alerts.Add(new Alert(Alert.Kind.FLOOR, "Crossbow", string.Empty));
			// The alert is added straight to the list, so the dots are refreshed by hand before
			// checking.
			HQ.center.uiManager.refreshAllAlerts();
			Assert.True(At(Tabs + "FloorsButton/AlertSprite").activeSelf);
			Assert.False(At(Tabs + "PowersButton/AlertSprite").activeSelf);
			Assert.False(At(Tabs + "StatsButton/AlertSprite").activeSelf);

			Do("tap " + Tabs + "PowersButton", "wait 1");
			Assert.True(At(Tabs + "FloorsButton/AlertSprite").activeSelf);
			Do("tap " + Tabs + "FloorsButton", "wait 1");
			Assert.True(At(RowOf("Crossbow") + "/AlertSprite").activeSelf);
			Assert.False(At(RowOf("Rolling Fireball") + "/AlertSprite").activeSelf);
			// The open tab's own dot is off.
			Assert.False(At(Tabs + "FloorsButton/AlertSprite").activeSelf);

			// A hero's new stat alert lights the heroes tab.
			HQ.center.alerts.Add(new Alert(Alert.Kind.STATS, "Health", "knight"));
			// The STATS alert carries the hero id as its third argument; refreshing the tabs
			// lights only the heroes tab.
			shop.refreshAllTabAlerts();
			Assert.True(At(Tabs + "StatsButton/AlertSprite").activeSelf);

			HQ.center.alerts.Clear();
			shop.refreshAllTabAlerts();
			Assert.False(At(Tabs + "StatsButton/AlertSprite").activeSelf);
			Assert.False(At(Tabs + "PowersButton/AlertSprite").activeSelf);
		}
		/// <summary>Taps the nav bar's back arrow.</summary>
		static void TapBack() {
			// Looks up BackArrow under the nav bar each time and taps it directly, then waits half
			// a second for the screen change.
			Engine.Tap(HQ.center.uiManager.navBarBack.transform.Find("BackArrow").gameObject);
			Do("wait 0.5");
		}

		/// <summary>Taps the zeppelin's island on the map and goes on from its pre-battle popup to the battle screen.</summary>
		static void ToBattleScreen() {
			// Taps Island_4, which is the zeppelin's island only with MapWithShop's default.
			Do("tap UI Root (2D)/Camera/Anchor/MapPanel/map/Island_4", "wait 0.5");
			Assert.True(At("UI Root (2D)/Camera/PrePreBattlePopup").activeSelf);
			Do("tap UI Root (2D)/Camera/PrePreBattlePopup/BattleButton", "wait 0.5");
			Assert.True(At("UI Root (2D)/Camera/BattleScreen").activeSelf);
		}

		[Fact]
		public void UpgradesFromTheBattleScreenOpenTheHeroStatsAndABoughtStatCountsInBattle() {
			ItemShopGUI shop = MapWithShop(1000);
			HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].currentLevel = 1;
			ToBattleScreen();
			HeroList battleHeroes = At("UI Root (2D)/Camera/BattleScreen/ScrollViewHeroes").GetComponent<HeroList>();
			Assert.Equal("knight", battleHeroes.selectedHeroDef.heroID);

			Do("tap UI Root (2D)/Camera/BattleScreen/UpgradesButton", "wait 1");
			Assert.False(At("UI Root (2D)/Camera/BattleScreen").activeSelf);
			Assert.True(shop.isOpen());
			Assert.Equal("HEROES", Text(Shop + "/TabLabelBg/TabLabel"));
			Assert.Equal("Knight", Text(Shop + "/BackgroundPanel/ThreeInOnePage/HeroPanel/HeroNameLabel"));
			Assert.Equal("Shield Bash", Text(Rows + "ItemButton1/NameLabel"));
			Assert.True(HQ.center.uiManager.navBarBack.activeInHierarchy);

			// Upgrade the knight's health, then back to the battle screen.
			string health = RowOf("Health");
			// Buying Health raises the knight's HEALTH stat to level 2 and sends an analytics
			// event naming both.
			Do("tap " + health + "/DescButton", "tap " + health + "/BuyButton");
			Assert.Equal(2, HQ.center.mapState.heroStatsStates["knight"].statStates[(int)HeroStatsDef.Kind.HEALTH].currentLevel);
			Assert.Contains(GameAnalytics.sent, e => e.Contains("knight") && e.Contains("HEALTH"));
			// listRefilled is set before going back and checked afterwards, along with the
			// still-selected knight.
			battleHeroes.listRefilled = true;
			TapBack();
			Assert.True(At("UI Root (2D)/Camera/BattleScreen").activeSelf);
			Assert.True(shop.isClosed());
			Assert.True(battleHeroes.listRefilled);
			Assert.Equal("knight", battleHeroes.selectedHeroDef.heroID);

			// The battle hero fights with the bought Health and the Damage of level 1.
			Do("tap UI Root (2D)/Camera/BattleScreen/BattleButton");
			WaitForScene("level");
			Do("wait 0.5");
			HumanPlayer hero = Game.manager.thePlayer;
			// In battle the hero has a base health of 150 from the bought level, damage of 12 and
			// speed of 3.
			Assert.Equal(150f, hero.traits.baseHealth);
			Assert.Equal(12f, hero.currentWeapon.damage.physicalDmg);
			Assert.Equal(3f, hero.traits.speed);
		}

		[Fact]
		public void TheGuideBookOpensFromTheMapTheBattleScreenAndThePreBattlePopupAndBackReturnsThere() {
			ItemShopGUI shop = MapWithShop(1000);
			GuideBook book = shop.guideBookInStore.GetComponent<GuideBook>();
			Do("tap " + Tabs + "GuideBookButton", "wait 1");
			Assert.True(shop.isOpen());
			Assert.Equal("GUIDE", Text(Shop + "/TabLabelBg/TabLabel"));
			// Opened from its tab, the book records NONE and starts on the Orc.
			Assert.Equal(GuideBook.GuideBookOpenedFrom.NONE, book.openedFrom);
			Assert.Equal("Orc", book.titleLabel.text);
			Assert.StartsWith("Health: 20\n", book.statsLabel.text);
			Do("tap " + Shop + "/BackgroundPanel/GuideBookPage/GuideBookInStore/GuideBookBottom/FloorsTab");
			Assert.StartsWith("Rolling Fireball", book.titleLabel.text);
			Do("tap " + Shop + "/BackgroundPanel/GuideBookPage/GuideBookInStore/GuideBookBottom/CROSSBOW");
			// The crossbow entry shows its level out of 4 and its damage and range.
			Assert.Equal("Crossbow  (level 1/4)", book.titleLabel.text);
			Assert.Equal("Damage: 15\nRange: 4.5", book.statsLabel.text);
			Do("tap " + Tabs + "GuideBookButton", "wait 1");
			Assert.True(shop.isClosed());

			// From the battle screen: back returns to it.
			ToBattleScreen();
			// The battle screen's guide button.
			Do("tap ItemShopGUI.openGuideBookFromBS", "wait 1");
			Assert.False(At("UI Root (2D)/Camera/BattleScreen").activeSelf);
			Assert.True(shop.isOpen());
			Assert.True(shop.guideBookPage.activeInHierarchy);
			// Each opening records where it came from in openedFrom; back resets it to NONE and
			// shows that screen again.
			Assert.Equal(GuideBook.GuideBookOpenedFrom.FROM_BS_BOTTOM, book.openedFrom);
			TapBack();
			Assert.True(At("UI Root (2D)/Camera/BattleScreen").activeSelf);
			Assert.True(shop.isClosed());
			Assert.Equal(GuideBook.GuideBookOpenedFrom.NONE, book.openedFrom);

			// From the pre-battle popup's enemy button: the book opens on that enemy; back opens the popup again.
			Do("tap UI Root (2D)/Camera/BattleScreen/BackButton", "wait 0.5");
			GameObject enemy = HQ.center.uiManager.prePreBattlePopup.enemyButton.gameObject;
			Assert.True(enemy.activeInHierarchy);
			Engine.Tap(enemy);
			Do("wait 1");
			Assert.False(At("UI Root (2D)/Camera/PrePreBattlePopup").activeSelf);
			Assert.True(shop.isOpen());
			Assert.Equal(GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY, book.openedFrom);
			// The book's title must equal the enemy button's object name.
			Assert.Equal(enemy.name, book.titleLabel.text);
			TapBack();
			Assert.True(At("UI Root (2D)/Camera/PrePreBattlePopup").activeSelf);
			Assert.True(shop.isClosed());
		}
	}
}
