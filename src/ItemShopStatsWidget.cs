using UnityEngine;

/// <summary>
/// Holds the labels for one stat row in the shop; it has no behaviour of its own.
/// </summary>
public class ItemShopStatsWidget : MonoBehaviour {

	public UILabel statNameLabel;
	public UILabel statValue1Label;
	public UILabel arrowLabel;
	public UILabel statValue2Label;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
