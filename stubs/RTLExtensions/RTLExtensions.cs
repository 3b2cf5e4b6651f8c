// Stand-in for the RTLExtensions namespace: src imports it and uses nothing from it.
namespace RTLExtensions {

	/// <summary>Only gives the namespace a type, so that a using of it compiles from another assembly.</summary>
	static class NamespaceMarker {
	}
}
