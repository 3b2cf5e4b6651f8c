// Stand-in for LitJson's JsonIgnore attribute (the served LitJson 0.19.0 lacks it): marks a
// member that JSON writing leaves out. The stand-in only lets the attribute be written.
using System;

namespace LitJson {

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnoreAttribute : Attribute {
	}
}
