/// <summary>
/// An agent that another agent has noticed and may act on.
/// </summary>
public class Target {
	public Agent agent;

	public Target(Agent agent) {
		this.agent = agent;
	}
}
