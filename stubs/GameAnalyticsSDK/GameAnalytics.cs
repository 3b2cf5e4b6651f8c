// Stand-in for the GameAnalytics SDK: each event prints one line with its kind, name and value,
// and is kept in GameAnalytics.sent for tests to read.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK {

	public static class GA_Progression {

		public enum GAProgressionStatus {
			GAProgressionStatusStart,
		}
	}

	public static class GA_Resource {

		public enum GAResourceFlowType {
			GAResourceFlowTypeSource,
			GAResourceFlowTypeSink,
		}
	}

	public static class GameAnalytics {

		/// <summary>Every event's printed line, oldest first.</summary>
		public static List<string> sent = new List<string>();

		/// <summary>Prints e.g. "[GA] design store_enter:counter".</summary>
		public static void NewDesignEvent(string eventName) {
			Send("design " + eventName);
		}

		/// <summary>Prints e.g. "[GA] design name 1".</summary>
		public static void NewDesignEvent(string eventName, float eventValue) {
			Send("design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Prints e.g. "[GA] progression Map1:3 GAProgressionStatusStart".</summary>
		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02) {
			Send("progression " + progression01 + ":" + progression02 + " " + progressionStatus);
		}

		/// <summary>Prints e.g. "[GA] resource GEMS:GEMS:HandfulGems 20 GAResourceFlowTypeSink".</summary>
		public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) {
			Send("resource " + currency + ":" + itemType + ":" + itemId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + flowType);
		}

		static void Send(string evt) {
			string line = "[GA] " + evt;
			Console.WriteLine(line);
			sent.Add(line);
		}
	}
}
