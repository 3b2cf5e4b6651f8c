using UnityEngine;

/// <summary>
/// Passes the device's back button to EventManager.onBackButtonClick while it is handled, and not
/// while the loading gate holds it. While a dialog box (the battle's pause panel) is on screen, the
/// back button closes it.
/// </summary>
public class BackButtonMenager : MonoBehaviour {

	public static bool handleBackButton = true;
	public static bool dialogBoxOnScreen;
	public static bool waitOnLoadingGoldenGate;

	/// <summary>The device's back button was pressed: it closes the dialog box on screen, if any.</summary>
	public void BackButtonPressed() {
		if (dialogBoxOnScreen && InGameUI.manager != null) {
			InGameUI.manager.AnPauseGameFromDialogBox();
		} else if (handleBackButton && !waitOnLoadingGoldenGate) {
			EventManager.manager.BackButtonClick();
		}
	}
}
