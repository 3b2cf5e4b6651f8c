/// <summary>
/// A visual effect an agent shows at a moment of its work: which prefab, when, and for how long.
/// </summary>
public class EffectSheet {
	public enum Occurance {
		ON_FIRE,
		ON_CAST_END,
	}

	public Occurance occurance;
	/// <summary>
	/// Resources name of the effect's prefab; an empty name gives a bare effect object.
	/// </summary>
	public string prefabName = string.Empty;
	/// <summary>
	/// Seconds of game time the effect lasts; zero or less keeps it until it is destroyed.
	/// </summary>
	public float lifeTime;
}
