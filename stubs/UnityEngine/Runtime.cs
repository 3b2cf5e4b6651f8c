// Stand-in for the Unity engine's run-time services: time, scenes, resources, the log and input.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {

	/// <summary>Frames of 1/30 s; deltaTime is that times timeScale.</summary>
	public static class Time {

		static double scaledTime;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float time {
			get { return (float)scaledTime; }
		}

		internal static void Advance(float frame) {
			frameCount++;
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			scaledTime += deltaTime;
		}

		internal static void Reset() {
			scaledTime = 0;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = 0;
			unscaledDeltaTime = 0;
		}
	}

	/// <summary>A scene load that finishes over a few frames with rising progress.</summary>
	public class AsyncOperation {

		readonly string sceneName;
		readonly int frames;
		int framesDone;

		internal AsyncOperation(string sceneName, int frames) {
			this.sceneName = sceneName;
			this.frames = frames;
		}

		public bool isDone { get; private set; }

		public float progress {
			get { return isDone ? 1f : 0.9f * framesDone / frames; }
		}

		internal void Step() {
			if (++framesDone < frames) {
				return;
			}
			Engine.pendingLoad = null;
			Engine.LoadScene(sceneName);
			isDone = true;
		}
	}

	public static class Application {

		public static string loadedLevelName { get; internal set; }

		public static bool isEditor {
			get { return false; }
		}

		public static string dataPath {
			get { return AppContext.BaseDirectory; }
		}

		/// <summary>The folder named by GAME_DATA_DIR, else ./save.</summary>
		public static string persistentDataPath {
			get {
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "save");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The scene is built at the start of the next frame.</summary>
		public static void LoadLevel(string name) {
			Engine.pendingLoad = new AsyncOperation(name, 1);
		}

		public static AsyncOperation LoadLevelAsync(string name) {
			Engine.pendingLoad = new AsyncOperation(name, 5);
			return Engine.pendingLoad;
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[Application] open " + url);
		}
	}

	public class TextAsset : Object {

		public string text { get; internal set; }
	}

	public static class Resources {

		/// <summary>A prefab the host registered, else a text file under Resources beside the program.</summary>
		public static Object Load(string path) {
			GameObject prefab = Engine.Prefab(path);
			if (prefab != null) {
				return prefab;
			}
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return null;
		}
	}

	public static class Debug {

		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld {

		/// <summary>No movie is shown: a line says which would play.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) {
			Console.WriteLine("[Handheld] play movie " + path);
			return true;
		}
	}
}
