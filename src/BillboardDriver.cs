/// <summary>
/// Driver of an agent that never walks (a trap): each frame it only keeps the agent facing the
/// camera.
/// </summary>
public class BillboardDriver : Driver {

	public override void Drive(float speed) {
		LookAtCamera(true);
	}
}
