using UnityEngine;

/// <summary>
/// The end of a battle on the HUD: the win or the lose screen shows for showTime seconds (real
/// time), then the game goes back to the map through the loader and the sequence's end is told.
/// </summary>
public class EndSequence : MonoBehaviour {

	public GameObject completeWinScreen;
	public GameObject completeLoseScreen;
	public float showTime = 3f;

	private bool showing;
	private bool victory;
	private float timeLeft;

	public void ShowVictory() {
		victory = true;
		completeWinScreen.SetActive(true);
		AudioController.Play("Victory");
		Begin();
	}

	public void ShowDefeat() {
		victory = false;
		completeLoseScreen.SetActive(true);
		AudioController.Play("Defeat");
		Begin();
	}

	private void Begin() {
		showing = true;
		timeLeft = showTime;
	}

	void Update() {
		if (!showing) {
			return;
		}
		timeLeft -= RealTime.deltaTime;
		if (timeLeft > 0f) {
			return;
		}
		showing = false;
		LevelLoader.LoadMap(true, false);
		if (victory) {
			EventManager.manager.VictorySequenceEnded();
		} else {
			EventManager.manager.DefeatSequenceEnded();
		}
	}
}
