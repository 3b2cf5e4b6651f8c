/*
 * Scripts a vertical camera trip from the hero up to the dragon and back, with CameraCtrl disabled
 * and player input blocked for the whole round trip. Update runs the current state's pan step once
 * per frame. startPanning works out how many frames to accelerate, and panCameraTowardsTarget
 * applies a speed ramp that rises, holds for one frame and falls. The downward trip reuses the
 * frame count from the last upward one, so it only mirrors that trip if
 * StartMovingFromHeroToTopOfTower ran first.
 */
using UnityEngine;

public class ScriptableCamera : MonoBehaviour {

	public CameraShake cameraShake;
	
	private CameraCtrl cameraCtrl;
	
	private enum State {
		IDLE,
		MOVING_TO_TOWER_TOP,
		WAITING_ON_TOP,
		MOVING_TO_HERO
	};
	
	
	private State state = State.IDLE;
	
	float acceleration = 0.006f;
	
	void Start()
	{
		cameraCtrl = GetComponent<CameraCtrl>();
	}
		
	private float speed;
	private float halfDistance;
	float distance;
	float startY;
	float endY;
	float direction = 1;
	
	bool cameraOnTop = false;
	bool cameraOnBottom = false;
	
	public void StartMovingFromHeroToTopOfTower()
	{
		state = State.MOVING_TO_TOWER_TOP;
		
		startY = transform.position.y;
		endY = Game.manager.dragon.transform.position.y + 3.6f;		
		distance = endY - startY;		
		halfDistance = distance / 2f;
		cameraOnBottom = false;
		
		startPanning(halfDistance, 1);
		EventManager.manager.CameraShake(0, 0);
		cameraCtrl.enabled = false;
		Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, true);
	}
	
	/// <summary>
	/// There is no startPanning call here: numAccelerationFrames is kept from the upward trip, and
	/// direction -1 replays its ramp downward.
	/// </summary>
	public void StartMovingFromTopOfTowerToHero()
	{
		state = State.MOVING_TO_HERO;
		speed = acceleration;
		direction = -1;
		
		currentScrollFrame = 0;
		
		panStarted = true;
		reachedTarget = false;
		
		frameMovement = direction * speed;
		
		cameraOnTop = false;
	}
	
	public bool onTopOfTower() {
		return cameraOnTop;
	}
	
	public bool onBottomOfTower() {
		return cameraOnBottom;
	}
	
	public bool hasControl()
	{
		// This stays true while the camera is parked on top, because control and input are handed
		// back only when the downward trip ends.
		return state == State.MOVING_TO_TOWER_TOP || state == State.MOVING_TO_HERO || cameraOnTop;
	}
	
	void Update()
	{
		switch(state) 
		{
			case State.IDLE:
				break;		
			case State.MOVING_TO_TOWER_TOP: 
				movingUp();					
				break;
			case State.MOVING_TO_HERO:
				movingDown();
				break;
		}
	}
	
	void movingUp()
	{
		panCameraTowardsTarget();
		
		if (reachedTarget)
		{
			panStarted = false;
			reachedTarget = false;
			speed = 0;
			frameMovement = 0;			
			
			state = State.IDLE;
			cameraOnTop = true;	
			
			// Camera control and player input stay off while the camera is parked on top.
			Game.manager.dragon.gameObject.SetActive(true);
		}
	}
	
	void movingDown()
	{
		panCameraTowardsTarget();
		
		if (reachedTarget)
		{
			panStarted = false;
			reachedTarget = false;
			speed = 0;
			frameMovement = 0;			
			
			state = State.IDLE;
			cameraOnBottom = true;			
			cameraCtrl.enabled = true;
			Game.manager.thePlayer.Receive(Message.BLOCK_INPUT, null, false);
		}
	}
	
	int numAccelerationFrames;
	int currentScrollFrame;
	
	
	
	bool panStarted = false;
	bool reachedTarget = false;
	float frameMovement;
	
	/// <summary>
	/// Counts the frames for which an ever-growing speed still fits inside half the distance. With
	/// acceleration 0.006 and halfDistance 0.05, the sums 0.006, 0.018 and 0.036 fit but 0.060 does
	/// not, giving 3 frames. A zero or negative halfDistance gives 0.
	/// </summary>
	public void startPanning(float halfDistance, float direction)
	{
		speed = acceleration;
		this.direction = direction;
									
		float scrollingDistance = 0;
		numAccelerationFrames = 0;		
		
		while (scrollingDistance + speed < halfDistance)
		{
			scrollingDistance+=speed;
			speed+=acceleration;
			numAccelerationFrames++;
		}
		
		currentScrollFrame = 0;
		
		panStarted = true;
		reachedTarget = false;
		
		// The counting loop advanced speed, so it is reset to start the pan at a single step.
		speed = acceleration;
		
		frameMovement = direction * speed;
	}
		
	/// <summary>
	/// Moves a fixed amount per call, not scaled by deltaTime. With 3 acceleration frames the moves
	/// are 0.006, 0.012, 0.018, 0.024, 0.024, 0.018, 0.012, 0.006 and 0, and reachedTarget turns
	/// true after the ninth call (2*3+3).
	/// </summary>
	public void panCameraTowardsTarget()
	{
		Vector3 updateMovement = new Vector3 (0, frameMovement, 0);
		transform.position = updateMovement + transform.position;		
		
		if (currentScrollFrame < numAccelerationFrames)
		{
			speed+=acceleration;
		}
		else if (currentScrollFrame > numAccelerationFrames)
		{
			speed-=acceleration;
		}
		
		frameMovement = direction * speed;
		currentScrollFrame++;
		reachedTarget = currentScrollFrame == numAccelerationFrames * 2 + 3;
	}
}
