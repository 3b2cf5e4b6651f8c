/*
 * Shows one modal message with an item icon. showAnnouncement stores the text and sprite name,
 * clears initialized and activates the object; the next Update copies both into the label and
 * icon, so they arrive after Start has cleared the label. onClose hides the object and resets the
 * flag for the next message.
 */
using UnityEngine;

public class UIModalAnnouncement : MonoBehaviour
{
	public UIButton closeButton;
	public UILabel textLabel;

	private string text;
	private string itemIconName;
	private UISprite buttonSprite;
	private UISprite itemIcon;
	private bool initialized = false;

	// Use this for initialization
	void Start()
	{
		this.buttonSprite = this.closeButton.GetComponent<UISprite>();
		this.textLabel.text = string.Empty;
		this.textLabel.gameObject.SetActive(true);
		this.itemIcon = this.transform.FindChild("ShopItemSprite").GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!this.initialized)
		{
			this.initialized = true;

			this.textLabel.text = text;
			this.itemIcon.spriteName = this.itemIconName;
			this.textLabel.gameObject.SetActive(true);
		}
	}

	public void showAnnouncement(string text, string itemIconName)
	{
		this.text = text;
		this.itemIconName = itemIconName;
		this.initialized = false;

		if (!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}	
	}

	public void onClose()
	{
		this.gameObject.SetActive(false);
		this.initialized = false;

	}
}
