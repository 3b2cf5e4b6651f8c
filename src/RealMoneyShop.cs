using System;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using Object = UnityEngine.Object;

/// <summary>
/// The real-money store: puts the store prefab into the item shop's RMStorePage (with tabs) or
/// over the whole UI root (the mini coins/gems shop), opens it on a sheet of packs, starts
/// purchases, and keeps the flags that the store, its confirm panel and the level read.
/// </summary>
public static class RealMoneyShop {
	/// <summary>Where the store was opened from.</summary>
	public enum RMCalledFromLocation {
		NONE,
		LEVEL_PLUS_BUTTON,
		LEVEL_REVIVE,
		MAP_PLUS_BUTTON,
		MAP_RM_SHOP,
		SHOP
	}

	/// <summary>The store prefab, with RealMoneyShopGUI on its root.</summary>
	public const string PrefabPath = "Prefabs/RealMoneyShop";

	/// <summary>The pack that a rewarded video pays for instead of the store.</summary>
	public const string VideoCoinsId = "VideoCoins";

	/// <summary>The live store, null while it is closed.</summary>
	public static GameObject realMoneyShop;
	/// <summary>The live store's GUI, null while it is closed.</summary>
	public static RealMoneyShopGUI realMoneyShopGUI;
	public static RMCalledFromLocation rmcalledfromlocation = RMCalledFromLocation.NONE;

	/// <summary>A purchase was started with no store on screen (the level's revive).</summary>
	public static bool shopWithoutRMStore;
	/// <summary>After a successful purchase the store closes (or returns to the upgrade shop's tab).</summary>
	public static bool closeOnSUCCESS;
	/// <summary>The store was entered from the upgrade shop for lack of funds.</summary>
	public static bool openedFromUpgradeStore;
	/// <summary>A restore of purchases is waiting for its answer.</summary>
	public static bool restoreItem;

	/// <summary>
	/// Opens the store on a sheet, making it first if it is closed: with tabs inside the item
	/// shop's RMStorePage, else as the mini shop over the UI root. A tab switch inside the open
	/// store (MAP_RM_SHOP) keeps closeOnSUCCESS as the store was entered with.
	/// </summary>
	public static void LoadRealMoneyStore(Dictionary<string, RealMoneyItemDefinition> sheet, RMCalledFromLocation calledFrom, bool showTabs, string miniShopType, bool closeOnSuccess) {
		if (realMoneyShop == null || calledFrom != RMCalledFromLocation.MAP_RM_SHOP) {
			closeOnSUCCESS = closeOnSuccess;
		}
		rmcalledfromlocation = calledFrom;

		if (realMoneyShop == null) {
			Transform parent = showTabs ? GetUIRootNGUI().FindChild("Camera/ItemShopPanel/RMStorePage") : GetUIRootNGUI();
			realMoneyShop = Object.Instantiate(Resources.Load(PrefabPath)) as GameObject;
			realMoneyShop.name = "RealMoneyShop";
			realMoneyShop.transform.parent = parent;
			realMoneyShop.transform.localScale = Vector3.one;
			realMoneyShopGUI = realMoneyShop.GetComponent<RealMoneyShopGUI>();
		}
		realMoneyShopGUI.openShop(sheet, showTabs, miniShopType);
	}

	/// <summary>Opens the store from a level, where no upgrade shop is behind it.</summary>
	public static void LoadRealMoneyStoreFromIngame(Dictionary<string, RealMoneyItemDefinition> sheet, RMCalledFromLocation calledFrom, bool showTabs, bool fromUpgradeStore, string miniShopType, bool closeOnSuccess) {
		openedFromUpgradeStore = fromUpgradeStore;
		shopWithoutRMStore = false;
		LoadRealMoneyStore(sheet, calledFrom, showTabs, miniShopType, closeOnSuccess);
	}

	/// <summary>Removes the store and tells the listeners that it has closed.</summary>
	public static void closeRealMoneyStore() {
		if (realMoneyShop != null) {
			Object.Destroy(realMoneyShop);
			realMoneyShop = null;
			realMoneyShopGUI = null;
			EventManager.manager.RealMoneyShopClosed();
		}
	}

	/// <summary>
	/// Starts buying a pack (its InAppType name): "VideoCoins" through a rewarded video, the others
	/// through the store's billing. The answer comes back later to InAppListener, which credits
	/// the pack if paid and shows the result; meanwhile the open store is blocked.
	/// </summary>
	public static void BuyItem(string itemId, string origin) {
		InAppListener.Init();
		SendGAEvents.instanc.UserClickOnItem(itemId, origin);
		if (realMoneyShop != null && !shopWithoutRMStore) {
			RealMoneyShopGUI.blockWaitForRespone.SetActive(true);
		}

		if (itemId == VideoCoinsId) {
			GameApplication.Instance.RewardedAds.Show(ApplicationLocation.RewardedAds, InAppListener.OnVideoCoinsResult, false);
		}
		else {
			InAppType inAppType = (InAppType)Enum.Parse(typeof(InAppType), itemId);
			GameApplication.Instance.BillingService.BuyProduct(InApps.GetName(inAppType));
		}
	}

	/// <summary>The pack with this id (an InAppType name) from any sheet, or null.</summary>
	public static RealMoneyItemDefinition GetRealitemdefinition(string id) {
		RealMoneyItemDefinition def;
		Sheets.realMoneyAllItems.TryGetValue(id, out def);
		return def;
	}

	/// <summary>The NGUI root of the loaded scene, parent of the popups.</summary>
	public static Transform GetUIRootNGUI() {
		return GameObject.Find("UI Root (2D)").transform;
	}
}
