/// <summary>
/// The powers a player can take into battle. A Kind's number is the power's id: the key of
/// MapState.powerItemStates and of Sheets.sortedPowers, and its name is the key of
/// Sheets.powerItemSheet.shopItemDefinitions (see PowerItemSheet.xml).
/// </summary>
public class PowerSheet {

	public enum Kind {
		/// <summary>Summons a footman; each summon costs ore (item 30's GetCurrentCostOre).</summary>
		FOOTMAN = 30,
		/// <summary>The tutorial battle's only power.</summary>
		HATCHLING = 29,
		/// <summary>The Red Dragon's breath (item 33); its name is the MapSheet dragon's name.</summary>
		RED_DRAGON = 33,
		/// <summary>The heroes' own powers (HeroDef.defaultPowerKind), shown on the heroes tab.</summary>
		KNIGHT = 34,
		ROGUE = 35,
		WIZARD = 36
	}
}
