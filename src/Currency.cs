/// <summary>The player's gold and gems, and the ore of the battle.</summary>
public class Currency {

	public int gold;
	public int gems;
	public int ore;
}
