using System.Collections.Generic;

/// <summary>
/// Who holds each location: the islands the player has ever conquered, those the player holds
/// now, and those the baron's armies may occupy again. Saved with the game.
/// </summary>
public class WorldState {

	public List<string> everConquered = new List<string>();
	public List<string> held = new List<string>();
	public List<string> inhabitableByBaronArmies = new List<string>();

	public bool neverConqueredByPlayer(Location location) {
		return !everConquered.Contains(location.name);
	}

	public bool conqueredByPlayer(Location location) {
		return held.Contains(location.name);
	}

	public void markIslandInhabitableByBaronArmies(Location location) {
		if (!inhabitableByBaronArmies.Contains(location.name)) {
			inhabitableByBaronArmies.Add(location.name);
		}
	}

	/// <summary>The player has won the island; the first time, what it unlocks is unlocked.</summary>
	public void markConqueredByPlayer(Location location) {
		if (!everConquered.Contains(location.name)) {
			everConquered.Add(location.name);
			HQ.center.unlockItemsAt(location);
		}
		if (!held.Contains(location.name)) {
			held.Add(location.name);
		}
	}
}
