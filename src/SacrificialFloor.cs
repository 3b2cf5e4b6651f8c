/*
 * Fills a liquid column as enemies die on this floor, and once enough have died it releases a
 * hidden ally and hides the dormant demon prop. Start subscribes OnEnemyKilled to the enemy-killed
 * event, where kills are counted and a new liquid target is set. Update grows the liquid toward
 * that target and brings the demon back once the released ally is inactive again. countingKills
 * links the two: it is false from the release until the ally deactivates.
 */
using UnityEngine;

public class SacrificialFloor : Floor 
{	
	public static bool tutorialL17T1DemonReleased = false;
	public Transform liquid;
	public Transform bubbles;
	public Prop dormantDemon;
	public int sacrificesReqired = 4;
	
	private Transform dormantDemonTransform;
	
	private int enemiesKilled;
	private float targetLevel;
	private float riseSpeed;
	
	private bool countingKills = true;
	
	// Use this for initialization
	void Start () 
	{
		EventManager.manager.enemyKilled += OnEnemyKilled;
		// The liquid's y scale is the fill level, starting empty.
		liquid.localScale = new Vector3(1,0,1);
		joinedAlly.gameObject.SetActive(false);
		// The ally stays hidden and off the player's side until it is released.
		Game.manager.playerAndAllies.Remove(joinedAlly);
		countingKills = true;
		
		dormantDemonTransform = dormantDemon.gameObject.transform;
		tutorialL17T1DemonReleased = false;
	}
	
	void OnEnemyKilled(Agent enemy, Vector3 position)
	{
		if (enemy.kind.isOfAgentKind(AgentSheet.Kind.ENEMY))
		{
			// Only kills from the floor's height up to 3.6 units above it count.
			if (position.y >= mytransform.position.y)
			{
				if (position.y <= mytransform.position.y + 3.6f)
				{
					if (countingKills)
					{
						enemiesKilled++;
						// The target runs one step ahead of the count. With 4 required, the first
						// kill targets 2/4 = 0.5 at riseSpeed 1, so an empty liquid gets there in
						// half a second.
						targetLevel = (enemiesKilled+1) / (float)sacrificesReqired;
						riseSpeed = targetLevel / 0.5f;
					}
					
					if (enemiesKilled >= sacrificesReqired)
					{
						countingKills = false;
						// The reset keeps this branch from running again on later kills while
						// counting is off.
						enemiesKilled = 0;
						
						joinedAlly.gameObject.SetActive(true);
						joinedAlly.Receive(Message.RESET_FROM_POOL);
						
						joinedAlly.mytransform.position = waypoints[7].transform.position;
						var driver = (FloorDriver)joinedAlly.driver;
						driver.SetHeading(waypoints[7]);
						driver.SetDirection(EDirection.DOWN);
						tutorialL17T1DemonReleased = true;
						
						liquid.localScale = new Vector3(1,0,1);
						targetLevel = 0;
						
						joinedAlly.mytransform.parent = null;
						joinedAlly.Receive(Message.APPEAR);
						joinedAlly.driver.state.deactivated = false;
						
						dormantDemon.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	void Update()
	{
		liquid.LookAtCamera();
		bubbles.LookAtCamera();
		
		// A targetLevel of zero means the liquid is not rising; the clamp below sets it back to zero
		// when the target is reached.
		if (targetLevel > 0)
		{
			float amount = riseSpeed * Game.deltaTime;
			Vector3 currLevel = liquid.localScale;
			currLevel.y += amount;
			
			if (currLevel.y > targetLevel)
			{
				currLevel.y = targetLevel;
				targetLevel = 0;
			}
			
			liquid.localScale = currLevel;
		}
		
		if (!countingKills && !joinedAlly.gameObject.activeSelf)
		{
			countingKills = true;
			dormantDemon.gameObject.SetActive(true);
			dormantDemon.Receive(Message.APPEAR, this);
		}
		
		if (dormantDemon.gameObject.activeInHierarchy)
			dormantDemonTransform.LookAtCamera();
	}
	
	public override void ActivateAll ()
	{
		//do nothing
	}
	
	/// <summary>
	/// Unsubscribing stops the shared event manager calling back into a destroyed floor.
	/// </summary>
	void OnDestroy()
	{
		EventManager.manager.enemyKilled -= OnEnemyKilled;
	}
}
