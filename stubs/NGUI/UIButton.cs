// Stand-in for NGUI's UIButton: a tap on its object runs its onClick handlers while it is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	void OnClick() {
		if (isEnabled && enabled) {
			EventDelegate.Execute(onClick);
		}
	}
}
