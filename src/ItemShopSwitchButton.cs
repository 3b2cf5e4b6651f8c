using UnityEngine;

/// <summary>
/// Holds a reference to the item shop object; it has no behaviour of its own.
/// </summary>
public class ItemShopSwitchButton : MonoBehaviour {
		
	public GameObject itemShop;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
