using UnityEngine;

/// <summary>
/// An island on the map, a child of the map named after its Location. It ties the strategy's
/// location and the map state's island to its object, shows on its banner who holds it, marks the
/// next island to attack, and opens the pre-battle popup when tapped.
/// </summary>
public class MapIsland : MonoBehaviour {

	/// <summary>
	/// The ground an island's battle is fought on.
	/// </summary>
	public enum IslandType {
		GRASS
	}

	public IslandType islandType = IslandType.GRASS;

	/// <summary>
	/// The attack level the island's waves are chosen for.
	/// </summary>
	public int attackLevel = 1;

	/// <summary>
	/// The island's flag with its number. It sits under the map's IslandNumbers rather than under
	/// the island, so the map shows and hides it along with the island.
	/// </summary>
	public GameObject banner;
	public UILabel bannerNumberLabel;
	public UISprite bannerSprite;

	[HideInInspector]
	public IslandState myState;

	private Location myLocation;
	private BoxCollider tapCollider;

	void Awake() {
		myState = HQ.center.mapState.islands[name];
		myLocation = HQ.strategy.namedLocations[name];
		myLocation.mapIsland = gameObject;
		tapCollider = GetComponent<BoxCollider>();

		// Islands are numbered in map order from the player base, as HQ numbers the banner.
		bannerNumberLabel.text = (HQ.strategy.locations.IndexOf(myLocation) + 1).ToString();
	}

	/// <summary>
	/// Shows the island as it now stands: the banner says whether the player holds it, the next
	/// island to attack is shown unlocked with the banner glow and the rays on it, and the island
	/// takes taps only while the map allows clicking.
	/// </summary>
	public void RefreshVisuals() {
		Map map = Map.manager;

		bannerSprite.spriteName = HQ.strategy.worldState.conqueredByPlayer(myLocation) ? "banner_player" : "banner_enemy";

		if (map.nextIsland == this) {
			gameObject.SetActive(true);
			banner.SetActive(true);

			map.bannerGlow.transform.position = banner.transform.position;
			map.bannerGlow.gameObject.SetActive(true);

			map.nextIslandRaysMarker.transform.position = transform.position;
			map.nextIslandRaysMarker.SetActive(true);
		}

		tapCollider.enabled = !map.clickingDisabled;
	}

	public IslandType getIslandType() {
		return islandType;
	}

	/// <summary>
	/// The island becomes the one attacked: the hub's current island, and the waves it sends at
	/// its attack level.
	/// </summary>
	public void doAttackBookkeeping() {
		HQ.center.prepareForAttack(myState, attackLevel);
	}

	/// <summary>
	/// What the pre-battle popup shows of this island.
	/// </summary>
	public PrePrePopupDef fillPrePrePopupDef() {
		PrePrePopupDef def = new PrePrePopupDef();
		def.islandName = name;
		def.islandNumber = bannerNumberLabel.text;
		def.conquered = HQ.strategy.worldState.conqueredByPlayer(myLocation);
		def.strongestOpponent = MapSheet.getStrongestOpponent(Sheets.WaveSetFor(name, attackLevel));
		def.dragon = Sheets.mapSheet.getDragon(name);
		return def;
	}

	/// <summary>
	/// A tap opens the pre-battle popup, once the map's entry sequence is over and while clicking is
	/// allowed, for an island the player holds or can attack.
	/// </summary>
	void OnClick() {
		Map map = Map.manager;

		if (map.clickingDisabled || map.mapSequencePhase != Map.MapSequencePhase.WAITING_TAP) {
			return;
		}

		bool canAttack = false;
		foreach (Location loc in HQ.strategy.playerStrategist.accessible) {
			if (loc == myLocation) {
				canAttack = true;
			}
		}

		if (!canAttack && !HQ.strategy.worldState.conqueredByPlayer(myLocation)) {
			return;
		}

		AudioController.Play("button");
		map.anyIslandTapped = true;
		HQ.center.tappedIslandName = name;
		HQ.center.uiManager.prePreBattlePopup.openPanel(fillPrePrePopupDef());
	}
}
