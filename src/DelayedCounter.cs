using UnityEngine;

/// <summary>
/// A number shown on the HUD that runs toward its real value a step a frame instead of jumping:
/// a tenth of the way, and at least 1.
/// </summary>
public class DelayedCounter {

	public int value;

	private int target;

	public void SetTargetValue(int targetValue) {
		target = targetValue;
	}

	/// <summary>Steps the shown value toward the current real value; true when it moved.</summary>
	public bool valueChanged(int current) {
		target = current;
		if (value == target) {
			return false;
		}
		int difference = target > value ? target - value : value - target;
		int step = Mathf.Max(1, difference / 10);
		value = value < target ? Mathf.Min(target, value + step) : Mathf.Max(target, value - step);
		return true;
	}
}
