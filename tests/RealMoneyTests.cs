/*
 * Checks the real-money store, purchases, rewarded-video coins, the settings panel and the
 * Facebook popup. ToMap sets up each fact: it seeds conquests, tutorial flags and balances, saves,
 * restarts on that save and taps into the map, so the map starts from what was written to disk.
 * Service switches for payments, ads and sign-ins are flipped around just the taps that need them
 * and then set back. Saved and Printed let facts read the save file's text and what the game
 * printed during some commands.
 */
using System;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary>The real-money store, buying, video coins, the settings panel and the Facebook popup.</summary>
	public class RealMoneyTests : Play {

		/// <summary>
		/// Store and Rows are built on each other, so moving the store panel changes every row
		/// path.
		/// </summary>
		const string NavBar = "UI Root (2D)/Camera/NavBar/";
		const string Store = "UI Root (2D)/Camera/ItemShopPanel/RMStorePage/RealMoneyShop/";
		const string Rows = Store + "GroupToMove/RealMoneyShopScrollView/";
		const string Settings = "UI Root (2D)/SettingPanel/";

		/// <summary>A saved game past the tutorial with the zeppelin on the given island, then the map.</summary>
		static void ToMap(string zeppelinIsland, params string[] conquered) {
			// Seeding waits for the menu scene. SaveGame and Restart then start the game anew on
			// the same save folder.
			WaitForScene("menu");
			foreach (string island in conquered) {
				HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations[island]);
			}
			HQ.center.playerState.zeppelinIslandName = zeppelinIsland;
			HQ.center.tutorialState.shopUpgradeTutorialStarted = true;
			HQ.center.tutorialState.shopUpgradeTutorialDone = true;
			HQ.center.tutorialState.mageUnlockSelectDone = true;
			// 1000 gold and 5 gems are the balances the store facts check, such as the goldTotal
			// label reading "1000".
			HQ.center.currency.gold = 1000;
			HQ.center.currency.gems = 5;
			HQ.center.SaveGame();
			Restart();
			MenuReady();
			// Three seconds after the tap, the map scene must be loaded.
			Do("tap MainMenu/Background", "wait 3");
			Assert.Equal("map", Application.loadedLevelName);
		}

		static void ToMap() {
			// Winning playerBase through Island_3 is past the point where the plus buttons open
			// the store instead of a princess bubble.
			ToMap("Island_3", "playerBase", "Island_2", "Island_3");
		}

		static string Saved {
			// Reads the whole save file at each use; File.ReadAllText throws if the file is
			// missing.
			get { return File.ReadAllText(HQ.SavePath); }
		}

		/// <summary>Runs commands and returns what the game printed meanwhile.</summary>
		static string Printed(params string[] commands) {
			// Console.Out is swapped only around these commands. The finally block puts it back
			// even when a command throws.
			StringWriter printed = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(printed);
			try {
				Do(commands);
			} finally {
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		[Fact]
		public void StoreListsPacksSwitchesTabsShowsBalancesAndCloses() {
			ToMap();
			// The gems tab lists priced packs, lights its own tab sprite and shows the balances
			// ToMap saved.
			Do("tap " + NavBar + "GemPlusButton", "wait 1");
			Assert.Equal("Handful of Gems", Text(Rows + "RMItemButton1/NameLabel"));
			Assert.Equal("shop_gems_01", SpriteName(Rows + "RMItemButton1/ItemIcon"));
			Assert.Equal("$ 0.99", Text(Rows + "RMItemButton1/BuyButton/PriceLabel"));
			Assert.Equal("3,000", Text(Rows + "RMItemButton4/RewardLabel"));
			Assert.Equal("nav_sub_rm_btn_01_lit", SpriteName(Store + "SwitchShopPanel/GemsTab"));
			Assert.Equal("1000", Text(Store + "goldTotal/RMgoldLabel"));
			Assert.Equal("5", Text(Store + "gemTotal/RMgemLabel"));

			// Switching to coins swaps the row names and rewards and the lit tab sprite. Row 1 has
			// no gem icon, and the heroes tab has a single row.
			Do("tap " + Store + "SwitchShopPanel/CoinsTab", "wait 1");
			Assert.Equal("Sack of Coins", Text(Rows + "RMItemButton3/NameLabel"));
			Assert.Equal("12,000", Text(Rows + "RMItemButton3/RewardLabel"));
			Assert.Equal("150", Text(Rows + "RMItemButton1/RewardLabel"));
			Assert.False(At(Rows + "RMItemButton1/GemIcon").activeSelf);
			Assert.Equal("nav_sub_rm_btn_02_lit", SpriteName(Store + "SwitchShopPanel/CoinsTab"));
			Assert.Equal("nav_sub_rm_btn_01", SpriteName(Store + "SwitchShopPanel/GemsTab"));
			Do("tap " + Store + "SwitchShopPanel/HeroesTab", "wait 1");
			Assert.Equal("Hero Pack", Text(Rows + "RMItemButton1/NameLabel"));
			Assert.Null(At(Rows + "RMItemButton2"));

			// The back button destroys the store, so its static instance is null and no shown path
			// contains "RealMoneyShop".
			Do("tap BackButtonMenager.BackButtonPressed", "wait 2");
			Assert.Null(RealMoneyShop.realMoneyShop);
			Assert.DoesNotContain("RealMoneyShop", Shown);
		}

		[Fact]
		public void BuyingUnpaidCreditsNothingAndPaidCreditsSavesAndReturnsToTheTab() {
			ToMap();
			// With payments unanswered, row 3's purchase ends in "Payment failed" and gold stays
			// 1000.
			Do("tap " + NavBar + "CoinPlusButton", "wait 1", "tap " + Rows + "RMItemButton3/BuyButton", "wait 0.5");
			Assert.Equal("Sack of Coins", Text(Store + "RMConfirmPanel/BuyItemNameLabel"));
			Assert.Equal("Payment failed", Text(Store + "RMConfirmPanel/ForAmountLabel"));
			Assert.Equal(1000, HQ.center.currency.gold);
			Do("tap " + Store + "RMConfirmPanel/OKButton", "wait 0.5");
			Assert.False(At(Store + "RMConfirmPanel").activeSelf);

			// This opens the store through the insufficient-funds path from the floors tab.
			Do("tap UI Root (2D)/Camera/ItemShopPanel/TabsPanel/FloorsButton", "wait 1");
			Do("tap ItemShopGUI.openRMStoreFromUpgradeWithInsufficientFunds", "wait 1");
			// The paid answer is set back right after the tap, so only this purchase is paid.
			TabTale.BillingService.answerPaidForTests = true;
			Do("tap " + Rows + "RMItemButton2/BuyButton", "wait 1");
			TabTale.BillingService.answerPaidForTests = false;
			// Row 2 raises gold from 1000 to 3000 and saves it. The shop then returns to its
			// TOWERS tab with the real-money page hidden.
			Assert.Equal(3000, HQ.center.currency.gold);
			Assert.Contains("\"gold\":3000", Saved);
			Assert.Equal("TOWERS", Text("UI Root (2D)/Camera/ItemShopPanel/TabLabelBg/TabLabel"));
			Assert.False(At("UI Root (2D)/Camera/ItemShopPanel/RMStorePage").activeSelf);
		}

		[Fact]
		public void VideoCoinsRowIsEnabledWhileAnAdIsReadyAndWatchingPays() {
			ToMap();
			// While no ad is ready, the video row's button is disabled and tapping it pays
			// nothing.
			TabTale.Publishing.RewardedAds.notReadyForTests = true;
			Do("tap " + NavBar + "CoinPlusButton", "wait 1");
			Assert.False(At(Rows + "RMItemButton1/BuyButton").GetComponent<UIButton>().isEnabled);
			Do("tap " + Rows + "RMItemButton1/BuyButton", "wait 0.5");
			Assert.Equal(1000, HQ.center.currency.gold);
			TabTale.Publishing.RewardedAds.notReadyForTests = false;
			// Reopening the coins tab after ads become ready refreshes the row to "Free Coins"
			// with an enabled green button.
			Do("tap " + Store + "SwitchShopPanel/CoinsTab", "wait 1");
			Assert.Equal("Free Coins", Text(Rows + "RMItemButton1/NameLabel"));
			Assert.Equal("shop_btn_green", SpriteName(Rows + "RMItemButton1/BuyButton"));
			Assert.True(At(Rows + "RMItemButton1/PlayLabel").activeSelf);
			Assert.True(At(Rows + "RMItemButton1/BuyButton").GetComponent<UIButton>().isEnabled);

			// Watching pays 150: gold goes from 1000 to 1150, is saved, is shown in the label and
			// is reported as SUCCESS.
			Do("tap " + Rows + "RMItemButton1/BuyButton", "wait 0.5");
			Assert.Equal(1150, HQ.center.currency.gold);
			Assert.Contains("\"gold\":1150", Saved);
			Assert.Equal("1150", Text(Store + "goldTotal/RMgoldLabel"));
			Assert.Equal("SUCCESS", Text(Store + "RMConfirmPanel/ForAmountLabel"));
		}

		[Fact]
		public void SettingsToggleSignInRestoreLinksAndRestart() {
			ToMap();
			// Sign-ins that fail, then the close: the sign-ins below reach the open panel only.
			Do("tap " + NavBar + "SettingsButton", "wait 0.5");
			// Keeps the first panel instance, so later checks can show its checkmarks never turned
			// on.
			SettingPanelGUI closed = SettingPanelGUI.settingPanelGUI;
			TabTale.SignIns.failForTests = true;
			Do("tap " + Settings + "ConnectToFBButton", "tap " + Settings + "ConnectToGPButton", "tap " + Settings + "CloseButton", "wait 0.2");
			TabTale.SignIns.failForTests = false;
			// Counts back-button handlers after the first panel closed. The reopened panel must
			// leave exactly one, and closing it must restore this count.
			int backHandlers = EventManager.manager.onBackButtonClick.GetInvocationList().Length;
			Do("tap " + NavBar + "SettingsButton", "wait 0.5");
			Assert.Single(EventManager.manager.onBackButtonClick.GetInvocationList());
			// Each tap toggles one setting off, which the button sprites show.
			Do("tap " + Settings + "TwoOptionsInFirstRow/SoundButton", "tap " + Settings + "TwoOptionsInFirstRow/SFXButton");
			Assert.Equal("sound_off", SpriteName(Settings + "TwoOptionsInFirstRow/SoundButton"));
			Assert.Equal("mute_off", SpriteName(Settings + "TwoOptionsInFirstRow/SFXButton"));
			// Successful sign-ins set checkmarks on the new panel only.
			Do("tap " + Settings + "ConnectToFBButton", "tap " + Settings + "ConnectToGPButton", "wait 0.2");
			Assert.True(At(Settings + "ConnectToFBButton/Checkmark").activeSelf);
			Assert.True(At(Settings + "ConnectToGPButton/Checkmark").activeSelf);
			Assert.False(closed.fbCheckmark.activeSelf);
			Assert.False(closed.gpCheckmark.activeSelf);
			Do("tap " + Settings + "RestorePurchasesButton", "wait 0.2");
			Assert.Equal("Nothing to restore", Text(Settings + "RMConfirmPanel/ForAmountLabel"));
			Do("tap " + Settings + "RMConfirmPanel/OKButton");
			// These buttons only print or open panels, so their printed lines and the credits
			// panel are what is checked.
			string printed = Printed("tap " + Settings + "MoreGamesButton", "tap " + Settings + "FollowFBButton",
				"tap " + Settings + "FollowTwitterButton", "tap " + Settings + "TutorialButton", "tap " + Settings + "CreditsButton");
			Assert.Contains("app shelf at MoreApps", printed);
			Assert.Contains("open https://www.facebook.com/", printed);
			Assert.Contains("open https://twitter.com/", printed);
			Assert.Contains("play movie", printed);
			Assert.True(HQ.center.uiManager.credits.activeSelf);
			Do("tap UI Root (2D)/Camera/Credits/CloseButton");
			Assert.False(HQ.center.uiManager.credits.activeSelf);
			Do("tap " + Settings + "CloseButton", "wait 0.2");
			Assert.Null(At("UI Root (2D)/SettingPanel"));
			Assert.Equal(backHandlers, EventManager.manager.onBackButtonClick.GetInvocationList().Length);

			// After a restart the sound and SFX settings are still off. Confirming the restart
			// returns to the menu, deletes the save and resets the map tutorial.
			Restart();
			MenuReady();
			Do("tap MainMenu/Background", "wait 3", "tap " + NavBar + "SettingsButton", "wait 0.5");
			Assert.Equal("sound_off", SpriteName(Settings + "TwoOptionsInFirstRow/SoundButton"));
			Assert.Equal("mute_off", SpriteName(Settings + "TwoOptionsInFirstRow/SFXButton"));
			Do("tap " + Settings + "RestartButton", "tap " + Settings + "RestartConfirmPanel/YesButton", "wait 0.04");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.False(File.Exists(HQ.SavePath));
			Assert.True(HQ.center.mapState.tutorialNotFinished());
		}

		[Fact]
		public void FacebookPopupOnIslandSixClosesWithAnEventOrPaysOnSignIn() {
			// With the zeppelin on Island_6, the Facebook popup is already centred when the map
			// opens.
			ToMap("Island_6", "playerBase", "Island_2", "Island_3", "Island_4", "Island_5");
			Assert.Equal(Vector3.zero, At("UI Root (2D)/ConnectToFB").transform.localPosition);
			// A failed log-in, then the close: the log-in below pays once.
			TabTale.SignIns.failForTests = true;
			Do("tap UI Root (2D)/ConnectToFB/LogInButton");
			TabTale.SignIns.failForTests = false;
			// Closing the popup sends a "facebook_popup:closed" event and destroys it.
			Do("tap UI Root (2D)/ConnectToFB/CloseButton", "wait 1");
			Assert.Contains(GameAnalytics.sent, e => e.Contains("facebook_popup:closed"));
			Assert.Null(At("UI Root (2D)/ConnectToFB"));

			// Opened again, the popup starts at y -660 and slides to the centre within a second.
			ConnectToFBGUI.OpenConnectToFB();
			Transform popup = At("UI Root (2D)/ConnectToFB").transform;
			Assert.Equal(-660f, popup.localPosition.y);
			Do("wait 1");
			Assert.Equal(Vector3.zero, popup.localPosition);
			// A successful log-in raises gold from 1000 to 2500, sends the connected event and
			// closes the popup.
			Do("tap UI Root (2D)/ConnectToFB/LogInButton", "wait 1");
			Assert.Equal(2500, HQ.center.currency.gold);
			Assert.Contains(GameAnalytics.sent, e => e.Contains("facebook_popup:connected"));
			Assert.Null(At("UI Root (2D)/ConnectToFB"));

			// After a restart on the same save, the map opens without the popup.
			Restart();
			MenuReady();
			Do("tap MainMenu/Background", "wait 3");
			Assert.Equal("map", Application.loadedLevelName);
			Assert.Null(At("UI Root (2D)/ConnectToFB"));
		}
	}
}
