using System.Globalization;

public static class StringExtensions
{
	/// <summary>
	/// Parses with the invariant culture ("1.5"); null or unparsable text gives 0.
	/// </summary>
	public static float ToFloat(this string text)
	{
		float value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	/// <summary>
	/// Capitalises the first letter of each word ("iron wolf" gives "Iron Wolf"). Words that are
	/// all capitals are left as they are.
	/// </summary>
	public static string ToTitleCase(this string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);
	}
}
