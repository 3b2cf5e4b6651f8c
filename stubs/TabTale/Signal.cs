// Stand-in for the TabTale SDK's signals: listeners are added, removed and called on Dispatch.
using System;
using System.Collections.Generic;

namespace TabTale {

	/// <summary>A signal without arguments. A listener already added is not added twice.</summary>
	public class Signal {

		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action listener) {
			if (!listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		public void RemoveListener(Action listener) {
			listeners.Remove(listener);
		}

		/// <summary>Calls the listeners added before the call; they may remove themselves meanwhile.</summary>
		public void Dispatch() {
			foreach (Action listener in listeners.ToArray()) {
				listener();
			}
		}
	}

	/// <summary>A signal with one argument.</summary>
	public class Signal<T> {

		readonly List<Action<T>> listeners = new List<Action<T>>();

		public void AddListener(Action<T> listener) {
			if (!listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		public void RemoveListener(Action<T> listener) {
			listeners.Remove(listener);
		}

		public void Dispatch(T arg) {
			foreach (Action<T> listener in listeners.ToArray()) {
				listener(arg);
			}
		}
	}

	/// <summary>A signal with two arguments.</summary>
	public class Signal<T1, T2> {

		readonly List<Action<T1, T2>> listeners = new List<Action<T1, T2>>();

		public void AddListener(Action<T1, T2> listener) {
			if (!listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		public void RemoveListener(Action<T1, T2> listener) {
			listeners.Remove(listener);
		}

		public void Dispatch(T1 arg1, T2 arg2) {
			foreach (Action<T1, T2> listener in listeners.ToArray()) {
				listener(arg1, arg2);
			}
		}
	}
}
