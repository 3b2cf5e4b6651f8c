using UnityEngine;

/// <summary>
/// The buy (upgrade / skip) button of an item shop row; remembers the item the row shows, for
/// the shop's buy handler.
/// </summary>
public class ItemShopBuyButtonGUI : MonoBehaviour {

	[HideInInspector]
	public ShopItemState itemState;
}
