/*
 * Moves an agent's transform in a circle around the world origin and turns it to face the camera.
 * SetAgent must run first because it sets the transform the other methods use.
 */
using UnityEngine;

public class CircularDriver : Driver {
	public Agent myAgent; //only for enduser debug

	void Start () {
	
	}

	void Update () {
	
	}

	public void SetAgent(Agent agent) {
		myAgent = agent;
		mytransform = myAgent.transform;
	}

	public void Move(float speed) {
		// RotateAround takes degrees, so speed is degrees per unit of game time.
		mytransform.RotateAround(Vector3.zero, Vector3.up, speed * Game.deltaTime);
	}
	
	public override void LookAtCamera(bool fixOrientation) {
		mytransform.LookAt(mytransform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up);
	}
}
