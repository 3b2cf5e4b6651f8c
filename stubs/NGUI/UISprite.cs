// Stand-in for NGUI's UISprite: keeps its sprite name.
public class UISprite : UIWidget {

	public string spriteName = string.Empty;
}
