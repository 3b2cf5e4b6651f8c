using UnityEngine;

public class RealMoneyShopTabGUI : MonoBehaviour
{
	public RealMoneyShopGUI.Tab tab; 
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public void onButtonClick()
	{
		AudioController.Play("button");
		
		// Goes through the shop's shared RealMoneyShopGUI, so the tab switches even if this button
		// belongs to another hierarchy.
		RealMoneyShop.realMoneyShop.GetComponent<RealMoneyShopGUI>().switchToTab(tab);
	}
}
