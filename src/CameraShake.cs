using UnityEngine;

/// <summary>
/// Shakes the camera it sits on when told (EventManager.CameraShake(magnitude, seconds)); a zero
/// magnitude or time stops a shake at once.
/// </summary>
public class CameraShake : MonoBehaviour {

	private float magnitude;
	private float timeLeft;
	private Vector3 offset = Vector3.zero;

	void Awake() {
		EventManager.manager.cameraShakeDelegate += Shake;
	}

	void OnDestroy() {
		EventManager.manager.cameraShakeDelegate -= Shake;
	}

	public void Shake(float shakeMagnitude, float seconds) {
		magnitude = shakeMagnitude;
		timeLeft = seconds;
		if (magnitude <= 0f || timeLeft <= 0f) {
			Settle();
		}
	}

	public bool shaking {
		get { return timeLeft > 0f && magnitude > 0f; }
	}

	void LateUpdate() {
		if (!shaking) {
			return;
		}
		timeLeft -= Game.deltaTime;
		if (timeLeft <= 0f) {
			Settle();
			return;
		}
		Vector3 next = new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);
		transform.position = transform.position - offset + next;
		offset = next;
	}

	private void Settle() {
		transform.position = transform.position - offset;
		offset = Vector3.zero;
		timeLeft = 0f;
	}
}
