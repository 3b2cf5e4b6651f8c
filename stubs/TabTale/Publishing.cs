// Stand-in for the TabTale SDK's publishing popups: interstitials and the app shelf show and close
// at once; a rewarded ad is always ready and reports its content consumed.
using System;

namespace TabTale.Publishing {

	/// <summary>Shows a popup at a location of the app.</summary>
	public interface IPopupsProvider {

		void Show(ApplicationLocation location, bool force);
	}

	/// <summary>How a popup ended.</summary>
	public enum PopupEndResult {
		ContentConsumed,
	}

	/// <summary>The result handed to a popup's callback.</summary>
	public class PopupResult {

		internal PopupResult(PopupEndResult result) {
			Result = result;
		}

		public PopupEndResult Result { get; }
	}

	public class RewardedAds {

		/// <summary>Only a test sets it: then no ad is ready.</summary>
		public static bool notReadyForTests;

		public bool IsReady {
			get { return !notReadyForTests; }
		}

		/// <summary>Plays the ad at once and calls back with ContentConsumed.</summary>
		public void Show(ApplicationLocation location, Action<IModalHandle, PopupResult> callback, bool showPopupFailAsSuccess) {
			Console.WriteLine("[TabTale] rewarded ad at " + location + ": shown, content consumed");
			callback(new ModalHandle(), new PopupResult(PopupEndResult.ContentConsumed));
		}
	}

	class PopupsProvider : IPopupsProvider {

		readonly string kind;

		internal PopupsProvider(string kind) {
			this.kind = kind;
		}

		public void Show(ApplicationLocation location, bool force) {
			Console.WriteLine("[TabTale] " + kind + " at " + location + ": shown and closed");
		}
	}

	class ModalHandle : IModalHandle {
	}
}
