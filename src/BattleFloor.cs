/// <summary>A floor taken into battle: its kind and its level.</summary>
public class BattleFloor {

	public Floor.Kind kind;
	public int level;
}
