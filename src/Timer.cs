using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A countdown (or count-up) over game time. Its owner calls Update each frame, or sets
/// autoUpdate and the game ticks it.
/// </summary>
public class Timer {

	public delegate void FinishedDelegate();

	static readonly List<Timer> autoUpdated = new List<Timer>();

	public string name = string.Empty;
	public bool countDown = true;
	/// <summary>When set, finished is true only until the next update.</summary>
	public bool forgetAfterFinish;
	public float currentTime;
	/// <summary>True until the timer is first set, and again once its time is up.</summary>
	public bool finished = true;
	/// <summary>True only in the update in which the timer ended.</summary>
	public bool justFinished;
	public event FinishedDelegate OnFinishedEvent;

	float time;
	bool running;

	public bool autoUpdate {
		get { return autoUpdated.Contains(this); }
		set {
			autoUpdated.Remove(this);
			if (value) {
				autoUpdated.Add(this);
			}
		}
	}

	/// <summary>Part of the time still to run, from 1 at the start to 0 at the end.</summary>
	public float percent {
		get { return time > 0 ? (countDown ? currentTime : time - currentTime) / time : 0f; }
	}

	/// <summary>Starts the timer over the given seconds.</summary>
	public void SetTime(float seconds) {
		time = seconds;
		currentTime = countDown ? seconds : 0f;
		finished = false;
		justFinished = false;
		running = true;
	}

	/// <summary>Clears what is left to run, as if the time were up, without the finished event.</summary>
	public void ResetTime() {
		currentTime = countDown ? 0f : time;
		running = false;
		finished = true;
	}

	/// <summary>Ends the timer now, with the finished event.</summary>
	public void Finish() {
		currentTime = countDown ? 0f : time;
		End();
	}

	/// <summary>Halts the timer; it does not finish.</summary>
	public void Stop() {
		running = false;
		justFinished = false;
	}

	public void Update() {
		justFinished = false;
		if (finished && forgetAfterFinish) {
			finished = false;
		}
		if (!running) {
			return;
		}
		currentTime += countDown ? -Time.deltaTime : Time.deltaTime;
		if ((countDown && currentTime <= 0f) || (!countDown && currentTime >= time)) {
			currentTime = countDown ? 0f : time;
			End();
		}
	}

	void End() {
		running = false;
		finished = true;
		justFinished = true;
		if (OnFinishedEvent != null) {
			OnFinishedEvent();
		}
	}

	/// <summary>Ticks every timer with autoUpdate set; the game calls it once a frame.</summary>
	public static void UpdateAll() {
		foreach (Timer timer in autoUpdated.ToArray()) {
			timer.Update();
		}
	}
}
