/// <summary>
/// An agent built into a floor that never walks: it waits for enemies to come into its reach and
/// acts on them. Its driver, if it has one, only keeps it facing the camera.
/// </summary>
public class Trap : Agent {

	/// <summary>
	/// After the agent's own late work, the driver turns the trap; a trap's driver is never asked to
	/// walk it anywhere.
	/// </summary>
	protected override void LateUpdate() {
		base.LateUpdate();
		if (driver != null) {
			driver.Drive(0f);
		}
	}
}
