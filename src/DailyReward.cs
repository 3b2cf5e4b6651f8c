using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// The daily reward on the map, one for the scene: on the first map visit of a new day the popup
/// offers the day's gold. The first day of play only starts the count.
/// </summary>
public class DailyReward : MonoBehaviour {

	private static DailyReward dailyReward;

	public GameObject panel;
	public UILabel rewardLabel;
	public int rewardGold = 100;

	void Awake() {
		dailyReward = this;
		panel.SetActive(false);
	}

	static string today() {
		return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Opens the popup when the reward is due: on a day other than the one last rewarded.
	/// </summary>
	public static void OpenDailyReward() {
		PlayerState playerState = HQ.center.playerState;

		if (playerState.lastDailyRewardDay == string.Empty) {
			playerState.lastDailyRewardDay = today();
			HQ.center.SaveGame();
			return;
		}

		if (playerState.lastDailyRewardDay == today()) {
			return;
		}

		dailyReward.rewardLabel.text = "+" + dailyReward.rewardGold;
		dailyReward.panel.SetActive(true);

		SendGAEvents.instanc.DailyRewardPopUp(HQ.center.socialNetwork.IsLoggedIn.ToString(),
		                                      TabTale.GameApplication.Instance.RewardedAds.IsReady.ToString(),
		                                      false.ToString());
	}

	/// <summary>
	/// The collect button: the gold is the player's, the day is remembered and the game saved.
	/// </summary>
	public void onCollectClickHandler() {
		AudioController.Play("button");

		HQ.center.currency.gold += rewardGold;
		HQ.center.playerState.lastDailyRewardDay = today();
		HQ.center.SaveGame();

		panel.SetActive(false);
	}
}
