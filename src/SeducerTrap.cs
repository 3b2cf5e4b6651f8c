/*
 * Turns one nearby enemy into a temporary ally each cooldown. Every 0.1 seconds Update prunes
 * dead, elusive and non-seducible targets. Once the cooldown runs out, it sends a faction change
 * to the first eligible target, restarts the cooldown and swaps the ready effect for the attack
 * effect.
 */
using UnityEngine;

public class SeducerTrap : Trap
{
	public EffectSheet      readyForActionEffect;
	public EffectSheet		attackEffect;
	public EffectSheet		enemyDebuffEffect;
	
	public float			cooldown = 16f;
	public float			seduceDuration = 15f;
	
	private float			attackCooldownLeft = float.PositiveInfinity;
	private Atom			effectReadyForAction = null;
	
	protected override void Init()
	{
		base.Init();		
		acceptsTargets |= AgentSheet.Kind.ENEMY;
		
		// The first cast waits one full cooldown after Init.
		attackCooldownLeft = cooldown;
		
		driver = new BillboardDriver();
		driver.mytransform = mytransform;
		
		cleanUpTimer = 0.1f;
	}
	
	private float cleanUpTimer;
	
	void Update()
	{
		cleanUpTimer -= Game.deltaTime;
		
		if (cleanUpTimer <= 0)
		{
			cleanUpTimer = 0.1f;
			
			// Drop dead or unseducible targets
			for (int i=targetList.targets.Count-1; i>=0; i--)
			{
				Target target = targetList.targets[i];
				if (target.agent.isDead || target.agent.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE) || target.agent.kind.isOfAgentKind(AgentSheet.Kind.NON_SEDUCIBLE))
				{
					// The loop runs backward so that RemoveAt never shifts an unchecked entry into
					// index i.
					targetList.targets.RemoveAt(i);
				}
			}
		}
		
		attackCooldownLeft -= Game.deltaTime;
		
		// If the cooldown is over and there are no targets, the ready effect is created once and
		// kept until the next cast.
		if (attackCooldownLeft <= 0)
		{
			// Fire only if there are targets.
			if (targetList.targets.Count > 0)
			{		
				enemyDebuffEffect.lifeTime = seduceDuration;

				bool fired = false;
				
				// Only one enemy to cast on
				foreach(Target target in targetList.targets)
				{
					// The same test as the cleanup is repeated because a target can die or change
					// kind between cleanups.
					if (!(target.agent.isDead || target.agent.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE) || target.agent.kind.isOfAgentKind(AgentSheet.Kind.NON_SEDUCIBLE))) 
					{
						target.agent.Receive(Message.CHANGE_FACTION, this, AgentSheet.Kind.ALLY, seduceDuration, enemyDebuffEffect);
						fired = true;
						break;
					}
				}
				
				// If no target qualified, the cooldown stays at or below zero and the cast is
				// retried on the next frame.
				if (fired)
				{
					attackCooldownLeft = cooldown;
				
					PlayAnimation("attack");
					PlayAnimation("dance");
					
					if (effectReadyForAction != null)
					{
						EffectFactory.DestroyEffect(effectReadyForAction);
						effectReadyForAction = null;
					}
					
					EffectFactory.Create(attackEffect, this, this);
				}
			} else if (effectReadyForAction == null)
				effectReadyForAction = EffectFactory.Create(readyForActionEffect, this, this);
		}
	}
}
