using System.Globalization;
using System.Xml;

/// <summary>
/// Reads the game's sheets from Resources: an absent attribute gives the fallback.
/// </summary>
public static class SheetXml {

	public static string String(XmlNode node, string name, string fallback) {
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? attribute.Value : fallback;
	}

	public static float Float(XmlNode node, string name, float fallback) {
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? float.Parse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : fallback;
	}

	public static int Int(XmlNode node, string name, int fallback) {
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? int.Parse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture) : fallback;
	}

	public static bool Bool(XmlNode node, string name, bool fallback) {
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? bool.Parse(attribute.Value) : fallback;
	}

	/// <summary>The root element of a sheet in Resources; external entities are not fetched (as MapSheet.Load).</summary>
	public static XmlNode Root(string resourceName) {
		UnityEngine.TextAsset text = (UnityEngine.TextAsset)UnityEngine.Resources.Load(resourceName);
		XmlDocument document = new XmlDocument();
		document.XmlResolver = null;
		document.LoadXml(text.text);
		return document.DocumentElement;
	}
}
