using UnityEngine;

/// <summary>
/// The princess's speech bubble at the top of the tower. Show puts up a line for a number of seconds
/// of game time; a tutorial line starts and ends its tutorial step like a CharacterBubble does.
/// </summary>
public class TowerBubble : MonoBehaviour {

	[HideInInspector]
	public static TowerBubble towerBubble;

	public UILabel label;

	private float timer;
	private bool tutorialStep;

	void Awake() {
		// Set while the scene's object is still active; Show turns it on when needed.
		towerBubble = this;
		gameObject.SetActive(false);
	}

	void OnDestroy() {
		towerBubble = null;
	}

	/// <summary>
	/// Shows text for stayTime seconds. With tutorialStep the step starts now and finishes when the
	/// bubble goes.
	/// </summary>
	public static void Show(string text, bool tutorialStep, float stayTime) {
		towerBubble.label.text = text;
		towerBubble.tutorialStep = tutorialStep;
		towerBubble.timer = stayTime;
		towerBubble.gameObject.SetActive(true);
		if (tutorialStep) {
			EventManager.manager.TutorialStepStarted();
		}
	}

	void Update() {
		timer -= Game.deltaTime;
		if (timer <= 0f) {
			gameObject.SetActive(false);
			label.text = string.Empty;
			if (tutorialStep) {
				tutorialStep = false;
				EventManager.manager.TutorialStepFinished();
			}
		}
	}
}
