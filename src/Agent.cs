using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anything of the battle that acts: the hero, enemies, allies, traps, the dragon and the base. It
/// takes its sheet from Sheets.agentSheets by defaultSheetName, keeps its own traits, notices the
/// agents it accepts as targets, takes damage and dies, and obeys the constraints laid on it.
/// </summary>
public class Agent : Atom {

	/// <summary>Name of the agent's sheet in AgentSheet.xml.</summary>
	public string defaultSheetName = string.Empty;

	/// <summary>The agent's own copy of its sheet.</summary>
	[HideInInspector]
	public AgentSheet sheet;
	[HideInInspector]
	public Traits traits;
	/// <summary>What the agent is now (a seduced enemy is an ally for a while).</summary>
	[HideInInspector]
	public AgentSheet.Kind kind;
	/// <summary>The kinds of agent it takes as targets.</summary>
	[HideInInspector]
	public AgentSheet.Kind acceptsTargets;
	/// <summary>The agents in its reach, and those noticed by the last trigger.</summary>
	[HideInInspector]
	public TargetList targetList = new TargetList();
	[HideInInspector]
	public TargetList newTargets = new TargetList();
	[HideInInspector]
	public Driver driver;
	[HideInInspector]
	public Dictionary<AgentAction.Kind, AgentAction> actions = new Dictionary<AgentAction.Kind, AgentAction>();
	/// <summary>Timed restrictions, ticked every frame and dropped when finished.</summary>
	[HideInInspector]
	public List<Constraint> constraints = new List<Constraint>();
	[HideInInspector]
	public bool isDead;
	[HideInInspector]
	public Animation anim;

	/// <summary>Seconds left of a stun: no walking, no fighting.</summary>
	protected float stunTimeLeft;

	private int lastAnimationFrame = -1;
	private float factionTimeLeft;
	private AgentSheet.Kind kindBeforeChange;

	protected virtual void Awake() {
		Init();
	}

	/// <summary>Runs once, when the agent wakes: its sheet, traits, kind, actions and weapon.</summary>
	protected virtual void Init() {
		anim = GetComponent<Animation>();
		AgentSheet template;
		if (!Sheets.agentSheets.TryGetValue(defaultSheetName, out template)) {
			template = new AgentSheet();
		}
		sheet = template.Clone();
		traits = sheet.traits.Clone();
		kind = sheet.kind;
		actions[AgentAction.Kind.Move] = new AgentAction(AgentAction.Kind.Move);
		actions[AgentAction.Kind.Attack] = new AgentAction(AgentAction.Kind.Attack);
		if (sheet.weapon.levels.Count > 0) {
			sheet.weapon.Init();
		}
	}

	public virtual void Start() {
	}

	/// <summary>Called when an accepted agent first comes into reach.</summary>
	public virtual void TargetDetected(Target target) {
	}

	/// <summary>
	/// An accepted agent touching the agent's collider becomes the one new target of this call, and
	/// joins the target list (TargetDetected) if it was not in it.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider other) {
		newTargets.Clear();
		Agent agent = AgentOf(other);
		if (!Accepts(agent)) {
			return;
		}
		newTargets.Add(agent);
		Detect(agent);
	}

	protected virtual void OnTriggerExit(Collider other) {
		Agent agent = AgentOf(other);
		if (agent != null) {
			targetList.Remove(agent);
		}
	}

	/// <summary>A sensor of the agent (a child trigger) has met a collider: accepted agents join the target list.</summary>
	public void SensorEnter(Collider other) {
		Agent agent = AgentOf(other);
		if (Accepts(agent)) {
			Detect(agent);
		}
	}

	public void SensorExit(Collider other) {
		OnTriggerExit(other);
	}

	private void Detect(Agent agent) {
		if (!targetList.Contains(agent)) {
			TargetDetected(targetList.Add(agent));
		}
	}

	private bool Accepts(Agent agent) {
		return agent != null && agent != this && !agent.isDead && agent.kind.isOfAgentKind(acceptsTargets);
	}

	private static Agent AgentOf(Collider other) {
		Agent agent = other.gameObject.GetComponent<Agent>();
		if (agent == null && other.transform.parent != null) {
			agent = other.transform.parent.gameObject.GetComponent<Agent>();
		}
		return agent;
	}

	/// <summary>Constraints and a changed faction run out on game time.</summary>
	protected virtual void LateUpdate() {
		for (int i = constraints.Count - 1; i >= 0; i--) {
			constraints[i].Update();
			if (constraints[i].finished) {
				constraints.RemoveAt(i);
			}
		}
		if (factionTimeLeft > 0f) {
			factionTimeLeft -= Game.deltaTime;
			if (factionTimeLeft <= 0f) {
				kind = kindBeforeChange;
				FactionChanged();
			}
		}
	}

	/// <summary>True while a constraint holds the action (or the agent has no such action).</summary>
	public bool IsConstrained(AgentAction.Kind actionKind) {
		AgentAction action;
		return !actions.TryGetValue(actionKind, out action) || action.constrained;
	}

	/// <summary>
	/// Plays an animation; a second call in the same frame is queued after the first, so "fall" then
	/// "idledown" shows both.
	/// </summary>
	public void PlayAnimation(string animationName) {
		if (anim == null) {
			return;
		}
		if (lastAnimationFrame == Time.frameCount) {
			anim.PlayQueued(animationName);
		} else {
			anim.Play(animationName);
		}
		lastAnimationFrame = Time.frameCount;
	}

	/// <summary>Forgets what was queued: the next animation plays at once.</summary>
	public void ClearAnimations() {
		lastAnimationFrame = -1;
	}

	/// <summary>A hit: armour takes its percent of the damage, the rest comes off health, and at 0 the agent dies.</summary>
	public virtual void TakeDamage(float physicalDmg, Agent attacker) {
		if (isDead) {
			return;
		}
		float damage = physicalDmg * Mathf.Max(0f, 100f - traits.armor) / 100f;
		if (damage <= 0f) {
			return;
		}
		traits.health = Mathf.Max(0f, traits.health - damage);
		HealthChanged(-damage);
		if (traits.health <= 0f) {
			Die(attacker);
		}
	}

	/// <summary>Health went up or down by change.</summary>
	protected virtual void HealthChanged(float change) {
	}

	/// <summary>An enemy's death is told with where it fell.</summary>
	protected virtual void Die(Agent killer) {
		isDead = true;
		targetList.Clear();
		PlayAnimation("die");
		if (kind.isOfAgentKind(AgentSheet.Kind.ENEMY)) {
			EventManager.manager.EnemyKilled(this, mytransform.position);
		}
	}

	/// <summary>The agent's kind changed (seduced, or back); walkers change sides here.</summary>
	protected virtual void FactionChanged() {
	}

	public override object Receive(Message msg, object sender = null, params object[] args) {
		switch (msg) {
			case Message.BLOCK_MOVEMENT:
				Constraint constraint = new Constraint();
				constraint.kind = Constraint.Kind.ACTION;
				constraint.actionKind = AgentAction.Kind.Move;
				constraint.lifeTime = (float)args[0];
				constraint.ApplyTo(this);
				break;
			case Message.RESET_FROM_POOL:
				ResetFromPool();
				break;
			case Message.APPEAR:
				PlayAnimation("appear");
				PlayAnimation("idle");
				break;
			case Message.CHANGE_FACTION:
				if (factionTimeLeft <= 0f) {
					kindBeforeChange = kind;
				}
				AgentSheet.Kind faction = (AgentSheet.Kind)args[0];
				kind = (kindBeforeChange & ~(AgentSheet.Kind.ENEMY | AgentSheet.Kind.ALLY)) | faction;
				factionTimeLeft = (float)args[1];
				EffectSheet debuff = args.Length > 2 ? args[2] as EffectSheet : null;
				if (debuff != null) {
					EffectFactory.Create(debuff, sender as Agent, this);
				}
				FactionChanged();
				break;
			case Message.STUN:
				stunTimeLeft = Mathf.Max(stunTimeLeft, (float)args[0]);
				break;
		}
		return null;
	}

	/// <summary>Fresh as from the pool: full health, alive, of its own kind, free of constraints.</summary>
	protected virtual void ResetFromPool() {
		isDead = false;
		traits = sheet.traits.Clone();
		kind = sheet.kind;
		factionTimeLeft = 0f;
		stunTimeLeft = 0f;
		constraints.Clear();
		foreach (AgentAction action in actions.Values) {
			action.constrained = false;
		}
		targetList.Clear();
	}
}
