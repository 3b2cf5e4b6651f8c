// Stand-in for NGUI's UIDrawCall: the draw calls NGUI keeps; nothing is drawn, so none are kept.
using UnityEngine;

public class UIDrawCall : MonoBehaviour {

	public static void ReleaseAll() {}
}
