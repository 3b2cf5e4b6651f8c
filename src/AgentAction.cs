/// <summary>
/// Something an agent can do, kept in Agent.actions by kind. While constrained (a Constraint holds
/// it) the agent may not do it.
/// </summary>
public class AgentAction {
	public enum Kind {
		Move,
		Attack,
	}

	public Kind kind;
	public bool constrained;

	public AgentAction(Kind kind) {
		this.kind = kind;
	}
}
