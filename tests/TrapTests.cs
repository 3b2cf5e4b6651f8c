using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary>Floors, traps and drivers in a battle of the example's "level" scene.</summary>
	public class TrapTests : Play {

		/// <summary>A battle on an island whose tower holds the given floors, bottom first.</summary>
		static void EnterBattle(string island, params Floor.Kind[] floors) {
			Engine.Step();
			At("Game").SetActive(false);
			HQ.strategy.worldState.markConqueredByPlayer(HQ.strategy.namedLocations["playerBase"]);
			IslandState state = HQ.center.mapState.islands[island];
			state.myTower = new TowerDefinition { name = island };
			foreach (Floor.Kind kind in floors) {
				state.myTower.floors.Add(new FloorDefinition { kind = kind, level = 1 });
			}
			HQ.center.prepareForAttack(state, 1);
			Engine.LoadScene("level");
			Do("wait 0.1");
		}

		/// <summary>An enemy of the sheet standing on the path at a floor's waypoint.</summary>
		static NPC Enemy(string sheet, Waypoint at) {
			GameObject go = (GameObject)Object.Instantiate(Resources.Load("Agents/" + sheet), at.transform.position, Quaternion.identity);
			return go.GetComponent<NPC>();
		}

		static string Clip(Animation animation) {
			foreach (string clip in new[] { "close", "closed", "open", "opened", "idleup", "fall", "idledown", "pullup", "attack", "dance" }) {
				if (animation.IsPlaying(clip)) {
					return clip;
				}
			}
			return null;
		}

		[Fact]
		public void RoofDoorClosesBehindTheHeroAndOpensWhenHeLeaves() {
			EnterBattle("Island_4", Floor.Kind.CROSSBOW);
			Roof roof = Tower.sharedTower.roof;
			// The hero comes on at the roof's first waypoint: the door has closed behind him.
			Assert.Equal(1, roof.numGuests);
			Do("wait 0.5");
			Assert.Equal("closed", Clip(roof.animation));
			// He walks down until he is out of the roof's space: the door opens.
			for (int i = 0; i < 6 && roof.numGuests > 0; i++) {
				Do("tap UI Root (2D)/InGameUI/MoveRight");
				for (int f = 0; f < 30 && roof.numGuests > 0; f++) {
					Engine.Step();
				}
			}
			Assert.Equal(0, roof.numGuests);
			Assert.True(Game.manager.thePlayer.mytransform.position.y < roof.transform.position.y);
			Assert.Equal("open", Clip(roof.animation));
			Do("wait 0.5");
			Assert.Equal("opened", Clip(roof.animation));
		}

		[Fact]
		public void SackTrapDropsHoldsAndHitsThenCoolsDown() {
			EnterBattle("Island_4", Floor.Kind.SACK_TRAP);
			int drops = 0;
			EventManager.manager.sackTrapOnFire += () => drops++;
			Floor floor = Tower.sharedTower.floors[0];
			SackTrap sack = floor.GetComponentInChildren<SackTrap>();
			Assert.Equal("idleup", Clip(sack.animation));
			// An orc walking up the path comes under the sack: it drops, holds him and hits him.
			NPC first = Enemy("Orc", floor.waypoints[26]);
			for (int f = 0; f < 90 && drops == 0; f++) {
				Engine.Step();
			}
			Assert.Equal(1, drops);
			Engine.Step();
			Assert.Equal("fall", Clip(sack.animation));
			Assert.Equal(10f, first.traits.health);
			Assert.True(first.IsConstrained(AgentAction.Kind.Move));
			Vector3 held = first.mytransform.position;
			// A second orc walking in while the sack is down is held and hit too.
			NPC second = Enemy("Orc", floor.waypoints[27]);
			Do("wait 0.5");
			Assert.Equal("idledown", Clip(sack.animation));
			Do("wait 1");
			Assert.Equal(held, first.mytransform.position);
			Assert.True(second.IsConstrained(AgentAction.Kind.Move));
			Assert.Equal(10f, second.traits.health);
			// After its stay time (3 s) it pulls up and lets them go.
			Do("wait 1.5");
			Assert.Equal("pullup", Clip(sack.animation));
			Do("wait 0.5");
			Assert.Equal("idleup", Clip(sack.animation));
			Assert.False(first.IsConstrained(AgentAction.Kind.Move));
			Assert.NotEqual(held, first.mytransform.position);
			// Within its cooldown (4 s) an orc walks under it freely.
			NPC third = Enemy("Orc", floor.waypoints[26]);
			Do("wait 2.5");
			Assert.Equal(1, drops);
			Assert.Equal(20f, third.traits.health);
			Assert.True(third.mytransform.position.y > floor.waypoints[29].transform.position.y);
			// Cooled down, the next orc brings it down again.
			Do("wait 1.5");
			NPC fourth = Enemy("Orc", floor.waypoints[26]);
			Do("wait 2");
			Assert.Equal(2, drops);
			Assert.Equal(10f, fourth.traits.health);
		}

		[Fact]
		public void SacrificialFloorReleasesItsDemonAfterThreeKillsAndCountsAgainWhenItFalls() {
			EnterBattle("Island_4", Floor.Kind.SACRIFICIAL);
			SacrificialFloor floor = (SacrificialFloor)Tower.sharedTower.floors[0];
			Agent demon = floor.joinedAlly;
			Assert.False(demon.gameObject.activeSelf);
			Assert.DoesNotContain(demon, Game.manager.playerAndAllies);
			Assert.True(floor.dormantDemon.gameObject.activeSelf);
			// Each kill on the floor fills the liquid a step.
			Enemy("Orc", floor.waypoints[10]).TakeDamage(1000f, null);
			Do("wait 1");
			Assert.Equal(2f / 3f, floor.liquid.localScale.y, 3);
			Enemy("Orc", floor.waypoints[12]).TakeDamage(1000f, null);
			Do("wait 1");
			Assert.Equal(1f, floor.liquid.localScale.y, 3);
			Assert.False(demon.gameObject.activeSelf);
			// The third releases the demon at the eighth waypoint, walking down, an ally.
			Enemy("Orc", floor.waypoints[14]).TakeDamage(1000f, null);
			Assert.True(demon.gameObject.activeSelf);
			Assert.True(SacrificialFloor.tutorialL17T1DemonReleased);
			Assert.Equal(floor.waypoints[7].transform.position, demon.mytransform.position);
			Assert.Equal(EDirection.DOWN, demon.driver.state.direction);
			Assert.Contains(demon, Game.manager.playerAndAllies);
			Assert.False(floor.dormantDemon.gameObject.activeSelf);
			Assert.Equal(0f, floor.liquid.localScale.y);
			Do("wait 1");
			Assert.True(demon.mytransform.position.y < floor.waypoints[7].transform.position.y);
			// Kills while the demon is out do not count.
			Enemy("Orc", floor.waypoints[14]).TakeDamage(1000f, null);
			Do("wait 1");
			Assert.Equal(0f, floor.liquid.localScale.y);
			// When the demon falls the statue comes back and counting starts over.
			demon.TakeDamage(1000f, null);
			Do("wait 1");
			Assert.False(demon.gameObject.activeSelf);
			Assert.True(floor.dormantDemon.gameObject.activeSelf);
			Enemy("Orc", floor.waypoints[10]).TakeDamage(1000f, null);
			Do("wait 1");
			Assert.Equal(2f / 3f, floor.liquid.localScale.y, 3);
		}

		[Fact]
		public void SeducerTrapTurnsOneEnemyInRangeIntoAnAllyForFifteenSecondsEvery16() {
			EnterBattle("Island_4", Floor.Kind.SEDUCER);
			Floor floor = Tower.sharedTower.floors[0];
			SeducerTrap seducer = floor.GetComponentInChildren<SeducerTrap>();
			// A baron (not seducible) and an orc wait in its reach.
			NPC baron = Enemy("BaronNecroTutorial", floor.waypoints[15]);
			NPC orc = Enemy("Orc", floor.waypoints[14]);
			baron.Receive(Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM);
			orc.Receive(Message.TUTORIAL_STOP_ENEMIES_ON_BOTTOM);
			// Sturdy enough to outlive the fights its change of side brings.
			orc.traits.health = 1000f;
			Do("wait 15");
			Assert.True(orc.kind.isOfAgentKind(AgentSheet.Kind.ENEMY));
			Do("wait 1.2");
			Assert.True(orc.kind.isOfAgentKind(AgentSheet.Kind.ALLY));
			Assert.False(orc.kind.isOfAgentKind(AgentSheet.Kind.ENEMY));
			Assert.Contains(orc, Game.manager.playerAndAllies);
			Assert.True(baron.kind.isOfAgentKind(AgentSheet.Kind.ENEMY));
			Assert.Contains(Clip(seducer.animation), new[] { "attack", "dance" });
			Do("wait 13.5");
			Assert.True(orc.kind.isOfAgentKind(AgentSheet.Kind.ALLY));
			Do("wait 1.5");
			Assert.True(orc.kind.isOfAgentKind(AgentSheet.Kind.ENEMY));
			Assert.Contains(orc, Game.manager.enemies);
		}

		[Fact]
		public void CircularDriverCirclesTheDragonRoundTheTowerInGameTimeFacingTheCamera() {
			HQ.center.playerState.battleDragon = new BredDragon("Red Dragon");
			HQ.center.mapState.powerItemStates[33].currentLevel = 1;
			EnterBattle("Island_4", Floor.Kind.CROSSBOW);
			Agent dragon = Game.manager.dragon;
			Assert.IsType<CircularDriver>(dragon.driver);
			Vector3 from = dragon.mytransform.position;
			float radius = new Vector3(from.x, 0, from.z).magnitude;
			Assert.True(radius > 0.1f);
			Do("wait 1");
			Vector3 to = dragon.mytransform.position;
			// 20 degrees a second (its speed) round the axis, at the same height and distance.
			Assert.Equal(from.y, to.y, 3);
			Assert.Equal(radius, new Vector3(to.x, 0, to.z).magnitude, 3);
			double turned = System.Math.Acos(Vector3.Dot(new Vector3(from.x, 0, from.z), new Vector3(to.x, 0, to.z)) / (radius * radius)) * 180 / System.Math.PI;
			Assert.Equal(dragon.traits.speed, turned, 0);
			Vector3 facing = dragon.mytransform.rotation * Vector3.forward;
			Vector3 cameraBack = Camera.main.transform.rotation * Vector3.back;
			Assert.True((facing - cameraBack).magnitude < 0.001f);
			// Paused, game time stands still and so does the dragon.
			Game.manager.Pause(true);
			Do("wait 1");
			Assert.Equal(to, dragon.mytransform.position);
		}

		static Constraint Restriction(AgentAction.Kind action, float seconds) {
			Constraint constraint = new Constraint();
			constraint.kind = Constraint.Kind.ACTION;
			constraint.actionKind = action;
			constraint.lifeTime = seconds;
			return constraint;
		}

		[Fact]
		public void ConstraintIsAddedOrExtendsAnEqualOneAndLiftsInTime() {
			EnterBattle("Island_4", Floor.Kind.CROSSBOW);
			NPC orc = Enemy("Orc", Tower.sharedTower.roof.waypoints[2]);
			Do("wait 0.1");
			Restriction(AgentAction.Kind.Move, 1f).ApplyTo(orc);
			Assert.Single(orc.constraints);
			Do("wait 0.5");
			Vector3 held = orc.mytransform.position;
			// An equal restriction extends the one there: 0.5 s left plus 1 s.
			Restriction(AgentAction.Kind.Move, 1f).ApplyTo(orc);
			Assert.Single(orc.constraints);
			Do("wait 1.2");
			Assert.True(orc.IsConstrained(AgentAction.Kind.Move));
			Assert.Equal(held, orc.mytransform.position);
			Do("wait 0.4");
			Assert.Empty(orc.constraints);
			Assert.False(orc.IsConstrained(AgentAction.Kind.Move));
			Do("wait 0.5");
			Assert.NotEqual(held, orc.mytransform.position);
			// A restriction of an action the agent does not have is not laid on it.
			orc.actions.Remove(AgentAction.Kind.Attack);
			Constraint attack = Restriction(AgentAction.Kind.Attack, 1f);
			attack.ApplyTo(orc);
			Assert.True(attack.finished);
			Assert.Empty(orc.constraints);
		}
	}
}
