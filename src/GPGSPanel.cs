using UnityEngine;

/// <summary>
/// The Google Play games panel on the map. UIManager opens it and adds closeClickHandler to the
/// back button; its close button calls the same handler.
/// </summary>
public class GPGSPanel : MonoBehaviour {

	/// <summary>
	/// Closes the panel and takes the handler off the back button again.
	/// </summary>
	public void closeClickHandler() {
		AudioController.Play("button");
		EventManager.manager.onBackButtonClick -= new EventManager.BackButtonDelegate(this.closeClickHandler);
		gameObject.SetActive(false);
	}
}
