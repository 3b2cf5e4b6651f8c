// The level scene's tutorial part, as a table: the TutorialControl with its arrows and markers, the
// CharacterBubble with its parts, locators, scale tween and full-screen tap, and the princess's
// TowerBubble. The level scene calls Build after it has made InGameUI and Game, whose Awake the
// TutorialControl's Awake reads.
using UnityEngine;

namespace Example {

	public static class TutorialScene {

		/// <summary>Where the bubble goes for each locator, in the UI root's space.</summary>
		static readonly (string name, Vector3 position)[] Locators = {
			("locatorNonsense", new Vector3(-160, 120, 0)),
			("locatorTapToUpgrade", new Vector3(-200, -120, 0)),
			("locatorTutorialBottom", new Vector3(0, -220, 0)),
			("locatorTutorialTop", new Vector3(0, 220, 0)),
			("locatorEssence", new Vector3(-300, 260, 0)),
			("locatorTrap", new Vector3(120, -60, 0)),
			("locatorBreadth", new Vector3(300, -200, 0)),
			("locatorBuild", new Vector3(-300, -200, 0)),
			("locatorBaron", new Vector3(200, 60, 0)),
			("locatorPrincess", new Vector3(-200, 200, 0)),
			("locatorDontForget", new Vector3(-260, -160, 0)),
			("locatorrYouAreHurt", new Vector3(0, 120, 0)),
		};

		public static void Build(GameObject uiRoot) {
			BuildCharacterBubble(uiRoot);
			BuildTowerBubble(uiRoot);
			BuildTutorialControl(uiRoot);
		}

		static T Widget<T>(string name, GameObject parent, bool active = true) where T : UIWidget {
			return Scenes.Add<T>(Scenes.Obj(name, parent, active));
		}

		static void BuildCharacterBubble(GameObject uiRoot) {
			GameObject locators = Scenes.Obj("BubbleLocators", uiRoot);
			GameObject go = Scenes.Obj("CharacterBubble", uiRoot);
			CharacterBubble bubble = Scenes.Add<CharacterBubble>(go);
			bubble.scaleTween = Scenes.Add<TweenScale>(go, t => {
				t.from = Vector3.zero;
				t.to = Vector3.one;
				t.duration = 0.25f;
				t.enabled = false;
			});
			bubble.scaleTween.onFinished.Add(new EventDelegate(bubble.ScaleTweenFinished));
			bubble.speechBubble = Widget<UISprite>("SpeechBubble", go);
			bubble.speechBubble.spriteName = "tut_txtbaloon";
			bubble.speakerPointer = Widget<UISprite>("SpeakerPointer", go);
			bubble.speakerPointer.spriteName = "tut_pointer";
			bubble.label = Widget<UILabel>("Label", go);
			bubble.labelHelp = Widget<UILabel>("LabelHelp", go, false);
			bubble.labelHelp.text = "Help! Help!";
			bubble.leftCharacter = Widget<UISprite>("LeftCharacter", go, false);
			bubble.rightCharacter = Widget<UISprite>("RightCharacter", go, false);
			bubble.tapToContinue = Widget<UILabel>("TapToContinue", go, false);
			bubble.tapToContinue.text = "Tap to continue";
			// The full-screen tap area: a collider over the whole screen whose button calls Tapped.
			GameObject tap = Scenes.Obj("FullScreenTap", go);
			Scenes.Add<BoxCollider>(tap, c => c.size = new Vector3(Screen.width, Screen.height, 1));
			Scenes.Add<UIButton>(tap).onClick.Add(new EventDelegate(bubble.Tapped));
			foreach ((string name, Vector3 position) in Locators) {
				UIWidget locator = Widget<UIWidget>(name, locators);
				locator.transform.localPosition = position;
				typeof(CharacterBubble).GetField(name).SetValue(bubble, locator);
			}
		}

		static void BuildTowerBubble(GameObject uiRoot) {
			GameObject go = Scenes.Obj("TowerBubble", uiRoot);
			TowerBubble bubble = Scenes.Add<TowerBubble>(go);
			bubble.label = Widget<UILabel>("Label", go);
		}

		/// <summary>A tutorial arrow: a sprite that fades in and out and pulses once shown.</summary>
		static GameObject Arrow(string name, GameObject parent, string sprite) {
			GameObject arrow = Scenes.Obj(name, parent, false);
			Scenes.Add<UISprite>(arrow, s => s.spriteName = sprite);
			Scenes.Add<TweenAlpha>(arrow, t => {
				t.from = 0f;
				t.to = 1f;
				t.duration = 0.5f;
			});
			Scenes.Add<TweenScale>(arrow, t => {
				t.from = Vector3.one;
				t.to = new Vector3(1.2f, 1.2f, 1f);
				t.duration = 0.5f;
			});
			return arrow;
		}

		static void BuildTutorialControl(GameObject uiRoot) {
			GameObject go = Scenes.Obj("TutorialControl", uiRoot);
			TutorialControl control = Scenes.Add<TutorialControl>(go);
			control.rightMoveArrow = Arrow("RightMoveArrow", go, "tut_arrow_right");
			control.leftMoveArrow = Arrow("LeftMoveArrow", go, "tut_arrow_left");
			// Fading the move arrows out ends here: the handler hides them once their alpha is 0.
			control.leftMoveArrow.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(control.EnableTweenScaleForMoveArrows));
			control.arrowUsePower = Arrow("ArrowUsePower", go, "tut_arrow_down");
			control.arrowUseFootman = Arrow("ArrowUseFootman", go, "tut_arrow_down");
			control.arrowBuildSackTower = Arrow("ArrowBuildSackTower", go, "tut_arrow_down");
			control.arrowBuildFireball = Arrow("ArrowBuildFireball", go, "tut_arrow_down");
			control.arrowUpgradeTower = Arrow("ArrowUpgradeTower", go, "tut_arrow_down");
			control.arrowOre = Arrow("ArrowOre", go, "tut_arrow_up");
			control.oreIconScale = Scenes.Add<TweenScale>(Scenes.Obj("OreIconScale", go), t => {
				t.from = Vector3.one;
				t.to = new Vector3(1.3f, 1.3f, 1f);
				t.duration = 0.5f;
			});
			control.darkBackground = Scenes.Obj("DarkBackground", go, false);
			Scenes.Add<UISprite>(control.darkBackground, s => s.spriteName = "tut_dark_bg");
			control.heroFreezeEffectPrefab = Scenes.Obj("HeroFreezeEffect", go, false);
			control.floorMarkerSackTrapEffectPrefab = Scenes.Obj("FloorMarkerEffect", go, false);
			control.standHereEffect = Scenes.Obj("StandHereEffect", go, false);
			control.curveLineHelpDown = Scenes.Obj("CurveLineHelpDown", go, false);
			control.speechBubbleHelp = Widget<UISprite>("SpeechBubbleHelp", go, false);
		}
	}
}
