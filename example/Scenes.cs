// The scenes and prefabs, as tables: each one's root objects, their components, the data values the
// jobs need and the wiring the code's handlers expect. Empty inspector fields become placeholders.
using System;
using UnityEngine;

namespace Example {

	public static class Scenes {

		public const string Boot = "boot";

		public static void Register() {
			Engine.RegisterScene(Boot, BuildBoot);
			Engine.RegisterScene("menu", BuildMenu);
			Engine.RegisterScene("loader", () => {});
			Engine.RegisterScene("comicbook", BuildComicBook);
			Engine.RegisterPrefab("Loader", BuildLoader);
			MapScene.Register();
			LevelScene.Register();
			RealMoneyStoreScene.Register();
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

		/// <summary>A sprite of the given size, placed in its parent.</summary>
		public static UISprite Sprite(string name, GameObject parent, string spriteName = "", int width = 100, int height = 100, Vector3 position = default(Vector3), bool active = true) {
			GameObject go = Obj(name, parent, active);
			go.transform.localPosition = position;
			return Add<UISprite>(go, s => {
				s.spriteName = spriteName;
				s.width = width;
				s.height = height;
			});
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
			GameObject game = Obj("Game");
			Add<GameInit>(game);
			Add<BackButtonMenager>(game);
			Add<SendGAEvents>(game);
			GameObject console = Obj("ConsoleLine");
			Add<ConsoleLine>(console, c => c.label = Add<UILabel>(Obj("Label", console)));
		}

		/// <summary>The title menu: the tap-to-play text, loading percent and tips, and the sign-in buttons.</summary>
		static void BuildMenu() {
			GameObject menu = Obj("MainMenu");
			Add<Camera>(menu);
			Add<MainMenu>(menu, m => {
				m.tapToPlay = Text("TapToPlay", menu);
				m.tapToPlayShadow = Text("Shadow", m.tapToPlay.gameObject);
				m.loadingProgress = Text("Progress", menu);
				m.loadingProgressShadow = Text("Shadow", m.loadingProgress.gameObject);
				m.loadingTip = Text("Tip", menu);
				m.loadingTipShadow = Text("Shadow", m.loadingTip.gameObject);
				m.tips = new[] {
					"Tap the hero's floor to upgrade it.",
					"The dragon's breath burns every enemy on a floor.",
					"Conquer islands to unlock new floors and powers.",
				};
				m.fbButton = Obj("FacebookButton", menu);
				Add<BoxCollider>(m.fbButton);
				m.gpButton = Obj("GooglePlayButton", menu);
				Add<BoxCollider>(m.gpButton);
			});
			Add<BoxCollider>(Obj("Background", menu));
		}

		/// <summary>The loading screen that closes over one scene and opens on the next.</summary>
		static GameObject BuildLoader() {
			GameObject loader = Obj("Loader");
			Add<LevelLoader>(loader, l => {
				l.myCamera = Add<Camera>(loader);
				l.visuals = Obj("Visuals", loader, false);
				l.loadingAnimation = Add<Animation>(Obj("Gate", l.visuals));
				l.cog = Add<Animation>(Obj("Cog", l.visuals));
				l.loadingText = Text("Progress", l.visuals);
				l.loadingTextShadow = Text("Shadow", l.loadingText.gameObject);
				l.loadingTips = Text("Tip", l.visuals);
				l.loadingTipsShadow = Text("Shadow", l.loadingTips.gameObject);
			});
			return loader;
		}

		/// <summary>The intro comic: its pages, the first one showing.</summary>
		static void BuildComicBook() {
			GameObject comic = Obj("ComicBook");
			Add<ComicBook>(comic, c => {
				for (int i = 1; i <= 3; i++) {
					GameObject page = Obj("Page" + i, comic, i == 1);
					Add<UISprite>(page, s => s.spriteName = "comic_page_" + i);
					c.pages.Add(page);
				}
			});
		}
	}
}
