/// <summary>
/// Which way a driver walks along the waypoint path: UP towards the roof (Waypoint.next), DOWN
/// towards the ground (Waypoint.prev). NONE (0) stands still.
/// </summary>
public enum EDirection {
	NONE = 0,
	UP,
	DOWN,
}
