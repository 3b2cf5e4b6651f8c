using UnityEngine;

/// <summary>
/// Moves and turns an agent's transform. Plain object owned by its agent; the agent calls Drive once
/// a frame.
/// </summary>
public class Driver {
	public Transform mytransform;
	public DriverState state = new DriverState();

	/// <summary>
	/// One frame of movement at speed (units per second of game time). The base driver stands still.
	/// </summary>
	public virtual void Drive(float speed) {
	}

	/// <summary>
	/// Turns the agent to face the camera, as a billboard.
	/// </summary>
	public virtual void LookAtCamera(bool fixOrientation) {
		mytransform.LookAtCamera();
	}
}
