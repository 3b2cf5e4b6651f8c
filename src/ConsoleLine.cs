/*
 * Shows recent messages stacked in one label and hides itself once the time given to the latest
 * Show runs out, counted in real time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsoleLine : MonoBehaviour {

	public static ConsoleLine line;
	public UILabel label;

	float time;
	List<string> messages = new List<string>();
	
	void Awake() {
		line = this;
		gameObject.SetActive(false);
	}
	
	void OnDestroy() {
		line = null;
	}

	// Update is called once per frame
	void Update () {
		time -= RealTime.deltaTime;
		if (time <= 0) {
			gameObject.SetActive(false);
			messages.Clear();
			label.text = string.Empty;
		}
	}

	public void Clear() {
		messages.Clear();
		label.text = string.Empty;
	}
	
	public void Show(string text, float time = 3f) {
		this.time = time;
		
		// Keeps at most six messages: with six stored, the oldest is dropped before the new one is
		// added.
		if (messages.Count > 5) {
			messages.RemoveAt(0);
		}
		
		messages.Add(text);
		label.text = string.Empty;

		foreach (string m in messages) {
			label.text = label.text + "\n" + m;
		}
		gameObject.SetActive(true);	
	}
}
