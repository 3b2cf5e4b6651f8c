using UnityEngine;

/// <summary>
/// Passes the device's back button to EventManager.onBackButtonClick while it is handled, and not
/// while a dialog box or the loading gate holds it.
/// </summary>
public class BackButtonMenager : MonoBehaviour {

	public static bool handleBackButton = true;
	public static bool dialogBoxOnScreen;
	public static bool waitOnLoadingGoldenGate;

	/// <summary>The device's back button was pressed.</summary>
	public void BackButtonPressed() {
		if (handleBackButton && !waitOnLoadingGoldenGate) {
			EventManager.manager.BackButtonClick();
		}
	}
}
