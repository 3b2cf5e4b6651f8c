using UnityEngine;

public class SackTrap : Agent
{	
	/// <summary>
	/// Weapon card.
	/// </summary>
	private WeaponCard weapon;
	
	/// <summary>
	/// Fire cooldown left.
	/// </summary>
	private float cooldownLeft = 0;
	
	/// <summary>
	/// Mobility constraint.
	/// Imposed on any agent found "trapped" within the sack.
	/// </summary>
	private Constraint movementConstraint;
	
	protected override void Init()
	{
		base.Init();		
		acceptsTargets |= AgentSheet.Kind.ENEMY;
		
		// Pars can only have one level that corresponds to the weapon taken from the sack.
		sheet.weapon.level = 1;
		sheet.weapon.Init();
		weapon = sheet.weapon.currentLevel;
		
		movementConstraint = new Constraint();
		movementConstraint.kind = Constraint.Kind.ACTION;
		movementConstraint.actionKind = AgentAction.Kind.Move;
	}
	
	/// <summary>
	/// Start.
	/// </summary>
	public override void Start()
	{
		// Start at the top
		PlayAnimation("idleup");
		
		cooldownLeft = 0;
		
		//Disable collider as nothing is trapped at start.
		collider.enabled = false;
		
		traits.staytime = float.NegativeInfinity;
		traits.actTime = float.NegativeInfinity;
	}

	public override void TargetDetected(Target target)
	{
		// Negative infinity in staytime marks the sack as raised and idle; a drop starts only from
		// that state and once the cooldown has run out.
		if (traits.staytime == float.NegativeInfinity && cooldownLeft <= 0)
		{
			PlayAnimation("fall");
			
			PlayAnimation("idledown");
			
			foreach(EffectSheet effect in sheet.effects)
			{
				if (effect.occurance == EffectSheet.Occurance.ON_FIRE) {
					EventManager.manager.sackTrapOnFire();
					EffectFactory.Create(effect, this, this);
				}
			}
		
			// The collider stays enabled only while the sack is down, so trigger hits (imprisoning
			// and firing) happen only during a drop.
			collider.enabled = true;		
			// Restart counters.
			
			traits.actTime = sheet.traits.actTime;
			traits.staytime = sheet.traits.staytime;
		}
	}
	
	/// <summary>
	/// Update.
	/// </summary>
	void Update()
	{
		// Timer update.
		cooldownLeft -= Game.deltaTime;	
		
		// Stay-timer update
		if (traits.staytime > 0)
		{
			// Staytime counts down only while positive; reaching zero raises the sack once, then
			// negative infinity stops further counting.
			traits.staytime -= Game.deltaTime;
			
			if (traits.staytime <= 0)
			{
				// Swtich to thetop-pose
				PlayAnimation("pullup");
				PlayAnimation("idleup");
				
				// Disable collider, restart cooldown
				collider.enabled = false;
				
				
				traits.staytime = float.NegativeInfinity;	
				// Cooldown begins when the sack rises, not when it drops, so the gap between drops
				// is staytime plus weapon cooldown.
				cooldownLeft = weapon.cooldown;
				
				foreach(EffectSheet effect in sheet.effects) {
					if (effect.occurance == EffectSheet.Occurance.ON_CAST_END) {
						EffectFactory.Create(effect, this, this);
					}
				}
			}			
		}	
		
		// ActTimer update
		if (traits.actTime != float.NegativeInfinity)
		{
			traits.actTime -= Game.deltaTime;
			
			// Once expired, actTime is parked at negative infinity, which stops new arrivals from
			// being fired at.
			if (traits.actTime <= 0)
			{
				traits.actTime = float.NegativeInfinity;
			}
		}
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		
		// Imprision trapped opponents
		if (traits.staytime > 0)
		{
			foreach(Target target in newTargets.targets)
			{
				// Imprison.
				movementConstraint.lifeTime = traits.staytime;
				target.agent.Receive(Message.BLOCK_MOVEMENT, this, traits.staytime);
			}
		}
		
		// Fire immedeately, but only at enemies
		if (traits.actTime == float.NegativeInfinity)
			return;
		
		// Fire at enemies
		foreach(Target target in newTargets.targets)
		{
			weapon.FireAt(target.agent, this);
		}
	}
}
