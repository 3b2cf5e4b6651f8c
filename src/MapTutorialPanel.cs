using UnityEngine;

/// <summary>
/// The map's tutorial objects, in one panel over the map: the princess's speech bubble, the arrow
/// to the shop's upgrade button and the finger pointing at the wizard to select.
/// </summary>
public class MapTutorialPanel : MonoBehaviour {

	public GameObject princessBubble;
	public GameObject shopUpgradeTutorialArrow;
	public GameObject mageUnlockSelectFinger;
}
