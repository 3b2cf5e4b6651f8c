using UnityEngine;

/// <summary>
/// The reach of an agent, on a child object with a trigger collider: what enters or leaves it is
/// told to the agent above, which notices it as a target (Agent.SensorEnter / SensorExit).
/// </summary>
public class Sensor : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		Agent agent = transform.parent.gameObject.GetComponent<Agent>();
		if (agent != null && !agent.isDead) {
			agent.SensorEnter(other);
		}
	}

	void OnTriggerExit(Collider other) {
		Agent agent = transform.parent.gameObject.GetComponent<Agent>();
		if (agent != null) {
			agent.SensorExit(other);
		}
	}
}
