/*
 * Drives the battle ("level") scene end to end through the Play base class's Do, Tap, EnterBattle
 * and WaitForScene. Each test first sets save state on HQ.center, such as gems, item levels or the
 * battle dragon, so the battle starts with it. It then enters a battle and issues scripted taps
 * and waits. It checks the HUD through InGameUI.manager and the game core through Game.manager,
 * WaveManager.manager and Tower.sharedTower. Waits advance game time, so fill amounts, ore and
 * cooldowns are checked against the seconds waited.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary>The battle ("level" scene), its game core and its HUD.</summary>
	public class BattleTests : Play {

		/// <summary>
		/// Prefix put before every path given to Tap, so those paths are relative to the in-game UI
		/// object; it ends with a slash so a child path can be appended directly.
		/// </summary>
		const string Hud = "UI Root (2D)/InGameUI/";

		/// <summary>The dragon joins the battle: unlocked, chosen, with the gems given.</summary>
		static void WithDragon(int gems) {
			// Called before EnterBattle in each test that uses it, so the battle starts with the
			// dragon as the third power slot.
			HQ.center.currency.gems = gems;
			HQ.center.playerState.battleDragon = new BredDragon("Red Dragon");
			HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.RED_DRAGON].currentLevel = 1;
		}

		static void Tap(string hudPath) {
			Do("tap " + Hud + hudPath);
		}

		/// <summary>
		/// These accessors read the current singletons on each use, so after a replay they follow
		/// the new Game.manager rather than the old one.
		/// </summary>
		static InGameUI UI {
			get { return InGameUI.manager; }
		}

		static HumanPlayer Hero {
			get { return Game.manager.thePlayer; }
		}

		/// <summary>Ore and gems count up, waves, power slots with prices, cooldown fill after a use.</summary>
		[Fact]
		public void HudCountsOreAndGemsAndShowsWavesPowersPricesAndCooldowns() {
			WithDragon(30);
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT, PowerSheet.Kind.FOOTMAN);
			// Ore counts up on the label: just after entering it is somewhere from 1 to 99, and
			// two seconds later it reads the full 100.
			Assert.InRange(int.Parse(UI.oreLabel.text), 1, 99);
			Do("wait 2");
			Assert.Equal("100", UI.oreLabel.text);
			Assert.Equal("30", UI.gemLabel.text);
			Assert.Equal("3", UI.totalWavesLabel.text);
			Assert.Equal("power_knight_1", UI.p1on.spriteName);
			Assert.Equal("FOOTMAN", UI.p2on.spriteName);
			// The footman's slot shows its ore price of 20.
			Assert.Equal("20", UI.p2priceLabel.text);
			Assert.Equal("dragon_red", UI.p3on.spriteName);
			// The dragon's slot shows no price at first; the powers test shows its first breath
			// costs no gems.
			Assert.False(UI.p3priceLabel.gameObject.activeSelf);
			Assert.Equal(1f, UI.p1on.fillAmount);
			Tap("PowersMenu/Power1/Button");
			// Just after the use the knight's slot is nearly empty. Six seconds later it is about
			// half full, and after 12.1 seconds in all it is full, which fits a cooldown of about
			// 12 seconds (6 / 12 = 0.5).
			Assert.True(UI.p1on.fillAmount < 0.05f);
			Do("wait 6");
			Assert.InRange(UI.p1on.fillAmount, 0.45f, 0.55f);
			Do("wait 6.1");
			Assert.Equal(1f, UI.p1on.fillAmount);
		}

		/// <summary>The countdown ring and the wave's name, the progress bar, "+N" ore for an early call.</summary>
		[Fact]
		public void WavesCountDownShowTheirNameAndProgressAndPayForAnEarlyCall() {
			HQ.center.playerState.zeppelinIslandName = "Island_4";
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Assert.True(UI.waveButton.gameObject.activeSelf);
			Do("wait 2");
			// Two seconds into the countdown before the first wave, the ring is between 0.2 and
			// 0.35 full.
			Assert.InRange(UI.waveButtonFill.fillAmount, 0.2f, 0.35f);
			Assert.True(UI.nextWaveArrowGreen.gameObject.activeSelf);
			int ore = Game.manager.Ore;
			Tap("WaveButton");
			// The bonus label reads like "+11"; TrimStart drops the plus sign before parsing, and
			// the ore must have grown by exactly that bonus.
			int bonus = int.Parse(UI.oreWaveStartedBonus.text.TrimStart('+'));
			Assert.InRange(bonus, 10, 12);
			Assert.Equal(ore + bonus, Game.manager.Ore);
			Assert.Equal("1", UI.counterWavesLabel.text);
			Do("wait 0.5");
			Assert.True(UI.waveLabel.gameObject.activeSelf);
			Assert.Equal("Wave 1", UI.waveLabel.text);
			Do("wait 5");
			// Compared to three decimals with 4 divided by the wave's totalEnemies; for a wave of
			// 8 enemies that would be 0.5.
			Assert.Equal(4f / WaveManager.manager.totalEnemies, UI.waveProgressBar.value, 3);
			Assert.True(UI.waveButton.gameObject.activeSelf);
		}

		/// <summary>A floor built for its price ("Floors built: N"); the hero's floor upgraded up to the shop's level.</summary>
		[Fact]
		public void BuildingTakesOreAndUpgradingRaisesTheHerosFloorUpToTheShopLevel() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			// Worked ore: the battle starts at 100 and the first floor costs 60, leaving 40. The
			// next floor's price then rises to 70.
			Assert.Equal("60", UI.buildPanel.floorPrices[0].text);
			Tap("BuildPanel/Floor1Button");
			Assert.Equal(40, Game.manager.Ore);
			// The floor must appear both in the battle's shared tower and in the island's saved
			// tower.
			Assert.Equal(Floor.Kind.CROSSBOW, Assert.Single(Tower.sharedTower.floors).kind);
			Assert.Single(HQ.center.currentIsland.myTower.floors);
			Assert.Contains(Hud + "TowerHeightNotify: Floors built: 1", Shown);
			Assert.Equal("70", UI.buildPanel.floorPrices[0].text);

			// The shop level is raised to 2 and 100 ore is added (40 + 100 = 140). Moving right
			// for 1.5 seconds puts the hero on floor 0, where the upgrade button appears with a
			// price of 90.
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.CROSSBOW].currentLevel = 2;
			HQ.center.currency.ore += 100;
			Tap("MoveRight");
			Do("wait 1.5");
			Assert.Equal(0, Tower.sharedTower.HeroFloor());
			Assert.True(UI.upgradeFloorButton.gameObject.activeSelf);
			Assert.Equal("90", UI.upgradeFloorPrice.text);
			Tap("UpgradeFloorButton");
			// 140 - 90 = 50 ore left. The floor now matches the shop's level 2 in both towers, so
			// the upgrade button hides.
			Assert.Equal(50, Game.manager.Ore);
			Assert.Equal(2, Tower.sharedTower.floors[0].level);
			Assert.Equal(2, HQ.center.currentIsland.myTower.floors[0].level);
			Assert.False(UI.upgradeFloorButton.gameObject.activeSelf);
		}

		/// <summary>An item fights with the shop's numbers for the level it is at: a footman of the shop's level, a floor upgraded in battle.</summary>
		[Fact]
		public void ShopUpgradesChangeWhatTheFootmanAndAFloorDoInBattle() {
			HQ.center.mapState.powerItemStates[(int)PowerSheet.Kind.FOOTMAN].currentLevel = 2;
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.CROSSBOW].currentLevel = 2;
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.FOOTMAN);
			Tap("PowersMenu/Power1/Button");
			// The summon adds the second entry of playerAndAllies, and a shop-level-2 footman has
			// 150 health.
			Assert.Equal(150f, Game.manager.playerAndAllies[1].traits.health);
			Tap("BuildPanel/Floor1Button");
			HQ.center.currency.ore += 100;
			Tap("MoveRight");
			Do("wait 1.5");
			Tap("UpgradeFloorButton");
			// A troll is placed at a tower waypoint. After half a second, its expected health is
			// written as 60 - 25 × 0.9 = 37.5, compared to three decimals.
			Agent troll = WaveManager.manager.CreateAgent("Troll", Tower.sharedTower.WaypointAt(0, 20).transform.position);
			Do("wait 0.5");
			Assert.Equal(60f - 25f * 0.9f, troll.traits.health, 3);
		}

		/// <summary>A power slot's power; footman and mage for ore with cooldowns; dragon breaths free, then gems.</summary>
		[Fact]
		public void PowersFootmanMageAndDragonBreathsCostAndCoolDown() {
			WithDragon(20);
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT, PowerSheet.Kind.FOOTMAN);
			Agent troll = WaveManager.manager.CreateAgent("Troll", Tower.sharedTower.WaypointAt(int.MaxValue, 3).transform.position);
			Tap("PowersMenu/Power1/Button");
			// Expected health after the knight's power: 60 - 30 × 0.9 = 33, to three decimals.
			Assert.Equal(60f - 30f * 0.9f, troll.traits.health, 3);

			// The footman costs 20 of the 100 ore (80 left) and adds a second member to
			// playerAndAllies. A second tap inside its cooldown changes neither.
			Tap("PowersMenu/Power2/Button");
			Assert.Equal(80, Game.manager.Ore);
			Assert.Equal(2, Game.manager.playerAndAllies.Count);
			Tap("PowersMenu/Power2/Button");
			Assert.Equal(80, Game.manager.Ore);
			// With 20 gems, the dragon's first breath is free: gems stay at 20 and the dragon
			// enters BREATHING.
			Tap("PowersMenu/Power3/Button");
			Assert.Equal(20, Game.manager.Gems);
			Assert.Equal(Dragon.State.BREATHING, ((Dragon)Game.manager.dragon).getState());

			// After 10.1 seconds the footman can be bought again for another 20 ore. The dragon's
			// next breath now shows a price of 5 gems and takes 20 down to 15.
			Do("wait 10.1");
			int ore = Game.manager.Ore;
			Tap("PowersMenu/Power2/Button");
			Assert.Equal(ore - 20, Game.manager.Ore);
			Assert.Equal("5", UI.p3priceLabel.text);
			Tap("PowersMenu/Power3/Button");
			Assert.Equal(15, Game.manager.Gems);

			Do("wait 10.5");
			// Ore is set to 150 before each mage summon. The first summon costs 100 (150 → 50) and
			// empties the button's fill. The second falls inside the cooldown and leaves the reset
			// 150 untouched.
			HQ.center.currency.ore = 150;
			Tap("SummonMage");
			Assert.Equal(50, Game.manager.Ore);
			Assert.Equal(0f, UI.summonMageButton.fillAmount, 1);
			HQ.center.currency.ore = 150;
			Tap("SummonMage");
			Assert.Equal(150, Game.manager.Ore);
		}

		/// <summary>The base's bar and blink follow its health; under 30% the bar pulses.</summary>
		[Fact]
		public void BaseHealthBarBlinksAndPulsesUnderThirtyPercent() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			// The base's icon and bar stay hidden until the base is damaged.
			Assert.False(UI.baseIconAndHealthBar.gameObject.activeSelf);
			Game.manager.theBase.TakeDamage(40f, null);
			Do("wait 0.1");
			Assert.True(UI.baseIconAndHealthBar.gameObject.activeSelf);
			// The fills of 0.6 after 40 damage and 0.25 after 75 in all fit a maximum of 100: (100
			// - 40) / 100 and (100 - 75) / 100.
			Assert.Equal(0.6f, UI.baseHealthBar.fillAmount, 3);
			Assert.True(UI.baseBlink.gameObject.activeSelf);
			Assert.False(UI.baseIconAndHealthBar.GetComponent<TweenScale>().enabled);
			Do("wait 0.4");
			// The blink is gone within half a second of the hit.
			Assert.False(UI.baseBlink.gameObject.activeSelf);
			Game.manager.theBase.TakeDamage(35f, null);
			Assert.Equal(0.25f, UI.baseBlink.fillAmount, 3);
			// At 25%, under the 30% line, the bar's TweenScale is on; at 60% it was off.
			Assert.True(UI.baseIconAndHealthBar.GetComponent<TweenScale>().enabled);
		}

		/// <summary>Revive by video (once), by gems (doubling); short of gems the unpaid store revives nothing; declining loses.</summary>
		[Fact]
		public void ReviveByVideoThenByGemsDoublingAndUnpaidStoreRevivesNothing() {
			// 12 gems is enough for one 10-gem revive but not for a 20-gem one.
			HQ.center.currency.gems = 12;
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Hero.TakeDamage(1000f, null);
			// After the hero dies, 1.2 seconds pass before the game pauses under the revive menu;
			// the price label is read a second later.
			Do("wait 1.2");
			Assert.True(Game.manager.isPaused);
			Assert.True(UI.reviveMenu.activeSelf);
			Do("wait 1");
			// On the first death the label reads 5 and the free button is shown; the free revive
			// leaves the gems at 12.
			Assert.Equal("5", UI.gemNumberLabel.text);
			Assert.True(UI.reviveFreeButton.gameObject.activeSelf);
			Tap("ReviveMenu/FreeButton");
			Do("wait 0.5");
			Assert.False(Hero.isDead);
			Assert.False(Game.manager.isPaused);
			Assert.False(UI.reviveMenu.activeSelf);
			Assert.Equal(12, Game.manager.Gems);

			Hero.TakeDamage(1000f, null);
			Do("wait 1.2", "wait 1");
			// Second death: there is no free button and the price is 10, so paying leaves 12 - 10
			// = 2.
			Assert.Equal("10", UI.gemNumberLabel.text);
			Assert.False(UI.reviveFreeButton.gameObject.activeSelf);
			Tap("ReviveMenu/YesButton");
			Do("wait 0.5");
			Assert.False(Hero.isDead);
			Assert.Equal(2, Game.manager.Gems);

			Hero.TakeDamage(1000f, null);
			Do("wait 1.2", "wait 1");
			// Third death: the price is 20 with only 2 gems, so Yes revives nothing and the gems
			// stay at 2.
			Assert.Equal("20", UI.gemNumberLabel.text);
			Tap("ReviveMenu/YesButton");
			Do("wait 0.5");
			Assert.True(Hero.isDead);
			Assert.Equal(2, Game.manager.Gems);
			// The gem shop opened from the menu and shut unbought: the game stays paused, the countdown runs again.
			Tap("GemPlus");
			Do("wait 1", "tap UI Root (2D)/RealMoneyShop/GroupToMove/CloseButton", "wait 1");
			Assert.Null(RealMoneyShop.realMoneyShop);
			Assert.True(Game.manager.isPaused);
			float left = UI.reviveCDIcon.fillAmount;
			Do("wait 0.5");
			// The fill is sampled, then compared again half a second later.
			Assert.True(UI.reviveCDIcon.fillAmount < left);
			Tap("ReviveMenu/NoButton");
			Do("wait 0.5");
			EndSequence end = UI.endSequence.GetComponent<EndSequence>();
			Assert.True(end.completeLoseScreen.activeSelf);
			// The declined revive's purchase ends with the menu: a store's later success revives nothing.
			Assert.False(RealMoneyShop.shopWithoutRMStore);
		}

		/// <summary>The revive menu counts down in real time and then ends the battle.</summary>
		[Fact]
		public void ReviveMenuRunningOutOfTimeEndsTheBattle() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Hero.TakeDamage(1000f, null);
			// The countdown runs in real time under the pause: 2.5 seconds into the menu the icon
			// is about half full. Three seconds more brings the lose screen and unpauses the game,
			// which fits a countdown of about 5 seconds.
			Do("wait 1.2", "wait 2.5");
			Assert.InRange(UI.reviveCDIcon.fillAmount, 0.4f, 0.6f);
			Assert.True(Game.manager.isPaused);
			Do("wait 3");
			Assert.True(UI.endSequence.GetComponent<EndSequence>().completeLoseScreen.activeSelf);
			Assert.False(Game.manager.isPaused);
		}

		/// <summary>Pause and resume (button and back button), replay, quit to the map.</summary>
		[Fact]
		public void PauseResumeReplayAndQuitToTheMap() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Tap("PauseButton");
			Assert.True(Game.manager.isPaused);
			// Pausing stops game time by setting timeScale to 0.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(UI.pausePanel.activeSelf);
			Tap("PausePanel/Resume");
			Assert.False(Game.manager.isPaused);
			Assert.False(UI.pausePanel.activeSelf);
			// The back button toggles the same pause panel on and off as the pause button and
			// Resume.
			Do("tap BackButtonMenager.BackButtonPressed");
			Assert.True(Game.manager.isPaused);
			Assert.True(UI.pausePanel.activeSelf);
			Do("tap BackButtonMenager.BackButtonPressed");
			Assert.False(Game.manager.isPaused);
			Assert.False(UI.pausePanel.activeSelf);

			// Replay reloads the level scene. After 3 seconds a different Game.manager must exist,
			// and it starts unpaused.
			Game before = Game.manager;
			Tap("PauseButton");
			Tap("PausePanel/Replay");
			Do("wait 3");
			Assert.Equal("level", Application.loadedLevelName);
			Assert.NotSame(before, Game.manager);
			Assert.False(Game.manager.isPaused);

			Tap("PauseButton");
			Tap("PausePanel/Quit");
			WaitForScene("map");
		}

		/// <summary>The tutorial battle starts from the menu on a first start; quitting it goes to the menu.</summary>
		[Fact]
		public void TheTutorialBattleStartsFromTheMenuAndQuitsToTheMenu() {
			// On a first start, the menu's background tap goes straight to the level scene on
			// playerBase, with a single floor, instead of the map. Quitting from there returns to
			// the menu.
			MenuReady();
			Do("tap MainMenu/Background");
			WaitForScene("level");
			Do("wait 1");
			Assert.Equal("playerBase", HQ.center.currentIsland.name);
			Assert.Equal(int.MaxValue, Tower.sharedTower.HeroFloor());
			Assert.Single(Tower.sharedTower.floors);
			Tap("PauseButton");
			Tap("PausePanel/Quit");
			WaitForScene("menu");
		}

		/// <summary>Killing every wave wins, conquers the island and clears the shots; back to the map.</summary>
		[Fact]
		public void KillingEveryWaveWinsConquersTheIslandAndGoesToTheMap() {
			EnterBattle("Island_5", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			EndSequence end = UI.endSequence.GetComponent<EndSequence>();
			Projectile shot = null;
			// At most 200 rounds of half a second each (100 seconds of game time), stopping as
			// soon as the win screen shows.
			for (int i = 0; i < 200 && !end.completeWinScreen.activeSelf; i++) {
				// Iterates a ToArray copy, so the loop still runs if killed enemies leave the
				// list.
				foreach (Character enemy in Game.manager.enemies.ToArray()) {
					// Only one projectile is fired, at the first enemy met; it must be deactivated
					// once the battle is won.
					if (shot == null) {
						shot = ProjectileFactory.factory.Fire(Hero, enemy, Hero.currentWeapon, 0.01f);
					}
					enemy.TakeDamage(1000f, Hero);
				}
				Do("wait 0.5");
			}
			Assert.True(end.completeWinScreen.activeSelf);
			Assert.False(shot.gameObject.activeSelf);
			Assert.True(HQ.strategy.worldState.conqueredByPlayer(HQ.strategy.namedLocations["Island_5"]));
			WaitForScene("map");
		}

		/// <summary>The base's fall loses, puts the tower back and goes to the map.</summary>
		[Fact]
		public void TheBasesFallLosesAndPutsTheTowerBack() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Do("wait 2");
			Tap("BuildPanel/Floor1Button");
			Assert.Single(HQ.center.currentIsland.myTower.floors);
			Game.manager.theBase.TakeDamage(1000f, null);
			Do("wait 0.1");
			Assert.True(UI.endSequence.GetComponent<EndSequence>().completeLoseScreen.activeSelf);
			Assert.True(UI.baseCracked.gameObject.activeSelf);
			// The lose takes the floor built in this battle off the island's saved tower and
			// leaves the island unconquered.
			Assert.Empty(HQ.center.currentIsland.myTower.floors);
			Assert.False(HQ.strategy.worldState.conqueredByPlayer(HQ.strategy.namedLocations["Island_4"]));
			WaitForScene("map");
		}

		/// <summary>The sound toggles switch music and effects and show it; the leaderboard opens.</summary>
		[Fact]
		public void SoundTogglesAndLeaderboard() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			Tap("PauseButton");
			Assert.True(UI.toggleMusic.gameObject.activeSelf);
			Tap("PausePanel/Music");
			Assert.Equal(0f, HQ.GetLevelMusicVolume());
			Assert.False(UI.toggleMusic.gameObject.activeSelf);
			Tap("PausePanel/SFX");
			Assert.Equal(0f, HQ.GetLevelSFXVolume());
			Assert.False(UI.toggleSFX.gameObject.activeSelf);
			Tap("PausePanel/Music");
			Assert.Equal(1f, HQ.GetLevelMusicVolume());
			Assert.True(UI.toggleMusic.gameObject.activeSelf);
			// Console output is captured around the leaderboard tap, where the showing is printed.
			// The finally block puts the console back even if the tap throws.
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try {
				Tap("PausePanel/Leaderboard");
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("leaderboard shown", output.ToString());
			// Music was switched back on above; this puts SFX back on as well, so both end at
			// volume 1.
			HQ.SetLevelSFXVolume(1f);
		}

		/// <summary>The scripted camera pans up to the dragon, stops on top, and hands control back below.</summary>
		[Fact]
		public void CameraPansUpToTheDragonAndBackToTheHero() {
			WithDragon(0);
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT);
			ScriptableCamera pan = UI.scriptableCamera;
			CameraCtrl control = pan.GetComponent<CameraCtrl>();
			// The dragon is hidden first; by the time the pan reaches the top it must be active
			// again.
			Game.manager.dragon.gameObject.SetActive(false);
			pan.StartMovingFromHeroToTopOfTower();
			Assert.False(control.enabled);
			// The hero's position is recorded before a move tap; while the pan has control the tap
			// must not move the hero.
			Vector3 heroAt = Hero.mytransform.position;
			Tap("MoveLeft");
			// Up to 300 single frames for the pan to reach the top of the tower.
			for (int i = 0; i < 300 && !pan.onTopOfTower(); i++) {
				Engine.Step();
			}
			Assert.True(pan.onTopOfTower());
			Assert.True(pan.hasControl());
			// On top, the camera sits 3.6 to 4.6 units above the dragon.
			Assert.InRange(pan.transform.position.y, Game.manager.dragon.transform.position.y + 3.6f, Game.manager.dragon.transform.position.y + 4.6f);
			Assert.True(Game.manager.dragon.gameObject.activeSelf);
			Assert.Equal(heroAt, Hero.mytransform.position);
			pan.StartMovingFromTopOfTowerToHero();
			for (int i = 0; i < 300 && !pan.onBottomOfTower(); i++) {
				Engine.Step();
			}
			// Back at the bottom, CameraCtrl is enabled again, the pan gives up control, and a
			// move tap moves the hero.
			Assert.True(control.enabled);
			Assert.False(pan.hasControl());
			Tap("MoveLeft");
			Do("wait 0.5");
			Assert.NotEqual(heroAt, Hero.mytransform.position);
		}
	}
}
