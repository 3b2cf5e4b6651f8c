// Stand-in for NGUI's UIRoot: marks the top of an NGUI hierarchy; nothing is scaled.
using UnityEngine;

public class UIRoot : MonoBehaviour {}
