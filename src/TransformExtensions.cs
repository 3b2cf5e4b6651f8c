using UnityEngine;

/// <summary>
/// Billboarding for sprites and effects that must always face the player.
/// </summary>
public static class TransformExtensions {

	/// <summary>
	/// Turns the transform the way the camera looks, so its face is seen square on. Without a camera
	/// given, the main camera is used; with none in the scene nothing turns.
	/// </summary>
	public static void LookAtCamera(this Transform t, Camera camera = null) {
		if (camera == null) {
			camera = Camera.main;
		}
		if (camera == null) {
			return;
		}
		t.rotation = camera.transform.rotation;
	}
}
