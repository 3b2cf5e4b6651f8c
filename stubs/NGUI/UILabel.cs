// Stand-in for NGUI's UILabel: keeps its text and settings; the text is not wrapped or drawn.
using UnityEngine;

public class UILabel : UIWidget {

	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = string.Empty;
	public Color effectColor = Color.black;
	public Overflow overflowMethod = Overflow.ShrinkContent;

	/// <summary>The text as shown; nothing wraps it here, so it is the text.</summary>
	public string processedText {
		get { return text; }
	}

	/// <summary>The text is not laid out.</summary>
	public void UpdateNGUIText() {}
}
