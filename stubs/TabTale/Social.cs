// Stand-in for the TabTale SDK's social services: Facebook log-in (ISocialNetworkService) and
// Google Play / Game Center (ISocialService). Both sign in at once and dispatch their signal, and
// keep the sign-in in a small file under Application.persistentDataPath, so it holds across starts.
// Only a test may make them fail (SignIns.failForTests).
using System;
using System.IO;
using UnityEngine;

namespace TabTale {

	/// <summary>Facebook.</summary>
	public interface ISocialNetworkService {

		bool IsLoggedIn { get; }

		void Login();
	}

	/// <summary>Google Play / Game Center: sign-in, leaderboards and achievements.</summary>
	public interface ISocialService {

		bool IsAuthenticated { get; }

		void Authenticate();

		void ShowLeaderboard();

		void ShowAchievements();
	}

	/// <summary>Dispatched after ISocialService.Authenticate with (result, text).</summary>
	public class SocialServiceAuthenticateSignal : Signal<bool, string> {
	}

	/// <summary>Dispatched after ISocialNetworkService.Login, once the player is logged in.</summary>
	public class SocialSyncCompletedSignal : Signal {
	}

	class SocialNetworkService : ISocialNetworkService {

		readonly SocialSyncCompletedSignal syncCompleted;

		internal SocialNetworkService(SocialSyncCompletedSignal syncCompleted) {
			this.syncCompleted = syncCompleted;
			IsLoggedIn = SignIns.Has("facebook");
		}

		public bool IsLoggedIn { get; private set; }

		public void Login() {
			if (SignIns.failForTests) {
				Console.WriteLine("[TabTale] Facebook: log-in failed");
				return;
			}
			IsLoggedIn = true;
			SignIns.Add("facebook");
			Console.WriteLine("[TabTale] Facebook: logged in");
			syncCompleted.Dispatch();
		}
	}

	class SocialService : ISocialService {

		readonly SocialServiceAuthenticateSignal authenticated;

		internal SocialService(SocialServiceAuthenticateSignal authenticated) {
			this.authenticated = authenticated;
			IsAuthenticated = SignIns.Has("game service");
		}

		public bool IsAuthenticated { get; private set; }

		public void Authenticate() {
			if (SignIns.failForTests) {
				Console.WriteLine("[TabTale] social service: authentication failed");
				authenticated.Dispatch(false, "failed");
				return;
			}
			IsAuthenticated = true;
			SignIns.Add("game service");
			Console.WriteLine("[TabTale] social service: authenticated");
			authenticated.Dispatch(true, "authenticated");
		}

		public void ShowLeaderboard() {
			Console.WriteLine("[TabTale] social service: leaderboard shown");
		}

		public void ShowAchievements() {
			Console.WriteLine("[TabTale] social service: achievements shown");
		}
	}

	/// <summary>The services signed in, one a line, kept between starts.</summary>
	public static class SignIns {

		/// <summary>
		/// Test-only: when true, a log-in or sign-in fails (a failed log-in answers nothing, a failed
		/// sign-in dispatches false). Nothing in the game, the stand-in or the example sets it.
		/// </summary>
		public static bool failForTests;

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "signins.txt"); }
		}

		internal static bool Has(string service) {
			return File.Exists(FilePath) && Array.IndexOf(File.ReadAllLines(FilePath), service) >= 0;
		}

		internal static void Add(string service) {
			if (!Has(service)) {
				File.AppendAllText(FilePath, service + "\n");
			}
		}
	}
}
