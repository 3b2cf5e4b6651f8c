using UnityEngine;

public class CoverClouds : MonoBehaviour {

	public Vector3 newLocalPosition;

	// Use this for initialization
	void Start () {
		newLocalPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// Reapplies the stored position every frame, overriding any other change to localPosition.
		if (!newLocalPosition.Equals(transform.localPosition)) {

			transform.localPosition = newLocalPosition; 
		}
	}
}
