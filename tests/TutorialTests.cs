using System.IO;
using UnityEngine;
using Xunit;
using State = TutorialControl.TutorialState;

namespace Tests {

	/// <summary>The in-battle tutorial and its character bubble, in the example's "level" scene.</summary>
	public class TutorialTests : Play {

		const string Bubble = "UI Root (2D)/CharacterBubble";

		static CharacterBubble Speech {
			get { return CharacterBubble.characterBubble; }
		}

		static TutorialControl Tutorial {
			get { return TutorialControl.shared; }
		}

		/// <summary>Runs frames until the tutorial is in the state (at most the seconds given).</summary>
		static void WaitFor(State state, float seconds = 30f) {
			for (int i = 0; i < seconds * 30 && Tutorial.tutorialState != state; i++) {
				Engine.Step();
			}
			Assert.Equal(state, Tutorial.tutorialState);
		}

		/// <summary>Runs frames until the bubble has its text up (at most the seconds given).</summary>
		static void WaitForText(string text, float seconds = 15f) {
			for (int i = 0; i < seconds * 30 && !(CharacterBubble.IsOnScreen() && Speech.label.text == text); i++) {
				Engine.Step();
			}
			Assert.Equal(text, Speech.label.text);
			Assert.True(CharacterBubble.IsOnScreen());
		}

		static NPC Enemy(string sheet, Waypoint at) {
			GameObject go = (GameObject)Object.Instantiate(Resources.Load("Agents/" + sheet), at.transform.position, Quaternion.identity);
			return go.GetComponent<NPC>();
		}

		[Fact]
		public void CharacterBubbleShowsAfterItsDelayAndHidesOnTapOrByItself() {
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW });
			int started = 0;
			int finished = 0;
			EventManager.manager.tutorialStepStartedDelegate += () => started++;
			EventManager.manager.tutorialStepFinishedDelegate += () => finished++;
			CharacterBubble.Show("Hello, father.", 0.5f, CharacterBubble.ShowIcon.KING, true, 0f, false, false, CharacterBubble.Side.LEFT, CharacterBubble.BubbleLocator.NONSENSE);
			Do("wait 0.4");
			Assert.True(Speech.gameObject.activeSelf);
			Assert.Equal("", Speech.label.text);
			Assert.Equal(0, started);
			WaitForText("Hello, father.", 1f);
			Assert.Equal(1, started);
			Assert.Equal(Speech.locatorNonsense.transform.position, Speech.transform.position);
			Assert.True(Speech.leftCharacter.gameObject.activeSelf);
			Assert.False(Speech.rightCharacter.gameObject.activeSelf);
			Assert.Equal("tut_bubble_king", Speech.leftCharacter.spriteName);
			Assert.Contains(Bubble + "/Label: Hello, father.", Shown);
			// Within the first second a tap does nothing; then the tap hint shows and a tap hides it.
			Do("tap " + Bubble + "/FullScreenTap", "wait 0.5");
			Assert.True(CharacterBubble.IsOnScreen());
			Do("wait 0.5");
			Assert.True(Speech.tapToContinue.gameObject.activeSelf);
			Do("tap " + Bubble + "/FullScreenTap", "wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.Equal(1, finished);
			// Without a tap it goes by itself after its stay time.
			CharacterBubble.Show("Help! Help!", 0f, CharacterBubble.ShowIcon.PRINCESS, false, 2f, false, true, CharacterBubble.Side.RIGHT, CharacterBubble.BubbleLocator.PRINCESS);
			WaitForText("Help! Help!", 1f);
			Assert.Equal("tut_bubble_princess_distressed", Speech.rightCharacter.spriteName);
			Assert.Equal("tut_txtbaloon2", Speech.speechBubble.spriteName);
			Assert.Equal(Speech.locatorPrincess.transform.position, Speech.transform.position);
			Do("tap " + Bubble + "/FullScreenTap", "wait 1.5");
			Assert.True(CharacterBubble.IsOnScreen());
			Do("wait 1");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.Equal(2, started);
			Assert.Equal(2, finished);
		}

		[Fact]
		public void FirstBattleRunsItsTwelveStepsAndTheKingFalls() {
			MenuReady();
			Do("tap MainMenu/Background");
			WaitFor(State.LVL1_TUT1_TOO_OLD_TO_FIGHT, 5f);
			Assert.Contains("UI Root (2D)/TowerBubble/Label: Father, stop, you’re too old to fight!", Shown);
			WaitFor(State.LVL1_TUT2_KING_RESPONSE, 6f);
			WaitForText("Nonsense, child. I will take care of this.");
			Assert.Equal("tut_bubble_king", Speech.leftCharacter.spriteName);
			// Step 3 waits for the hero to walk: down the tower, a few touches.
			WaitFor(State.LVL1_TUT3_LEFT_AND_RIGHT, 6f);
			WaitForText("Touch the bottom of the screen to move left and right");
			Do("wait 3");
			Assert.Equal(State.LVL1_TUT3_LEFT_AND_RIGHT, Tutorial.tutorialState);
			for (int i = 0; i < 6 && Tutorial.tutorialState == State.LVL1_TUT3_LEFT_AND_RIGHT; i++) {
				Do("tap UI Root (2D)/InGameUI/MoveRight", "wait 1");
			}
			Assert.True(HQ.center.tutorialState.L1T1_finished);
			// Step 4 ends on the third kill.
			WaitFor(State.LVL1_TUT4_ATTACK_ORCS, 2f);
			WaitFor(State.LVL1_TUT5_DROP_ESSENCE, 20f);
			Assert.True(HQ.center.tutorialState.L1T3_finished);
			WaitForText("Enemies drop essence ");
			Assert.True(Game.manager.isPaused);
			Do("wait 1.1", "tap " + Bubble + "/FullScreenTap");
			// Step 6: paused until the fireball floor is built.
			WaitFor(State.LVL1_TUT6_BUILD_DEFENSES, 2f);
			WaitForText("Use essence to build defenses!");
			Assert.True(Game.manager.isPaused);
			Do("tap UI Root (2D)/InGameUI/BuildPanel/Floor1Button");
			Assert.Equal(Floor.Kind.ROLLING_FIREBALL, Tower.sharedTower.floors[1].kind);
			Assert.False(Game.manager.isPaused);
			// Step 7 comes with the Baron; step 8 when his army nears the hero.
			WaitFor(State.LVL1_TUT7_BARON_IS_COMING, 10f);
			WaitForText("KILL THE KING!");
			Assert.Equal("tut_bubble_baron", Speech.rightCharacter.spriteName);
			WaitFor(State.LVL1_TUT8_USE_POWER, 20f);
			WaitForText("Use your powers to deal more damage!");
			Assert.True(Game.manager.isPaused);
			Do("tap UI Root (2D)/InGameUI/PowersMenu/Power1/Button");
			Assert.False(Game.manager.isPaused);
			WaitFor(State.LVL1_TUT9_WE_NEED_SPARKY, 10f);
			WaitForText("There’s too many of them! We need Sparky!");
			// Step 10: the camera is up with the dragon, the game paused until its breath.
			WaitFor(State.LVL1_TUT10_USE_DRAGON, 20f);
			WaitForText("Tap to use dragon breath.");
			Assert.True(Game.manager.isPaused);
			Do("tap UI Root (2D)/InGameUI/PowersMenu/Power2/Button");
			Assert.False(Game.manager.isPaused);
			WaitFor(State.LVL1_TUT11_YOUR_REIGN_IS_DONE, 15f);
			WaitForText("You think I will be defeated so easily? Your reign is done, old-timer.");
			WaitFor(State.LVL1_TUT12_FATHER_NOO, 30f);
			WaitForText("Father, noooo!");
			// The king's death ends the battle: on to the comic book at its page 1, the steps saved,
			// the lent Red Dragon given back.
			WaitFor(State.NONE, 10f);
			Assert.Equal(1, HQ.center.comicBookPage);
			WaitForScene("comicbook");
			string save = File.ReadAllText(Directory.GetFiles(saveDir)[0]);
			Assert.Contains("\"L1T1_finished\":true", save);
			Assert.Contains("\"L1T3_finished\":true", save);
			Assert.Contains("\"power:33\":0", save);
			Assert.Contains("\"battleDragon\":null", save);
		}

		[Fact]
		public void Island2SackTrapStepThenFootmanStep() {
			EnterBattle("Island_2", new[] { Floor.Kind.ROLLING_FIREBALL }, PowerSheet.Kind.KNIGHT, PowerSheet.Kind.FOOTMAN);
			Floor floor = Tower.sharedTower.floors[0];
			WaitFor(State.LVL2_TUT1_BOOBY_TRAP_BLOCK, 2f);
			WaitForText("The booby trap can block enemies’ advance!");
			Assert.Equal(Speech.locatorTrap.transform.position, Speech.transform.position);
			// The first wave is held on the bottom floor, below the sack.
			Assert.NotEmpty(Game.manager.enemies);
			Assert.Equal(floor.waypoints[23].transform.position, Game.manager.enemies[0].mytransform.position);
			Do("wait 2");
			Assert.Equal(floor.waypoints[23].transform.position, Game.manager.enemies[0].mytransform.position);
			Do("wait 1.1", "tap " + Bubble + "/FullScreenTap", "wait 0.5");
			// Let go, they walk into the sack; the footman step follows.
			int drops = 0;
			EventManager.manager.sackTrapOnFire += () => drops++;
			WaitFor(State.LVL2_TUT2_FOOTMAN_ASSIST, 2f);
			Do("wait 8");
			Assert.True(drops > 0);
			WaitForText("Footmen can assist you in battle!", 5f);
			Assert.True(Tutorial.arrowUseFootman.activeSelf);
			Assert.True(InGameUI.manager.p2button.gameObject.activeSelf);
			Do("wait 3");
			Assert.True(CharacterBubble.IsOnScreen());
			Do("tap UI Root (2D)/InGameUI/PowersMenu/Power2/Button", "wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.False(Tutorial.arrowUseFootman.activeSelf);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
		}

		[Fact]
		public void Island3BuildStepThenUpgradeStepWithItsOreGift() {
			// Before island 3 the player has upgraded the fireball floor in the shop.
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.ROLLING_FIREBALL].currentLevel = 2;
			EnterBattle("Island_3", new[] { Floor.Kind.ROLLING_FIREBALL, Floor.Kind.CROSSBOW }, PowerSheet.Kind.KNIGHT, PowerSheet.Kind.FOOTMAN);
			WaitFor(State.LVL3_TUT1_TIME_TO_REDECORATE, 2f);
			WaitForText("Time to remodel! First build the floor.");
			Assert.True(Tutorial.arrowBuildSackTower.activeSelf);
			int ore = Game.manager.Ore;
			Do("tap UI Root (2D)/InGameUI/BuildPanel/Floor1Button");
			Floor built = Tower.sharedTower.floors[1];
			Assert.Equal(Floor.Kind.ROLLING_FIREBALL, built.kind);
			int spent = ore - Game.manager.Ore;
			// The second floor's button stays hidden by the tutorial until the upgrade step ends.
			GameObject floor2Button = At("UI Root (2D)/InGameUI/BuildPanel/Floor2Button");
			Assert.False(floor2Button.activeSelf);
			// The upgrade step comes with 200 ore and points at the new floor.
			WaitFor(State.LVL3_TUT2_TAP_TO_UPGRADE, 2f);
			WaitForText("Good, now stand on the floor and tap to upgrade! Here, have some ore.", 4f);
			Assert.Equal(ore - spent + 200, Game.manager.Ore);
			Assert.True(Tutorial.effectInstance.activeSelf);
			// The hero walks down onto the floor; its upgrade button comes up and is tapped.
			for (int i = 0; i < 6 && !InGameUI.manager.upgradeFloorButton.gameObject.activeSelf; i++) {
				Do("tap UI Root (2D)/InGameUI/MoveRight", "wait 1");
			}
			Assert.True(Tutorial.arrowUpgradeTower.activeSelf);
			Do("tap UI Root (2D)/InGameUI/" + InGameUI.manager.upgradeFloorButton.name, "wait 0.5");
			Assert.Equal(2, Tower.sharedTower.floors[1].level);
			Assert.False(Speech.gameObject.activeSelf);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
			Assert.False(Tutorial.effectInstance.activeSelf);
			Assert.False(ChangeableFloor.tutorialBlockChangeIconL6t2);
			Assert.True(floor2Button.activeSelf);
		}

		[Fact]
		public void Island10DemonStepEndsWhenTheSacrificialFloorReleasesItsDemon() {
			EnterBattle("Island_10", new[] { Floor.Kind.CROSSBOW });
			SacrificialFloor floor = (SacrificialFloor)Tower.sharedTower.floors[0];
			WaitFor(State.LVL11_TUT1_RELEASE_DEMON, 2f);
			WaitForText("Kill three enemies on this floor to release a demon!");
			Assert.Equal("tut_bubble_princess_distressed", Speech.leftCharacter.spriteName);
			// The hero stands above the floor: the arrow points him down to it.
			Do("wait 0.1");
			Assert.True(Tutorial.rightMoveArrow.activeSelf);
			Assert.True(Tutorial.effectInstance.activeSelf);
			for (int i = 0; i < 2; i++) {
				Enemy("Orc", floor.waypoints[10 + i]).TakeDamage(1000f, null);
				Do("wait 0.5");
				Assert.True(CharacterBubble.IsOnScreen());
			}
			Enemy("Orc", floor.waypoints[14]).TakeDamage(1000f, null);
			Assert.True(floor.joinedAlly.gameObject.activeSelf);
			Do("wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
			Assert.False(SacrificialFloor.tutorialL17T1DemonReleased);
			Assert.False(Tutorial.effectInstance.activeSelf);
			Assert.False(Tutorial.rightMoveArrow.activeSelf);
			Assert.Contains(GameAnalyticsSDK.GameAnalytics.sent, e => e.Contains("LVL11_TUT1_RELEASE_DEMON"));
		}

		[Fact]
		public void HintsForHelpLowHealthAndBuilding() {
			HQ.center.mapState.islands["Island_4"].myTower = new TowerDefinition { name = "Island_4" };
			HQ.center.mapState.islands["Island_4"].myTower.floors.Add(new FloorDefinition { kind = Floor.Kind.SACK_TRAP, level = 1 });
			EnterBattle("Island_4", new[] { Floor.Kind.CROSSBOW });
			HumanPlayer hero = Game.manager.thePlayer;
			float roofY = Tower.sharedTower.roof.transform.position.y;
			for (int i = 0; i < 8 && hero.mytransform.position.y > roofY - 2f; i++) {
				Do("tap UI Root (2D)/InGameUI/MoveRight", "wait 1");
			}
			// The base is hit while the hero is far below the roof: the princess calls for help.
			NPC atTheTop = Enemy("Orc", Tower.sharedTower.roof.waypoints[3]);
			atTheTop.Receive(Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM);
			Game.manager.theBase.TakeDamage(5f, atTheTop);
			Assert.Equal(State.HELP_HELP, Tutorial.tutorialState);
			Do("wait 0.5");
			Assert.True(Speech.labelHelp.gameObject.activeSelf);
			Assert.True(CharacterBubble.IsOnScreen());
			Do("wait 1");
			Assert.True(CharacterBubble.IsOnScreen());
			// Once no enemy is up there, it goes.
			atTheTop.TakeDamage(1000f, null);
			Do("wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
			// Badly hurt with enemies about: the hint to step away shows, once.
			Enemy("Orc", Tower.sharedTower.floors[0].waypoints[5]).Receive(Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM);
			hero.TakeDamage(hero.traits.health * 0.8f / 0.95f, null);
			Assert.Equal(State.YOU_ARE_HURT, Tutorial.tutorialState);
			WaitForText("You're hurt! Move away from enemies and wait to regenerate!", 1f);
			Assert.True(Tutorial.leftMoveArrow.activeSelf);
			hero.traits.health = hero.traits.baseHealth * 0.5f;
			Do("wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.True(HQ.center.tutorialState.lowHealthTutorialDone);
			hero.TakeDamage(hero.traits.health * 0.8f / 0.95f, null);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
			// Island 5, wave 2 and nothing built yet: a reminder to build, until a floor is built.
			EnterBattle("Island_5", new[] { Floor.Kind.CROSSBOW });
			for (int i = 0; i < 60 * 30 && Tutorial.tutorialState != State.DONT_FORGET_TO_BUILD; i++) {
				Engine.Step();
			}
			Assert.Equal(1, WaveManager.manager.waveIndexGlobal);
			WaitForText("Don't forget to build floors!", 1f);
			Assert.True(Tutorial.arrowOre.activeSelf);
			Do("tap UI Root (2D)/InGameUI/BuildPanel/Floor1Button", "wait 0.5");
			Assert.False(Speech.gameObject.activeSelf);
			Assert.False(Tutorial.arrowOre.activeSelf);
			Assert.Equal(State.NONE, Tutorial.tutorialState);
		}
	}
}
