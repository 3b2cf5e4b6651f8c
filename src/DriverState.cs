/// <summary>
/// What a driver is doing: the way it walks, the waypoint it heads for, and whether it is switched
/// off (a deactivated driver does not move its agent).
/// </summary>
public class DriverState {
	public EDirection direction = EDirection.NONE;
	public Waypoint targetWaypoint;
	public bool deactivated;
}
