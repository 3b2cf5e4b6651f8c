using System.Collections.Generic;

/// <summary>
/// A weapon as an agent's sheet describes it: one card per level, 1-based. Init picks the card of
/// the current level.
/// </summary>
public class WeaponSheet {
	public int level = 1;
	public List<WeaponCard> levels = new List<WeaponCard>();

	private WeaponCard current;

	/// <summary>
	/// A level past the last card uses the last card.
	/// </summary>
	public void Init() {
		int index = level - 1;
		if (index >= levels.Count) {
			index = levels.Count - 1;
		}
		if (index < 0) {
			index = 0;
		}
		current = levels[index];
	}

	public WeaponCard currentLevel {
		get { return current; }
	}
}
