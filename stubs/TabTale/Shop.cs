// Stand-in for the TabTale SDK's TabTale.Shop namespace: src imports it and uses nothing from it.
namespace TabTale.Shop {

	/// <summary>Only gives the namespace a type, so that a using of it compiles from another assembly.</summary>
	static class NamespaceMarker {
	}
}
