// Stand-in for NGUI's EventDelegate: a handler that a button or tween calls.
using System.Collections.Generic;

[System.Serializable]
public class EventDelegate {

	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback callback) {
		this.callback = callback;
	}

	public void Execute() {
		callback?.Invoke();
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray()) {
			d.Execute();
		}
	}
}
