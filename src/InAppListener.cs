using System;
using UnityEngine;
using TabTale;
using TabTale.Publishing;

/// <summary>
/// Receives the store's answers: a paid purchase (or a watched video) adds the pack's gold and
/// gems to the player's currency and saves; every answer, paid or not, and every restore is
/// shown by RealMoneyShopConfirmPanelGUI.ConfirmComplete.
/// </summary>
public static class InAppListener {
	/// <summary>The answer ConfirmComplete takes for a paid purchase.</summary>
	public const string Success = "SUCCESS";
	/// <summary>The answer for a purchase the store did not take payment for.</summary>
	public const string Failed = "Payment failed";
	/// <summary>The answer for a video that was not watched to the end.</summary>
	public const string Cancelled = "Cancelled";
	/// <summary>The answer for a restore that found no purchases.</summary>
	public const string NothingToRestore = "Nothing to restore";

	/// <summary>Listens to the billing service's purchase and restore answers; a signal adds a listener only once.</summary>
	public static void Init() {
		BillingService billing = GameApplication.Instance.BillingService;
		billing.PurchaseCompletedSignal.AddListener(OnPurchaseCompleted);
		billing.RestoreCompletedSignal.AddListener(OnRestoreCompleted);
	}

	static void OnPurchaseCompleted(string productId, bool paid) {
		if (paid) {
			Credit(Enum.GetName(typeof(InAppType), InApps.GetInAppType(productId)));
			SendGAEvents.instanc.UserCompletedPurchase();
			Report(Success, productId);
		}
		else {
			Report(Failed, productId);
		}
	}

	/// <summary>The rewarded video of the "VideoCoins" pack has ended.</summary>
	public static void OnVideoCoinsResult(IModalHandle handle, PopupResult result) {
		string productId = InApps.GetName(InAppType.VideoCoins);
		if (result.Result == PopupEndResult.ContentConsumed) {
			Credit(RealMoneyShop.VideoCoinsId);
			SendGAEvents.instanc.UserClickOnVideoReward();
			Report(Success, productId);
		}
		else {
			Report(Cancelled, productId);
		}
	}

	static void OnRestoreCompleted(string[] productIds) {
		if (productIds.Length == 0) {
			Report(NothingToRestore, "No items");
		}
		else {
			Report(Success, "All items");
		}
	}

	/// <summary>Adds the pack's gold and gems to the player's currency, saves, and redraws the store's balances.</summary>
	static void Credit(string id) {
		RealMoneyItemDefinition def = RealMoneyShop.GetRealitemdefinition(id);
		foreach (RealMoneyAward award in def.Award) {
			if (award.kind == (int)ShopItemState.RewardKind.GOLD) {
				HQ.center.currency.gold += award.amount;
			}
			else if (award.kind == (int)ShopItemState.RewardKind.GEMS) {
				HQ.center.currency.gems += award.amount;
			}
		}
		HQ.center.SaveGame();
		if (RealMoneyShop.realMoneyShopGUI != null) {
			RealMoneyShop.realMoneyShopGUI.UpdateMoney();
		}
	}

	/// <summary>
	/// Hands an answer to the confirm panel on screen: the settings panel's for a restore, else the
	/// open store's, else one under the UI root (the level's).
	/// </summary>
	static void Report(string description, string productId) {
		RealMoneyShopConfirmPanelGUI panel = null;
		if (RealMoneyShop.restoreItem) {
			panel = ConfirmPanelIn(SettingPanelGUI.settingPanel);
		}
		if (panel == null) {
			panel = ConfirmPanelIn(RealMoneyShop.realMoneyShop);
		}
		if (panel == null) {
			panel = ConfirmPanelIn(SettingPanelGUI.settingPanel);
		}
		if (panel == null) {
			GameObject root = GameObject.Find("UI Root (2D)");
			panel = ConfirmPanelIn(root);
		}
		if (panel != null) {
			panel.ConfirmComplete(description, productId);
		}
	}

	static RealMoneyShopConfirmPanelGUI ConfirmPanelIn(GameObject place) {
		if (place == null) {
			return null;
		}
		RealMoneyShopConfirmPanelGUI[] panels = place.GetComponentsInChildren<RealMoneyShopConfirmPanelGUI>(true);
		return panels.Length > 0 ? panels[0] : null;
	}
}
