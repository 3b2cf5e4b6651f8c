using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

	/// <summary>A fresh engine for each test: its own save folder, the example's scenes, the boot scene loaded.</summary>
	public abstract class Play : IDisposable {

		protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		protected Play() {
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", saveDir);
			Environment.SetEnvironmentVariable("GAME_SEED", "7");
			Engine.Reset();
			LoadingCounterInit.loadingCounter = 0;
			Example.Scenes.Register();
			Engine.LoadScene(Example.Scenes.Boot);
		}

		public void Dispose() {
			Engine.Reset();
			if (Directory.Exists(saveDir)) {
				Directory.Delete(saveDir, true);
			}
		}

		/// <summary>Runs the start's play commands.</summary>
		protected static void Do(params string[] commands) {
			foreach (string c in commands) {
				Example.Program.Run(c);
			}
		}

		protected static GameObject At(string path) {
			return Example.Program.Find(path);
		}

		protected static string Shown {
			get { return Example.Program.Show(); }
		}
	}
}
