// Stand-in for NGUI's UIEventListener: a tap on its object calls onClick with the object. Like
// every delegate, onClick is not saved with the object, so a copy starts without handlers.
using UnityEngine;

public class UIEventListener : MonoBehaviour {

	public delegate void VoidDelegate(GameObject go);

	[System.NonSerialized]
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	void OnClick() {
		onClick?.Invoke(gameObject);
	}
}
