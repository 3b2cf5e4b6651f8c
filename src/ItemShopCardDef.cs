/// <summary>
/// One row to list in the item shop: the item's definition and the player's state of it.
/// </summary>
public class ItemShopCardDef {

	public ShopItemDefinition itemDef;
	public ShopItemState itemState;
}
