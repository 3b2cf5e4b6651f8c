// Stand-in for NGUI's UIDragScrollView: lets drags on its object scroll a view; no drags here.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour {}
