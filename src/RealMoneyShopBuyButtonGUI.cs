using UnityEngine;

/// <summary>
/// The buy button of one row of the real-money store: holds the row's pack and, when tapped
/// while its button is enabled, starts buying that pack.
/// </summary>
public class RealMoneyShopBuyButtonGUI : MonoBehaviour {
	/// <summary>The pack of this row, set by RealMoneyShopGUI.FillButtonData.</summary>
	[HideInInspector]
	public RealMoneyItemDefinition itemState;

	void OnClick() {
		if (!GetComponent<UIButton>().isEnabled) {
			return;
		}
		AudioController.Play("button");
		RealMoneyShop.realMoneyShopGUI.lastBuyButtonClicked = gameObject;
		RealMoneyShop.BuyItem(itemState.id, "rm_store");
	}
}
