using UnityEngine;

/// <summary>
/// A shot on its way: it flies at its target at its speed (game time) and hits it with its weapon's
/// card when it arrives; then, or when the target is gone, it is put away for the next shot.
/// </summary>
public class Projectile : MonoBehaviour {

	[HideInInspector]
	public Agent shooter;
	[HideInInspector]
	public Agent target;
	[HideInInspector]
	public WeaponCard weapon;
	[HideInInspector]
	public float speed;

	void Update() {
		if (target == null || target.isDead || !target.gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
			return;
		}
		Vector3 toTarget = target.mytransform.position - transform.position;
		float step = speed * Game.deltaTime;
		if (toTarget.magnitude <= step) {
			transform.position = target.mytransform.position;
			gameObject.SetActive(false);
			weapon.FireAt(target, shooter);
			return;
		}
		transform.position = transform.position + toTarget * (step / toTarget.magnitude);
	}
}
