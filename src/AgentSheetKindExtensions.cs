/// <summary>
/// Tests on an agent's kind flags.
/// </summary>
public static class AgentSheetKindExtensions {

	/// <summary>True when the kind has any of the tested flags.</summary>
	public static bool isOfAgentKind(this AgentSheet.Kind kind, AgentSheet.Kind test) {
		return (kind & test) != 0;
	}
}
