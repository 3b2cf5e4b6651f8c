/// <summary>A power taken into battle: its kind and its level.</summary>
public class BattlePower {

	public PowerSheet.Kind kind;
	public int level;
}
