using UnityEngine;

/// <summary>
/// The game's start-up, on the boot scene: reads the sheets, creates the state hub and loads the
/// save, then loads the menu once the framework's start-up time has passed. It stays for the
/// whole game and ticks the timers that update themselves.
/// </summary>
public class GameInit : MonoBehaviour {

	/// <summary>Seconds the boot scene stays before the menu loads.</summary>
	public float bootTime = 4f;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		Sheets.Load();
		HQ.StartGame();
		StartCoroutine(LoadMenu());
	}

	System.Collections.IEnumerator LoadMenu() {
		yield return new WaitForSeconds(bootTime);
		Application.LoadLevelAsync("menu");
	}

	void Update() {
		Timer.UpdateAll();
	}
}
