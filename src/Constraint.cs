/*
 * A temporary restriction on an agent, stored in the agent's constraints list and counted down
 * with game time. An ACTION constraint marks one of the agent's actions as constrained until its
 * lifetime runs out.
 */
using UnityEngine;

public class Constraint {
	public enum Kind {
		ACTION,
		ATTACK,
		MOVE,
	}
	
	public Kind kind;
	public AgentAction.Kind actionKind;
	public float lifeTime = 0.1f;
	public bool finished;
	
	private Agent myAgent;
	private AgentAction myAction;
	
	public Constraint() {
	}
	
	/// <summary>
	/// cloneWorkingData also copies the bound agent and action; finished is not copied.
	/// </summary>
	public Constraint Clone(bool cloneWorkingData = false) {
		Constraint c = new Constraint();
		c.kind = kind;
		c.lifeTime = lifeTime;
		c.actionKind = actionKind;
		if (cloneWorkingData) {
			c.myAgent = myAgent;
			c.myAction = myAction;
		}
		return c;
	}
	
	/// <summary>
	/// Extends a matching constraint's lifetime and clears finished; a constraint of another kind
	/// is ignored.
	/// </summary>
	public void Add(Constraint constraint) {
		if (constraint.kind != kind)
			return;
		lifeTime += constraint.lifeTime;
		finished = false;
	}
	
	/// <summary>
	/// Without a bound agent the constraint ends at once; otherwise the action's flag follows
	/// finished on every update.
	/// </summary>
	public void Update() {
		if(myAgent == null) {
			finished = true;
			return;
		}
		lifeTime -= Game.deltaTime;
		if (lifeTime <= 0f) {
			finished = true;
		}
		if (finished) {
			if(kind == Kind.ACTION) {
				myAction.constrained = false;
			}
		} else {
			if(kind == Kind.ACTION) {
				myAction.constrained = true;
			}
		}
	}
	
	/// <summary>
	/// An ACTION constraint for an action the agent lacks ends at once. Otherwise its lifetime is
	/// added to each equal constraint already on the agent, or a bound clone is appended, so this
	/// instance itself is not stored.
	/// </summary>
	public void ApplyTo(Agent agent) {
		myAgent = agent;
		if (kind == Kind.ACTION 
		    && !myAgent.actions.TryGetValue(actionKind, out myAction)) {
			myAgent = null;
			finished = true;
		}
		if (myAgent != null) {
			bool combined = false;
			foreach (Constraint c in myAgent.constraints) {
				if (c.IsEqualTo(this)) {
					c.Add(this);
					combined = true;
				}
			}
			if (!combined) {
				Constraint clone = Clone(true);
				myAgent.constraints.Add(clone);
			}
		}
	}
	
	/// <summary>
	/// Only ACTION constraints for the same action kind count as equal, so ATTACK and MOVE
	/// constraints never merge.
	/// </summary>
	public bool IsEqualTo(Constraint other) {
		if (kind != other.kind)
			return false;
		if (kind == Kind.ACTION) {
			return actionKind == other.actionKind;
		} 
		return false;
	}
}
