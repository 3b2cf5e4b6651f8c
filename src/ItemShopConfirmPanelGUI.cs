using UnityEngine;

/// <summary>
/// The item shop's confirm panel for an item (ItemShopGUI.confirmPanel); while it shows an item
/// whose timed upgrade ends, it says so.
/// </summary>
public class ItemShopConfirmPanelGUI : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel messageLabel;

	/// <summary>The item the panel shows.</summary>
	[HideInInspector]
	public ShopItemState chosenItemState;

	/// <summary>Tells the player that the upgrade of the chosen item has finished.</summary>
	public void announceUpgradeComplete() {
		titleLabel.text = chosenItemState.definition.name;
		messageLabel.text = "Upgrade complete! Level " + chosenItemState.currentLevel + " reached.";
		AudioController.Play("Upgrade_Shop_Item");
	}
}
