using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row of the item shop (the template row and the rows ItemShopGUI.fillShop clones from
/// it): its widgets, the item it shows, its stat widgets, and the row's own upkeep each frame -
/// a running upgrade of its item moves on, an alert shown in sight counts as seen.
/// </summary>
public class ItemShopButtonGUI : MonoBehaviour {

	public UISprite itemIcon;
	public UISprite itemIconGray;
	public UIButton buyButton;
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UISprite goldIcon;
	public UILabel descLabel;
	public UILabel lockedLabel;
	/// <summary>Five segments, each with an overlay child shown once the level is reached.</summary>
	public GameObject levelBar;
	public UISprite descButton;
	public UISprite shortUpgradeBarCover;
	public UISprite shortUpgradeBarAmount;
	public ItemShopUpgradeBarGUI upgradeBarGUI;
	/// <summary>The row's stat widgets, filled in order with the item's stats.</summary>
	public ItemShopStatsWidget[] statWidgets;
	/// <summary>Flashed over the row by blink().</summary>
	public UISprite blinkSprite;

	[HideInInspector]
	public ShopItemState itemState;
	/// <summary>The row lies outside the scroll view's visible area (belowSight tells which side).</summary>
	[HideInInspector]
	public bool outOfSight;
	[HideInInspector]
	public bool belowSight;
	/// <summary>The description (and stats and buy button) are shown.</summary>
	[HideInInspector]
	public bool descOpen;
	/// <summary>Not owned and locked by a building or dragon: shown as unknown, cannot be bought.</summary>
	[HideInInspector]
	public bool stillUnknown;
	/// <summary>The player cannot pay the next level's price.</summary>
	[HideInInspector]
	public bool notEnoughCurrency;
	/// <summary>The row's Y in the scroll view when the rows were laid out.</summary>
	[HideInInspector]
	public float yPosition;
	/// <summary>The stats of the item, one per stat widget used.</summary>
	[HideInInspector]
	public List<ItemStats> itemStats = new List<ItemStats>();

	const float blinkSeconds = 0.5f;

	void Awake() {
		// A cloned row gets its own list; the stats are filled again with the row.
		itemStats = new List<ItemStats>();
	}

	void Update() {
		// Only the row the item is listed on looks after it.
		if (itemState == null || itemState.itemButton != gameObject) {
			return;
		}
		itemState.UpdateUpgrade();
		updateSight();
		if (!outOfSight && transform.Find("AlertSprite").gameObject.activeSelf) {
			itemState.alertSeen = true;
		}
	}

	/// <summary>Works out whether the row's top lies inside the shop's visible scroll area.</summary>
	void updateSight() {
		UIManager uiManager = HQ.center.uiManager;
		Bounds view = uiManager.itemShopGUI.currentScrollViewBounds;
		if (view.size.y <= 0f) {
			outOfSight = false;
			return;
		}
		float y = uiManager.uiCamera.transform.InverseTransformPoint(transform.position).y;
		belowSight = y < view.min.y;
		outOfSight = belowSight || y > view.max.y;
	}

	/// <summary>
	/// Fills the row's stats from the item's current level (the first level while not owned),
	/// with each stat's value at the next level beside it.
	/// </summary>
	public void fillItemStats(ShopItemState state) {
		itemStats.Clear();
		ShopItemLevel level = state.getCurrentLevelDefinition();
		ShopItemLevel nextLevel = state.canLevelUp() ? state.getNextLevelDefinition() : null;
		foreach (KeyValuePair<string, string> stat in level.stats) {
			if (itemStats.Count >= statWidgets.Length) {
				break;
			}
			ItemStats itemStat = new ItemStats();
			itemStat.statName = stat.Key;
			itemStat.value = stat.Value;
			itemStat.nextValue = stat.Value;
			string nextValue;
			if (nextLevel != null && nextLevel.stats.TryGetValue(stat.Key, out nextValue)) {
				itemStat.nextValue = nextValue;
			}
			itemStat.widget = statWidgets[itemStats.Count];
			itemStat.fillWidget();
			itemStats.Add(itemStat);
		}
	}

	/// <summary>Shows the filled stat widgets, with the next level's values when showNext; hides the rest.</summary>
	public void showStats(bool show, bool showNext) {
		foreach (ItemShopStatsWidget widget in statWidgets) {
			widget.gameObject.SetActive(false);
		}
		foreach (ItemStats itemStat in itemStats) {
			itemStat.widget.gameObject.SetActive(show);
			itemStat.widget.arrowLabel.gameObject.SetActive(showNext);
			itemStat.widget.statValue2Label.gameObject.SetActive(showNext);
		}
	}

	/// <summary>Lays the row's widgets out again after the row has moved or changed size.</summary>
	public void updateAnchors() {
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) {
			widget.UpdateAnchors();
		}
	}

	/// <summary>Drops the item's pending alert (the player has acted on the item) and its dot.</summary>
	public void removeAlert() {
		Alert alert = HQ.center.checkAlerts(itemState.alertKind, itemState.definition.name, itemState.definition.heroID);
		if (alert != null) {
			HQ.center.alerts.Remove(alert);
		}
		itemState.alertRaised = false;
		itemState.alertSeen = false;
		transform.Find("AlertSprite").gameObject.SetActive(false);
	}

	/// <summary>Flashes the row once, after an upgrade.</summary>
	public void blink() {
		StopCoroutine("Blink");
		StartCoroutine("Blink");
	}

	IEnumerator Blink() {
		blinkSprite.gameObject.SetActive(true);
		for (float t = 0f; t < blinkSeconds; t += Time.deltaTime) {
			blinkSprite.alpha = 1f - t / blinkSeconds;
			yield return null;
		}
		blinkSprite.gameObject.SetActive(false);
	}
}
