// Stand-in for NGUI's UIPanel: keeps its depth and alpha; nothing is clipped or drawn.
using UnityEngine;

public class UIPanel : UIRect {

	public int depth;

	[SerializeField]
	float panelAlpha = 1f;

	public override float alpha {
		get { return panelAlpha; }
		set { panelAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
	public void Refresh() {}
}
