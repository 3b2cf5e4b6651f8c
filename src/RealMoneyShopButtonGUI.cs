using UnityEngine;

/// <summary>
/// One row of the real-money store: holds the pack that the row shows.
/// </summary>
public class RealMoneyShopButtonGUI : MonoBehaviour {
	/// <summary>The pack of this row, set by RealMoneyShopGUI.FillButtonData.</summary>
	[HideInInspector]
	public RealMoneyItemDefinition itemState;
}
