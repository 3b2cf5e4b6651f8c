/*
 * Spawns a random stack of cloud prefabs and swings each cloud sideways every frame. The manager
 * creates 15 to 21 clouds, each higher than the last, and calls every Cloud's Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudManager : MonoBehaviour {
	public GameObject[] prefabs;
	public List<Cloud> clouds = new List<Cloud>();

	// Use this for initialization
	void Awake () {
		Vector3 v = new Vector3(0, 0f, 8f);

		int cloudCount = Random.Range(15,22);
		for (int i = 0; i < cloudCount; i++) {
			// Chooses a random prefab index in the range 0 to prefabs.Length - 1.
			int index = Random.Range(0, 100) % prefabs.Length;
			GameObject p = prefabs[index];
			GameObject g = Instantiate(p) as GameObject;
			g.transform.parent = gameObject.transform;
			Transform t = g.transform;
			// Each cloud sits 3 to 7.2 units above the previous one, starting from y 0.
			v.y += Random.Range(3f, 7.2f);
			t.position = v;

			clouds.Add(new Cloud(t, Random.Range(0.01f, 0.025f)));
		}
	}

	void Start () {
	}

	// Update is called once per frame
	void Update () {
		foreach (Cloud cloud in clouds) {
			cloud.Update();
		}
	}
}

public class Cloud
{
	public Transform transform;
	public float wspeed;
	
	private float angle;
	private float rangeX;
	private float range = 10;
	
	public Cloud(Transform t, float speed) {
		transform = t;
		wspeed = speed;
		angle = Random.Range(0f,Mathf.PI);
		// Integer from -70 to 39; values strictly between -10 and 10 become 15. The start z is
		// cos(angle) - (range + 20), so range 15 gives about -35 plus cos(angle).
		range = Random.Range(-70,40);
		rangeX = Random.Range(10,100);
		if (range > -10 && range < 10) {
			range = 15;
		}
		t.position = new Vector3(Mathf.Cos(angle) * rangeX, t.position.y, Mathf.Cos(angle) - (range + 20));
		
	}
	
	public void Update() {
		angle+=wspeed * Game.deltaTime;
		float x = Mathf.Cos(angle) * rangeX;
		// An x within 20 of the centre is snapped to 30.
		if(x > -20 && x < 20) {
			x = 30;
		}
		transform.position = new Vector3(x, transform.position.y , transform.position.z);
		transform.LookAtCamera(null);

		// The sign of wspeed is flipped on every update while angle is above 5π.
		if (angle > Mathf.PI*5) {
			wspeed = -wspeed;
		}
	}
}
