using UnityEngine;

/// <summary>
/// Scrolls the map panel it sits on: brings a target to the middle of the screen, smoothly or at
/// once, if asked keeping the screen within the map segments the player has reached, and puts a
/// locator marker on targets.
/// </summary>
public class UIScrollMap : MonoBehaviour {

	/// <summary>
	/// The locator that setMarker puts on a target; it lies under the map, so it scrolls with it.
	/// </summary>
	public GameObject marker;

	/// <summary>
	/// How quickly a smooth scroll closes in: the share of the remaining way covered in a second.
	/// </summary>
	public float strength = 8f;

	/// <summary>
	/// Set when a scroll starts; reachedTarget is cleared then and set when the panel arrives.
	/// </summary>
	[HideInInspector]
	public bool scrollingStarted = false;
	[HideInInspector]
	public bool reachedTarget = false;

	private Vector3 targetPosition;

	public void setMarker(GameObject target) {
		marker.transform.position = target.transform.position;
		marker.SetActive(true);
	}

	/// <summary>
	/// Moves the panel so the target comes to the middle of the screen, at once or over the next
	/// frames. Restricted, the panel goes no further than keeps the screen within the reached map
	/// segments and the target's own, or centres them when they are smaller than the screen.
	/// </summary>
	public void scrollMap(GameObject target, bool immediately, bool restrictWithinReachedMap) {
		UIManager uiManager = HQ.center.uiManager;
		Transform space = transform.parent;

		Vector3 screenCentre = space.InverseTransformPoint(uiManager.uiCamera.transform.position);
		Vector3 targetPoint = space.InverseTransformPoint(target.transform.position);
		Vector3 shift = screenCentre - targetPoint;
		shift.z = 0;

		if (restrictWithinReachedMap) {
			Bounds reached = reachedMapBounds(space, targetPoint);
			Vector3 halfScreen = uiManager.screenBounds.extents;
			shift.x = restrictShift(shift.x, reached.min.x, reached.max.x, screenCentre.x, halfScreen.x);
			shift.y = restrictShift(shift.y, reached.min.y, reached.max.y, screenCentre.y, halfScreen.y);
		}

		targetPosition = transform.localPosition + shift;
		scrollingStarted = true;
		reachedTarget = false;

		if (immediately) {
			transform.localPosition = targetPosition;
			reachedTarget = true;
		}
	}

	/// <summary>
	/// The bounds of the shown map segments and of the segment holding the target, in the given space.
	/// </summary>
	Bounds reachedMapBounds(Transform space, Vector3 target) {
		Bounds reached = new Bounds();
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		bool first = true;

		foreach (GameObject segment in Map.manager.scrollLimiters) {
			Bounds bounds = segment.GetComponent<UIWidget>().CalculateBounds(space);

			// A segment is shown only once the zeppelin has arrived in it; the one it flies into
			// counts already, so the map follows it there.
			bool holdsTarget = target.x >= bounds.min.x && target.x <= bounds.max.x && target.y >= bounds.min.y && target.y <= bounds.max.y;
			if (!segment.activeSelf && !holdsTarget) {
				continue;
			}

			if (first) {
				min = bounds.min;
				max = bounds.max;
				first = false;
			} else {
				min = new Vector3(Mathf.Min(min.x, bounds.min.x), Mathf.Min(min.y, bounds.min.y), Mathf.Min(min.z, bounds.min.z));
				max = new Vector3(Mathf.Max(max.x, bounds.max.x), Mathf.Max(max.y, bounds.max.y), Mathf.Max(max.z, bounds.max.z));
			}
		}

		reached.SetMinMax(min, max);
		return reached;
	}

	/// <summary>
	/// A shift along one axis, limited so that content from min to max, moved by it, still covers
	/// the screen around centre; content narrower than the screen is centred.
	/// </summary>
	static float restrictShift(float shift, float min, float max, float centre, float halfScreen) {
		float lowest = centre + halfScreen - max;
		float highest = centre - halfScreen - min;

		if (lowest > highest) {
			return centre - (min + max) / 2f;
		}

		return Mathf.Min(Mathf.Max(shift, lowest), highest);
	}

	void Update() {
		if (!scrollingStarted || reachedTarget) {
			return;
		}

		Vector3 position = Vector3.Lerp(transform.localPosition, targetPosition, Mathf.Min(1f, strength * RealTime.deltaTime));

		if ((targetPosition - position).magnitude < 1f) {
			position = targetPosition;
			reachedTarget = true;
		}

		transform.localPosition = position;
	}
}
