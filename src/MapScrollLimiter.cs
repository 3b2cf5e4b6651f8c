using UnityEngine;

/// <summary>
/// A segment of the map; the segments shown bound how far the map scrolls. A segment opens when
/// the island before it is conquered; the clouds covering the map past the segment being left are
/// then pulled up to reveal the way on.
/// </summary>
public class MapScrollLimiter : MonoBehaviour {

	/// <summary>
	/// The island whose conquest unlocks this segment; for the first segment, the player base.
	/// </summary>
	public GameObject unlocksAfterIsland;

	/// <summary>
	/// How long the cover clouds take to be pulled up, and how far up they go.
	/// </summary>
	public float cloudPullTime = 1.5f;
	public float cloudPullHeight = 800f;

	/// <summary>
	/// True once the clouds over the way past this segment are gone.
	/// </summary>
	[HideInInspector]
	public bool cloudsRemoved = false;

	private bool pulling = false;
	private float pullTimeLeft;
	private Vector3 cloudsFrom;

	/// <summary>
	/// Pulls the map's moving cover clouds up from where the static ones stood. When they are gone
	/// they are hidden and cloudsRemoved is set, which lets the map's entry sequence go on.
	/// </summary>
	public void PullUpClouds() {
		Map map = Map.manager;

		cloudsFrom = map.staticCoverClouds.transform.localPosition;
		map.movingCoverClouds.transform.localPosition = cloudsFrom;
		map.movingCoverClouds.gameObject.SetActive(true);

		cloudsRemoved = false;
		pullTimeLeft = cloudPullTime;
		pulling = true;
	}

	void Update() {
		if (!pulling) {
			return;
		}

		pullTimeLeft -= Time.deltaTime;
		float done = 1f - Mathf.Max(pullTimeLeft, 0f) / cloudPullTime;

		Transform clouds = Map.manager.movingCoverClouds.transform;
		clouds.localPosition = cloudsFrom + new Vector3(0, cloudPullHeight * done, 0);

		if (pullTimeLeft <= 0f) {
			pulling = false;
			clouds.gameObject.SetActive(false);
			cloudsRemoved = true;
		}
	}
}
