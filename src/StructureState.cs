/// <summary>
/// How many copies of a map structure the player owns now, and the most ever owned; a shop
/// level that needs the structure can only be bought while enough are owned.
/// </summary>
public class StructureState {

	/// <summary>The structure's name (key of MapState.structures).</summary>
	public string name = string.Empty;
	/// <summary>Copies owned now.</summary>
	public int amount;
	/// <summary>The most copies ever owned; when amount is below it, the shop asks to regain the lost ones.</summary>
	public int maxAmountOwned;

	public StructureState() {
	}

	public StructureState(string name) {
		this.name = name;
	}
}
