// The floor and trap prefabs, as tables: each floor kind at each level under "Floors/KIND_lvlN", and
// the roof under "Floors/Roof". The floor body (its trigger and its 32 waypoints) comes from
// LevelScene.FloorBody; here each floor gets what it holds: its shooter or trap, the sacrificial
// floor's liquid, statue and demon, the roof's door.
using System;
using UnityEngine;

namespace Example {

	public static class FloorPrefabs {

		public const int Levels = 4;

		public static void Register() {
			foreach (Floor.Kind kind in Enum.GetValues(typeof(Floor.Kind))) {
				for (int level = 1; level <= Levels; level++) {
					Floor.Kind k = kind;
					int l = level;
					Engine.RegisterPrefab("Floors/" + kind + "_lvl" + level, () => BuildFloor(k, l).gameObject);
				}
			}
			Engine.RegisterPrefab("Floors/Roof", () => BuildRoof().gameObject);
		}

		static Floor BuildFloor(Floor.Kind kind, int level) {
			string name = kind + "_lvl" + level;
			switch (kind) {
				case Floor.Kind.SACK_TRAP:
					Floor sackFloor = LevelScene.FloorBody<Floor>(name, kind);
					SackTrapOn(sackFloor, 29, level);
					return sackFloor;
				case Floor.Kind.SEDUCER:
					Floor seducerFloor = LevelScene.FloorBody<Floor>(name, kind);
					SeducerTrapOn(seducerFloor, 16);
					return seducerFloor;
				case Floor.Kind.SACRIFICIAL:
					return SacrificialFloorBody(name, level);
				default:
					Floor shooterFloor = LevelScene.FloorBody<Floor>(name, kind);
					ShooterOn(shooterFloor, kind == Floor.Kind.CROSSBOW ? "CrossbowTrap" : "FireballTrap");
					return shooterFloor;
			}
		}

		/// <summary>The defence of a fireball or crossbow floor, on the tower's axis halfway up the floor.</summary>
		static FloorShooter ShooterOn(Floor floor, string sheetName) {
			GameObject go = Scenes.Obj("Shooter", floor.gameObject);
			go.transform.localPosition = new Vector3(0, 1.8f, 0);
			Scenes.Add<Animation>(go);
			return Scenes.Add<FloorShooter>(go, s => s.defaultSheetName = sheetName);
		}

		/// <summary>A trap's reach: a child trigger sphere whose Sensor tells the trap what enters it.</summary>
		static void Sensor(GameObject trap, float radius) {
			GameObject sensor = Scenes.Obj("Sensor", trap);
			sensor.transform.localPosition = Vector3.zero;
			Scenes.Add<SphereCollider>(sensor, c => {
				c.isTrigger = true;
				c.radius = radius;
			});
			Scenes.Add<Sensor>(sensor);
		}

		/// <summary>
		/// The sack hangs over the path at a waypoint. Its own collider (the sack's drop zone, off while
		/// it hangs up) is a trigger box round the waypoint; its sensor, a little smaller, lets it drop.
		/// </summary>
		static SackTrap SackTrapOn(Floor floor, int waypoint, int level) {
			GameObject go = Scenes.Obj("SackTrap", floor.gameObject);
			go.transform.position = floor.waypoints[waypoint].transform.position;
			Scenes.Add<BoxCollider>(go, c => {
				c.isTrigger = true;
				c.size = new Vector3(1.6f, 1.6f, 1.6f);
			});
			Scenes.Add<Animation>(go);
			SackTrap trap = Scenes.Add<SackTrap>(go, t => t.defaultSheetName = "SackTrap_lvl" + level);
			Sensor(go, 0.6f);
			return trap;
		}

		/// <summary>The seducer stands by the path and charms what comes within three units.</summary>
		static SeducerTrap SeducerTrapOn(Floor floor, int waypoint) {
			GameObject go = Scenes.Obj("SeducerTrap", floor.gameObject);
			go.transform.position = floor.waypoints[waypoint].transform.position;
			Scenes.Add<Animation>(go);
			SeducerTrap trap = Scenes.Add<SeducerTrap>(go, t => {
				t.defaultSheetName = "SeducerTrap";
				t.readyForActionEffect = new EffectSheet { prefabName = "SeducerReady" };
				t.attackEffect = new EffectSheet { prefabName = "SeducerKiss", lifeTime = 1f };
				t.enemyDebuffEffect = new EffectSheet { prefabName = "SeducedHearts" };
			});
			Sensor(go, 3f);
			return trap;
		}

		/// <summary>
		/// The sacrificial floor: its liquid and bubbles, the dormant demon statue and the demon it
		/// releases after three kills at level 1, as the tutorial tells the player, and after two
		/// from level 2 on.
		/// </summary>
		static SacrificialFloor SacrificialFloorBody(string name, int level) {
			SacrificialFloor floor = LevelScene.FloorBody<SacrificialFloor>(name, Floor.Kind.SACRIFICIAL);
			floor.sacrificesReqired = level == 1 ? 3 : 2;
			floor.liquid = Scenes.Obj("Liquid", floor.gameObject).transform;
			floor.bubbles = Scenes.Obj("Bubbles", floor.gameObject).transform;
			GameObject statue = Scenes.Obj("DormantDemon", floor.gameObject);
			statue.transform.position = floor.waypoints[7].transform.position;
			Scenes.Add<Animation>(statue);
			floor.dormantDemon = Scenes.Add<Prop>(statue);
			GameObject demon = Scenes.Obj("Demon", floor.gameObject);
			demon.transform.position = floor.waypoints[7].transform.position;
			Scenes.Add<Animation>(demon);
			Scenes.Add<BoxCollider>(demon, c => c.size = new Vector3(0.6f, 1f, 0.6f));
			floor.joinedAlly = Scenes.Add<NPC>(demon, n => n.defaultSheetName = "Demon");
			return floor;
		}

		/// <summary>The roof: its door closes behind the hero and opens when he leaves.</summary>
		static Roof BuildRoof() {
			Roof roof = LevelScene.FloorBody<Roof>("Roof", Floor.Kind.ROLLING_FIREBALL);
			Scenes.Add<Animation>(roof.gameObject);
			roof.spawnPoint = Scenes.Obj("SpawnPoint", roof.gameObject).transform;
			// The dragon comes here: above the roof, out in front of the tower, from where it circles it.
			roof.spawnPoint.localPosition = new Vector3(0, 3.6f, -5f);
			roof.visualDoorLevel1 = Scenes.Obj("DoorLevel1", roof.gameObject);
			roof.visualDoorLevel2 = Scenes.Obj("DoorLevel2", roof.gameObject, false);
			return roof;
		}
	}
}
