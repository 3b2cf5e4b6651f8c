using System.Collections.Generic;

/// <summary>The player's side of the world: the islands that can be attacked next.</summary>
public class PlayerStrategist {

	readonly Strategy strategy;

	public PlayerStrategist(Strategy strategy) {
		this.strategy = strategy;
	}

	/// <summary>Each location that follows, in map order, one the player has conquered.</summary>
	public IEnumerable<Location> accessible {
		get {
			for (int i = 1; i < strategy.locations.Count; i++) {
				if (!strategy.worldState.neverConqueredByPlayer(strategy.locations[i - 1])) {
					yield return strategy.locations[i];
				}
			}
		}
	}
}
