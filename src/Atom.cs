using UnityEngine;

/// <summary>
/// The smallest thing of the game world that takes part in play: it keeps its transform at hand and
/// can be told things by Message.
/// </summary>
public class Atom : MonoBehaviour {

	private Transform cachedTransform;

	/// <summary>
	/// The object's own transform, looked up once. A property rather than a field set in Awake,
	/// because Map and others declare their own Awake.
	/// </summary>
	public Transform mytransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	/// <summary>
	/// Tells the atom something; what it answers depends on the message. A plain atom ignores
	/// every message.
	/// </summary>
	public virtual object Receive(Message msg, object sender = null, params object[] args) {
		return null;
	}
}
