// The start: registers the game's scenes, loads the boot scene and runs frames while it reads play
// commands, one a line, from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example {

	/// <summary>
	/// Drives the game from standard input: each line is one play command, run between engine
	/// frames.
	/// </summary>
	public static class Program {

		/// <summary>
		/// The scenes are registered first, so the boot name already has its builder when it is
		/// loaded. The loop ends at the end of input.
		/// </summary>
		public static void Main() {
			Scenes.Register();
			Engine.LoadScene(Scenes.Boot);
			string line;
			while ((line = Console.ReadLine()) != null) {
				Run(line.Trim());
			}
		}

		/// <summary>Runs one play command: wait S, tap PATH, tap Component.Method [PATH], focus B, show.</summary>
		public static void Run(string command) {
			// The count of 2 keeps everything after the first word as one argument. For example,
			// "tap A/B C" gives "tap" and "A/B C". A blank line gives no words and falls to the
			// empty case.
			string[] words = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words.Length > 0 ? words[0] : "") {
				case "":
					break;
				case "wait":
					// The invariant culture makes "0.5" always read as half a second.
					Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "tap":
					Tap(arg);
					break;
				case "focus":
					Engine.Focus(bool.Parse(arg));
					Engine.Step();
					break;
				case "show":
					Console.Write(Show());
					break;
				default:
					Console.WriteLine("unknown command: " + command);
					break;
			}
		}

		static void Tap(string arg) {
			string[] parts = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string[] handler = parts[0].Split('.');
			// The handler form needs exactly one dot and no slash, as in
			// "RealMoneyShopGUI.closeShop". If no component has that type name, the whole argument
			// is tried as a path.
			if (handler.Length == 2 && !parts[0].Contains("/") && CallHandler(handler[0], handler[1], parts.Length > 1 ? parts[1] : null)) {
				Engine.Step();
				return;
			}
			GameObject target = Find(arg);
			if (target == null) {
				Console.WriteLine("no object " + arg);
				return;
			}
			// Unlike a handler call, a tap on an object is followed by two frames.
			Engine.Tap(target);
			Engine.Step();
			Engine.Step();
		}

		/// <summary>Calls a public handler on the live component, as the button wired to it would.</summary>
		static bool CallHandler(string componentName, string methodName, string path) {
			// Active objects are searched first, so an active component wins over an inactive one
			// with the same type name. Repeats from Concat do no harm, because FirstOrDefault
			// stops at the first match.
			Component component = Engine.Objects.Where(o => o.activeInHierarchy)
				.Concat(Engine.Objects)
				.SelectMany(o => o.GetComponents<Component>())
				.FirstOrDefault(c => c.GetType().Name == componentName);
			if (component == null) {
				return false;
			}
			MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == methodName);
			if (method == null) {
				Console.WriteLine("no handler " + componentName + "." + methodName);
				// This returns true so the caller reports the missing handler instead of also
				// trying the text as a path.
				return true;
			}
			// GameObject parameters get the object at the given path. Other parameters get their
			// default value, or null if they have none.
			object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(GameObject) ? (object)Find(path)
				: p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			method.Invoke(method.IsStatic ? null : component, args);
			return true;
		}

		/// <summary>The live object at a path of names from a root.</summary>
		public static GameObject Find(string path) {
			string[] names = path.Split('/');
			GameObject found = null;
			foreach (string name in names) {
				// The first name is matched among roots and each later name among the previous
				// match's children. When names repeat, the first match wins.
				found = (found == null ? Engine.Objects.Where(o => o.transform.parent == null) : found.transform.Cast<Transform>().Select(t => t.gameObject))
					.FirstOrDefault(o => o.name == name);
				if (found == null) {
					return null;
				}
			}
			return found;
		}

		/// <summary>The loaded scene, each active label's text with its path, and the active sprites.</summary>
		public static string Show() {
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.AppendLine("scene: " + Application.loadedLevelName);
			foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy)) {
				ShowTree(root, root.name, text);
			}
			return text.ToString();
		}

		static void ShowTree(GameObject go, string path, System.Text.StringBuilder text) {
			foreach (Component c in go.GetComponents<Component>()) {
				// A TextMesh is listed even when disabled, while labels and sprites need to be
				// enabled. Newlines are escaped so that each entry stays on one line.
				if (c is TextMesh mesh) {
					text.AppendLine(path + ": " + mesh.text.Replace("\n", "\\n"));
				} else if (c is UILabel label && label.enabled) {
					text.AppendLine(path + ": " + label.text.Replace("\n", "\\n"));
				} else if (c is UISprite sprite && sprite.enabled && sprite.spriteName != "") {
					text.AppendLine(path + " [sprite " + sprite.spriteName + "]");
				}
			}
			foreach (Transform child in go.transform) {
				// An inactive child is skipped together with its whole subtree.
				if (child.gameObject.activeSelf) {
					ShowTree(child.gameObject, path + "/" + child.name, text);
				}
			}
		}
	}
}
