using UnityEngine;

/// <summary>
/// The rate-the-game popup on the map, one for the scene. It opens when the player's zeppelin has
/// reached the island it asks on, until the player has rated the game.
/// </summary>
public class RateUsGUI : MonoBehaviour {

	private static RateUsGUI rateUs;

	public GameObject panel;

	/// <summary>
	/// The number on the banner of the island at which the player is asked.
	/// </summary>
	public int askOnIsland = 4;

	/// <summary>
	/// The store page the rate button opens.
	/// </summary>
	public string rateUrl = string.Empty;

	void Awake() {
		rateUs = this;
		panel.SetActive(false);
	}

	public static void OpenRateUs() {
		if (HQ.center.playerState.rateUsDone || HQ.center.islandNumberOnTheBanner != rateUs.askOnIsland) {
			return;
		}

		rateUs.panel.SetActive(true);
		SendGAEvents.instanc.RateUsShowToUser();
	}

	/// <summary>
	/// Rate now: the store page opens and the player is not asked again.
	/// </summary>
	public void onRateNowClickHandler() {
		AudioController.Play("button");
		SendGAEvents.instanc.UserClickedOnRateNow();

		Application.OpenURL(rateUrl);

		HQ.center.playerState.rateUsDone = true;
		HQ.center.SaveGame();

		panel.SetActive(false);
	}

	/// <summary>
	/// Later: the popup closes and asks again on the next visit to the island.
	/// </summary>
	public void onLaterClickHandler() {
		AudioController.Play("button");
		SendGAEvents.instanc.UserClickedOnRateLater(true);

		panel.SetActive(false);
	}

	public void onCloseClickHandler() {
		AudioController.Play("button");
		SendGAEvents.instanc.UserClosedRateUsOnXButton();

		panel.SetActive(false);
	}
}
