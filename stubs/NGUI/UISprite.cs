// Stand-in for NGUI's UISprite: keeps its sprite name and fill (from 0 to 1).
using UnityEngine;

public class UISprite : UIWidget {

	public string spriteName = string.Empty;

	[SerializeField]
	float fill = 1f;

	public float fillAmount {
		get { return fill; }
		set { fill = Mathf.Clamp01(value); }
	}
}
