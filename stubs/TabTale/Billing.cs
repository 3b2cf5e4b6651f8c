// Stand-in for the TabTale SDK's billing: every purchase answers unpaid, a restore finds nothing,
// prices are unknown (""). Only a test may switch purchases to paid.
using System;
using System.Linq;

namespace TabTale {

	/// <summary>The store's products; the shop sheets' item ids are these names.</summary>
	public enum InAppType {
		VideoCoins,
		HandfulCoins,
		SackCoins,
		ChestCoins,
		MountainCoins,
		HandfulGems,
		SackGems,
		ChestGems,
		MountainGems,
		HeroPack,
		BoosterPack,
	}

	/// <summary>Maps products to store product ids (the name in lower case) and back.</summary>
	public static class InApps {

		public static string GetName(InAppType type) {
			return type.ToString().ToLowerInvariant();
		}

		/// <summary>The product of a store product id; an unknown id is an error.</summary>
		public static InAppType GetInAppType(string productId) {
			foreach (InAppType type in Enum.GetValues(typeof(InAppType)).Cast<InAppType>()) {
				if (GetName(type) == productId) {
					return type;
				}
			}
			throw new ArgumentException("unknown product id " + productId);
		}
	}

	public class BillingService {

		/// <summary>
		/// Test-only: when true, purchases answer paid. Nothing in the game, the SDK stand-in or the
		/// example sets it; a test sets it and sets it back.
		/// </summary>
		public static bool answerPaidForTests;

		/// <summary>Dispatched once per purchase with (product id, paid).</summary>
		public Signal<string, bool> PurchaseCompletedSignal { get; } = new Signal<string, bool>();

		/// <summary>Dispatched once per restore with the product ids restored (always none).</summary>
		public Signal<string[]> RestoreCompletedSignal { get; } = new Signal<string[]>();

		/// <summary>Answers at once through PurchaseCompletedSignal: unpaid, unless a test switched it.</summary>
		public void BuyProduct(string productId) {
			bool paid = answerPaidForTests;
			Console.WriteLine("[TabTale] billing: buy " + productId + ": " + (paid ? "paid" : "failed"));
			PurchaseCompletedSignal.Dispatch(productId, paid);
		}

		/// <summary>Answers at once through RestoreCompletedSignal that there is nothing to restore.</summary>
		public void RestorePurchases() {
			Console.WriteLine("[TabTale] billing: restore: nothing to restore");
			RestoreCompletedSignal.Dispatch(new string[0]);
		}

		/// <summary>Unknown: "".</summary>
		public string GetLocalizedPriceString(string productId) {
			return "";
		}
	}
}
