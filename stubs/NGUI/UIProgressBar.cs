// Stand-in for NGUI's UIProgressBar: keeps its value, from 0 to 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour {

	[SerializeField]
	float barValue = 1f;

	public float value {
		get { return barValue; }
		set { barValue = Mathf.Clamp01(value); }
	}
}
