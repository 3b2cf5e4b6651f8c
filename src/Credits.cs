using UnityEngine;

/// <summary>
/// The credits screen: Show puts it up and lets the back button (or its close button, wired to
/// Hide) take it down again.
/// </summary>
public class Credits : MonoBehaviour {
	/// <summary>Shows the credits; the back button now closes them.</summary>
	public void Show() {
		AudioController.Play("button");
		gameObject.SetActive(true);
		EventManager.manager.onBackButtonClick += Hide;
	}

	/// <summary>Hides the credits and gives the back button back.</summary>
	public void Hide() {
		EventManager.manager.onBackButtonClick -= Hide;
		gameObject.SetActive(false);
	}
}
