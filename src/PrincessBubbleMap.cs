using UnityEngine;

/// <summary>
/// The princess's speech bubble on the map, one for the scene: she says a line for some seconds,
/// or until hidden.
/// </summary>
public class PrincessBubbleMap : MonoBehaviour {

	private static PrincessBubbleMap princess;

	public GameObject bubble;
	public UILabel textLabel;

	private float stayTime;
	private bool fullScreenClick;

	void Awake() {
		princess = this;
		bubble.SetActive(false);
	}

	/// <summary>
	/// Shows the bubble with the text, replacing any line already shown. With a stay time above
	/// zero it hides after that many seconds (of real time), with -1 it stays until Hide; with
	/// fullScreenClick a tap anywhere hides it.
	/// </summary>
	public static void Show(string text, bool fullScreenClick, float stayTime) {
		princess.textLabel.text = text;
		princess.stayTime = stayTime;
		princess.fullScreenClick = fullScreenClick;
		princess.bubble.SetActive(true);
	}

	public static void Hide() {
		princess.bubble.SetActive(false);
	}

	public static bool IsShown() {
		return princess.bubble.activeSelf;
	}

	void Update() {
		if (!bubble.activeSelf) {
			return;
		}

		if (stayTime > 0f) {
			stayTime -= RealTime.deltaTime;
			if (stayTime <= 0f) {
				Hide();
			}
		}

		if (fullScreenClick && Input.GetMouseButtonDown(0)) {
			Hide();
		}
	}
}
