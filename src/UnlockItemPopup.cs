using UnityEngine;

/// <summary>
/// The HUD's popup for an item unlocked in battle; its close button calls InGameUI.OnUnlockPopupClose.
/// </summary>
public class UnlockItemPopup : MonoBehaviour {
}
