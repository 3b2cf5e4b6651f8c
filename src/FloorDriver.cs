using UnityEngine;

/// <summary>
/// Walks an agent along the tower's waypoints: towards state.targetWaypoint, then on to the next one
/// (UP) or the previous one (DOWN), until the path ends.
/// </summary>
public class FloorDriver : Driver {

	/// <summary>
	/// The waypoint to walk to first.
	/// </summary>
	public void SetHeading(Waypoint waypoint) {
		state.targetWaypoint = waypoint;
	}

	/// <summary>
	/// Turning round heads back to the waypoint just passed, so the agent does not walk on to the one
	/// ahead first.
	/// </summary>
	public void SetDirection(EDirection direction) {
		if (state.targetWaypoint != null && state.direction != EDirection.NONE && direction != EDirection.NONE && direction != state.direction) {
			Waypoint behind = direction == EDirection.UP ? state.targetWaypoint.next : state.targetWaypoint.prev;
			if (behind != null) {
				state.targetWaypoint = behind;
			}
		}
		state.direction = direction;
	}

	/// <summary>
	/// Covers speed * Game.deltaTime along the path, passing as many waypoints as that reaches. At the
	/// path's end the agent stops there and the direction becomes NONE.
	/// </summary>
	public override void Drive(float speed) {
		if (state.deactivated || state.direction == EDirection.NONE) {
			return;
		}
		float step = speed * Game.deltaTime;
		while (step > 0f && state.targetWaypoint != null) {
			Vector3 toTarget = state.targetWaypoint.transform.position - mytransform.position;
			float distance = toTarget.magnitude;
			if (distance > step) {
				mytransform.position = mytransform.position + toTarget * (step / distance);
				return;
			}
			mytransform.position = state.targetWaypoint.transform.position;
			step -= distance;
			Waypoint following = state.direction == EDirection.UP ? state.targetWaypoint.next : state.targetWaypoint.prev;
			if (following == null) {
				state.direction = EDirection.NONE;
				return;
			}
			state.targetWaypoint = following;
		}
	}
}
