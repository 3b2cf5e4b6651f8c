/// <summary>
/// A hero as listed in a HeroList (the shop's and the battle screen's): its id and whether it
/// is selected or still locked.
/// </summary>
public class HeroItemDefinition {

	/// <summary>The hero's prefab name (key of MapSheet.heroDefs, value of PlayerState.selectedHero).</summary>
	public string heroID = string.Empty;
	/// <summary>The list's selected hero.</summary>
	public bool selected;
	/// <summary>Not unlocked yet: the hero's own power is not owned. Its stats show greyed out.</summary>
	public bool locked;

	public HeroItemDefinition(string heroID) {
		this.heroID = heroID;
	}
}
