/*
 * Runs a door on the roof floor that closes when the first Player-tagged collider enters the
 * trigger and reopens when the last one leaves.
 */
using UnityEngine;

public class Roof : Floor {

	public Transform spawnPoint;
	public int numGuests;
	public GameObject visualDoorLevel1;
	public GameObject visualDoorLevel2;
	public bool playsAnims = true;

	void OnTriggerEnter(Collider other) 
	{
		if (!playsAnims || other.gameObject.tag != "Player")
		{
			return;
		}
		
		// Counting lets several players overlap, and sound and animation play only on the 0→1 and
		// 1→0 changes.
		numGuests++;
		if (numGuests == 1) 
		{
			AudioController.Play("Door_close");
			animation.Play("close");
			animation.PlayQueued("closed");
		}
	}
	
	void OnTriggerExit(Collider other) 
	{
		if (!playsAnims || other.gameObject.tag != "Player")
		{
			return;
		}
		
		numGuests--;
		if (numGuests == 0) 
		{
			AudioController.Play("Door_open");
			animation.Play("open");
			animation.PlayQueued("opened");
		}
	}
}
