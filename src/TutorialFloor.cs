/*
 * Holds a shared, writable default floor kind, starting as ROLLING_FIREBALL.
 */
using UnityEngine;

public class TutorialFloor
{
	public static Floor.Kind defaultFloor = Floor.Kind.ROLLING_FIREBALL;
}
