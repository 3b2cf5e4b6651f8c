using System.Collections.Generic;

/// <summary>
/// The upgrade state of one hero's stats (MapState.heroStatsStates holds one per hero).
/// </summary>
public class HeroStatsState {

	/// <summary>By stat kind (HeroStatsDef.Kind as int).</summary>
	public Dictionary<int, ShopItemState> statStates = new Dictionary<int, ShopItemState>();

	public HeroStatsState(HeroStatsDef def) {
		foreach (KeyValuePair<int, ShopItemDefinition> entry in def.sortedItemDefs) {
			statStates[entry.Key] = new ShopItemState(entry.Value);
		}
	}
}
