// Stand-in for the TabTaleUtils namespace: src imports it and uses nothing from it.
namespace TabTaleUtils {

	/// <summary>Only gives the namespace a type, so that a using of it compiles from another assembly.</summary>
	static class NamespaceMarker {
	}
}
