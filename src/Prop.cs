/// <summary>
/// A piece of scenery with a part to play, such as the dormant demon statue of a sacrificial floor.
/// </summary>
public class Prop : Atom {

	/// <summary>
	/// APPEAR plays its appear animation, then rests in idle.
	/// </summary>
	public override object Receive(Message msg, object sender = null, params object[] args) {
		if (msg == Message.APPEAR) {
			animation.Play("appear");
			animation.PlayQueued("idle");
		}
		return null;
	}
}
