using UnityEngine;

/// <summary>
/// The battle camera's usual control: it keeps the hero in view, following him up and down the
/// tower. The scripted camera switches it off while it pans.
/// </summary>
public class CameraCtrl : MonoBehaviour {

	/// <summary>Height of the camera above the hero.</summary>
	public float heightAboveHero = 1f;

	void LateUpdate() {
		if (Game.manager == null || Game.manager.thePlayer == null) {
			return;
		}
		Vector3 position = transform.position;
		position.y = Game.manager.thePlayer.mytransform.position.y + heightAboveHero;
		transform.position = position;
	}
}
