/// <summary>
/// A dragon the player has (bred or lent for the tutorial). Its name is the key of
/// Sheets.mapSheet.dragonDefs and of the dragon's power item.
/// </summary>
public class BredDragon {
	public string name = string.Empty;

	/// <summary>
	/// For reading a saved game.
	/// </summary>
	public BredDragon() {
	}

	public BredDragon(string name) {
		this.name = name;
	}
}
