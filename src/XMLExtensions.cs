using System;
using System.Xml;

public static class XMLExtensions
{
	/// <summary>
	/// Reads the node's own attribute as an enum value (case-insensitive name or number). A
	/// missing attribute or an unknown value gives def.
	/// </summary>
	public static E OwnAttributeToEnum<E>(XmlNode node, string attribute, E def) where E : struct
	{
		XmlAttribute attr = (node == null || node.Attributes == null) ? null : node.Attributes[attribute];
		E value;
		if (attr != null && Enum.TryParse(attr.Value.Trim(), true, out value)) {
			return value;
		}
		return def;
	}
}
