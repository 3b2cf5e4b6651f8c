// Stand-in for NGUI's widgets: a widget keeps what is set; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {

	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}
