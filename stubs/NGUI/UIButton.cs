// Stand-in for NGUI's UIButton: a tap on its object runs its onClick handlers while it is enabled;
// its colour is the widget's on the same object.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;
	public Color defaultColor = Color.white;

	void OnClick() {
		if (isEnabled && enabled) {
			EventDelegate.Execute(onClick);
		}
	}

	/// <summary>Gives the widget on the object the normal colour, or NGUI's grey when disabled.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate) {
		UIWidget[] widgets = GetComponents<UIWidget>();
		if (widgets.Length > 0) {
			widgets[0].color = shouldBeEnabled ? defaultColor : Color.gray;
		}
	}
}
