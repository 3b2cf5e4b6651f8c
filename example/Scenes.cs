// The scenes and prefabs, as tables: each one's root objects, their components, the data values the
// jobs need and the wiring the code's handlers expect. Empty inspector fields become placeholders.
using System;
using UnityEngine;

namespace Example {

	public static class Scenes {

		public const string Boot = "boot";

		public static void Register() {
			Engine.RegisterScene(Boot, BuildBoot);
			Engine.RegisterScene("map", BuildMap);
		}

		/// <summary>A new object under a parent (or a root), active unless told otherwise.</summary>
		public static GameObject Obj(string name, GameObject parent = null, bool active = true) {
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent.transform;
			}
			go.SetActive(active);
			return go;
		}

		/// <summary>Adds a component and sets its values.</summary>
		public static T Add<T>(GameObject go, Action<T> init = null) where T : Component {
			T c = go.AddComponent<T>();
			init?.Invoke(c);
			return c;
		}

		static TextMesh Text(string name, GameObject parent, string text = "", bool active = true) {
			return Add<TextMesh>(Obj(name, parent, active), t => t.text = text);
		}

		static void BuildBoot() {
			GameObject counter = Obj("LoadingCounterInit");
			Add<LoadingCounterInit>(counter, c => {
				c.bigLoadingLabel = Text("BigLoadingLabel", counter, "Loading...").gameObject;
				c.loadingCounterText = Text("Counter", counter, "", false);
				c.loadingCounterShadow = Text("Shadow", c.loadingCounterText.gameObject);
				c.loadingTip = Text("Tip", counter, "", false);
				c.loadingTipShadow = Text("Shadow", c.loadingTip.gameObject);
				c.tips = new[] {
					"Build floors to stop the enemies climbing your tower.",
					"Upgrade your floors in the shop between battles.",
					"Use your powers when the enemies crowd together.",
				};
			});
			GameObject console = Obj("ConsoleLine");
			Add<ConsoleLine>(console, c => c.label = Add<UILabel>(Obj("Label", console)));
		}

		static void BuildMap() {
			GameObject root = Obj("UI Root (2D)");
			GameObject mapPanel = Obj("MapPanel", Obj("Camera", root));
			Add<CoverClouds>(Obj("StaticCoverClouds", mapPanel));
		}
	}
}
