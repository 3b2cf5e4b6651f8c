// Stand-in for NGUI's UIScrollView: nothing is dragged; ResetPosition puts the view back where it
// started.
using UnityEngine;

public class UIScrollView : MonoBehaviour {

	Vector3 startPosition;
	bool placed;

	void Awake() {
		Place();
	}

	void Place() {
		if (!placed) {
			placed = true;
			startPosition = transform.localPosition;
		}
	}

	/// <summary>Back to the top-left, where the view was when it woke.</summary>
	public void ResetPosition() {
		Place();
		transform.localPosition = startPosition;
	}
}
