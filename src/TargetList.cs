using System.Collections.Generic;

/// <summary>
/// The agents an agent has in range (Agent.targetList) or has just noticed (Agent.newTargets).
/// </summary>
public class TargetList {
	public List<Target> targets = new List<Target>();

	public Target Add(Agent agent) {
		Target target = new Target(agent);
		targets.Add(target);
		return target;
	}

	public bool Contains(Agent agent) {
		foreach (Target target in targets) {
			if (target.agent == agent) {
				return true;
			}
		}
		return false;
	}

	public void Remove(Agent agent) {
		for (int i = targets.Count - 1; i >= 0; i--) {
			if (targets[i].agent == agent) {
				targets.RemoveAt(i);
			}
		}
	}

	public void Clear() {
		targets.Clear();
	}
}
