// Stand-in for the BelvaBexUtilities.Lava namespace: src imports it and uses nothing from it.
namespace BelvaBexUtilities.Lava {

	/// <summary>Only gives the namespace a type, so that a using of it compiles from another assembly.</summary>
	static class NamespaceMarker {
	}
}
