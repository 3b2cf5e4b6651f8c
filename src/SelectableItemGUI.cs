using UnityEngine;

public class SelectableItemGUI : MonoBehaviour {

	/// <summary>
	/// Data item that this GUI element represents.
	/// </summary>
	public HeroItemDefinition itemDefinition;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
