// Stand-in for NGUI's RealTime: time that runs while the game is paused.
public static class RealTime {

	public static float deltaTime {
		get { return UnityEngine.Time.unscaledDeltaTime; }
	}
}
