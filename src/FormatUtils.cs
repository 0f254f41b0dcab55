/*
 * Turns second counts, Unix timestamps and large doubles into display text. The time methods split
 * a count into days, hours, minutes and seconds by repeated division and remainder. They then fill
 * a localized format or join unit suffixes. FormatLargeNumberNoAlloc writes into one static
 * 16-char buffer from the back, then shifts the result to the front and pads it with '\0'. Each
 * call therefore overwrites the last result, and callers must copy it before calling again, as
 * FormatLargeNumberAsString does. The remaining helpers wrap text in Unity rich-text tags.
 */
using UnityEngine;
using System;
using DorvaDex.AbstractManagers;

public class FormatUtils
{
	/// <summary>
	/// Output buffer shared by every FormatLargeNumberNoAlloc call; its 16 slots cap the formatted
	/// length.
	/// </summary>
	static char[] text = new char[16];
	/// <summary>
	/// Suffix per power of 1000, indexed by exponent. Index 0 is '\0', which doubles as the
	/// terminator for numbers under 1000.
	/// </summary>
	static char[] numberNames = new char[] { '\0', 'k', 'm', 'b', 't', 'q', 'Q', 's', 'S', 'n' };
	static char[] formatError = "BIG NUMBER ERROR".ToCharArray(); 

	/// <summary>
	/// Negative times clamp to 0. The days variant of the format is chosen only when days &gt; 0.
	/// For example, 90061 gives 1 day, 1 hour, 1 minute and 1 second.
	/// </summary>
	public static string TimeDigital(long time) {  
		double aDouble = time < 0 ? 0 : time; 
		int days = (int)Math.Floor(aDouble / 86400); // 1 day = 86,400 seconds
		aDouble %= 86400; 
		int hours = (int)Math.Floor(aDouble / 3600); // 1 hour = 3,600 seconds
		aDouble %= 3600; 
		int minutes = (int)Math.Floor(aDouble / 60);
		aDouble %= 60;

		return Localization.FormatLookup( days > 0 ? LocalizationKeys.FMT_TIME_DIGITAL_DAYS : LocalizationKeys.FMT_TIME_DIGITAL, days, hours, minutes, aDouble);
	}


	/// <summary>
	/// Joins only the nonzero units with commas, so 3661 gives "1h, 1m, 1s". A time of 0 returns an
	/// empty string, while a negative time returns "0s".
	/// </summary>
	public static string TimeFull(long time) {  
		double aDouble = time; 
		int SECONDS_DAY = 86400; 
		double days = Math.Floor(aDouble / SECONDS_DAY);
		aDouble %= SECONDS_DAY; 
		int SECONDS_HOUR = 3600; 
		double hours = Math.Floor(aDouble / SECONDS_HOUR);
		aDouble %= SECONDS_HOUR;
		int SECONDS_MINUTE = 60; 
		double minutes = Math.Floor(aDouble / SECONDS_MINUTE);
		aDouble %= SECONDS_MINUTE;

		if ( time < 0 ) {
			return "0s"; 
		}

		string retval = string.Empty; 
		if ( days > 0 ) {
			retval += string.Empty + days + "d"; 
		}
		if ( hours > 0  ) {
			if ( retval.Length > 0 ) retval += ", "; 
			retval += string.Empty + hours + "h"; 
		}
		if ( minutes > 0  ) {
			if ( retval.Length > 0 ) retval += ", "; 
			retval += string.Empty + minutes + "m"; 
		}
		if ( aDouble > 0 ) { 
			if ( retval.Length > 0 ) retval += ", "; 
			retval += string.Empty + aDouble + "s"; 
		}
		return retval; 
	}

	/// <summary>
	/// Emits at most maxSigFigs nonzero units, largest first; zero units are skipped and not
	/// counted. With the default of 2, 90061 gives "1d 1h", 3600 gives "1h" and 0 gives "0s".
	/// </summary>
	public static string TimeConcise(long time, int maxSigFigs = 2) {   
		double aDouble = time; 
		int SECONDS_DAY = 86400; 
		double days = Math.Floor(aDouble / SECONDS_DAY);
		aDouble %= SECONDS_DAY; 
		int SECONDS_HOUR = 3600; 
		double hours = Math.Floor(aDouble / SECONDS_HOUR);
		aDouble %= SECONDS_HOUR;
		int SECONDS_MINUTE = 60; 
		double minutes = Math.Floor(aDouble / SECONDS_MINUTE);
		aDouble %= SECONDS_MINUTE;

		if ( time < 0 ) {
			return "0s"; 
		}

		string retval = string.Empty; 
		int sig = 1; 
		if ( days > 0 ) {
			retval += string.Empty + days + "d"; 
			if ( sig++ >= maxSigFigs ) return retval; 
		}
		if ( hours > 0  ) {
			// sig only advances when a unit is written, so it also tells whether a separating
			// space is needed.
			if ( sig > 1 ) retval += " "; 
			retval += string.Empty + hours + "h"; 
			if ( sig++ >= maxSigFigs ) return retval; 
		}
		if ( minutes > 0  ) {
			if ( sig > 1 ) retval += " "; 
			retval += string.Empty + minutes + "m"; 
			if ( sig++ >= maxSigFigs ) return retval; 
		}
		if ( aDouble > 0 ) { 
			if ( sig > 1 ) retval += " "; 
			retval += string.Empty + aDouble + "s"; 
			if ( sig++ >= maxSigFigs ) return retval; 
		} else if ( retval.Length == 0 ) {
			retval = "0s"; 
		}
		return retval; 
	}

	/// <summary>
	/// Returns only the largest nonzero unit, truncated, so 7199 gives "1h". Anything under a
	/// minute, including 0, returns "under 1m".
	/// </summary>
	public static string TimeBallpark(long time) {   
		double aDouble = time; 
		int SECONDS_DAY = 86400; 
		double days = Math.Floor(aDouble / SECONDS_DAY);
		aDouble %= SECONDS_DAY; 
		int SECONDS_HOUR = 3600; 
		double hours = Math.Floor(aDouble / SECONDS_HOUR);
		aDouble %= SECONDS_HOUR;
		int SECONDS_MINUTE = 60; 
		double minutes = Math.Floor(aDouble / SECONDS_MINUTE);
		aDouble %= SECONDS_MINUTE;

		if ( time < 0 ) {
			return "0s"; 
		}

		if ( days > 0 ) {
			return string.Empty + days + "d"; 
		}
		if ( hours > 0  ) {
			return string.Empty + hours + "h"; 
		}
		if ( minutes > 0  ) {
			return string.Empty + minutes + "m"; 
		}
		return "under 1m"; 
	}


	/// <summary>
	/// Reads time as seconds since the Unix epoch and formats it in UTC, with no local-time
	/// conversion, using the current localization culture.
	/// </summary>
	public static string DateTimeDigital(long time, string format = "{0:MMM dd, H:mm}") { 
		DateTime startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		startDate = startDate.AddSeconds(time);
		return string.Format(Localization.GetCurrentCulture(), format, startDate);
	}

	/// <summary>
	/// Every '[' becomes the opening tags and every ']' the closing ones. Color wraps outside bold
	/// so the tags nest: "a [b]" with bold and red yields "a
	/// &lt;color=red&gt;&lt;b&gt;b&lt;/b&gt;&lt;/color&gt;". Literal backslash-n and backslash-t
	/// become a real newline and tab.
	/// </summary>
	public static string FormatStringWithEmphasis( string text, string color, bool bold ) {        
		string openTags = string.Empty;
		string closeTags = string.Empty; 

		if ( bold ) {
			openTags += "<b>";        
			closeTags += "</b>"; 
		}

		if ( !string.IsNullOrEmpty(color) ) {
			openTags = "<color="+color+">" + openTags; 
			closeTags += "</color>"; 
		}

		string retval = text.Replace("[", openTags ).Replace("]", closeTags );
		retval = retval.Replace("\\n", "\n").Replace("\\t", "\t");
		return retval;         
	}

	public static string FormatStringWithColorAndSize( string text, string color, int size ) {
		// A size of 0 leaves out the size tag.
		if (size == 0) {
			return string.Format("<color={0}>{1}</color>", color, text);
		}
		return string.Format("<color={0}><size={1}>{2}</size></color>", color, size.ToString(), text); 
	}

	public static char[] FormatLargeNumberNoAlloc(double number, bool show2DecimialsUnder1000 = false, int numDecimalsOverride = 1)
	{
		double original = number;
		try
		{
			if (number == 0)
			{
				text[0] = '0';
				text[1] = '\0';
				return text;
			}

			int _numDecimals = numDecimalsOverride;
			// This test runs on the unscaled value, so only numbers under 1000 lose the decimal;
			// 1500 keeps one and becomes "1.5" plus the thousands suffix.
			if (numDecimalsOverride == 1 && number < 1000)
			{
				_numDecimals = show2DecimialsUnder1000 ? 2 : 0;
			}

			// Each 3 of log10 is one suffix step. For example, 1234567 gives exp 2 and scales to
			// 1.234567, which rounds to 1.2, with whole 1 and dec 2.
			int exp = (int)(Math.Log10(number) / 3);
			if (exp != 0)
			{
				number /= Math.Pow(1000, exp);
			}

			// The clamp keeps exp a valid index into numberNames.
			if (exp < 0)
			{
				exp = 0;
			}

			number = Math.Round(Math.Pow(10, _numDecimals) * number) / Math.Pow(10, _numDecimals);

			int whole = (int)number;
			int dec = _numDecimals == 0 ? 0 : (int)Math.Round(Math.Pow(10, _numDecimals) * (number - whole));

			double leftover = number - whole;
			int _zeroesBetween = 0;
			// itoa writes nothing for 0, so a zero fraction is written as _numDecimals zeros. For
			// example, 2000000 becomes "2.0" plus its suffix.
			if (leftover == 0)
			{
				_zeroesBetween = _numDecimals;
			}
			else
			{
				// Counts zeros between the point and dec's digits. With two decimals, 1050000
				// gives leftover 0.05, one zero and "1.05".
				while ((leftover = leftover * 10) < 1 - Math.Pow(10, -_numDecimals))
				{
					++_zeroesBetween;
				}
			}

			int i = text.Length;
			// Exponents past the table repeat one letter. exp 10 gives "aa", exp 11 gives "bb" and
			// exp 36 gives "aaa".
			if (exp >= numberNames.Length)
			{
				int index = exp - numberNames.Length;
				int charIndex = index % 26;
				int numChars = index / 26 + 2;
				char c = (char)('a' + charIndex);
				for (int a = 0; a < numChars; ++a)
				{
					text[--i] = c;
				}
			}
			else
			{
				text[--i] = exp > 0 ? Localization.Lookup("" + numberNames[exp])[0] : numberNames[exp];
			}

			// Writes, from right to left: suffix, fractional digits, padding zeros, point, then
			// the whole part.
			itoa(dec, text, ref i);

			// Should always be 0 if _numDecimals is 0...
			for ( int x = 0; x < _zeroesBetween && x < _numDecimals; ++x ) {
				text[--i] = '0';
			}

			if ( _numDecimals > 0 ) {
				text[--i] = '.';
			}
			itoa(whole, text, ref i);

			// Moves the written tail to index 0 and fills the rest with '\0', so readers stop at
			// the first '\0'.
			int destIndex = 0;
			while (i < text.Length)
			{
				text[destIndex++] = text[i++];
			}
			while (destIndex < text.Length)
			{
				text[destIndex++] = '\0';
			}

			return text;
		}
		catch (Exception e)
		{
			// Writing before index 0 of the 16-char buffer throws and ends up here, returning the
			// error text.
			return formatError;
		}
	}

	/// <summary>
	/// Writes n's decimal digits right to left ending just before i, leaving i on the first digit.
	/// A value of 0 writes nothing, and writing stops once index 0 is filled.
	/// </summary>
	static void itoa(int n, char[] str, ref int i)
	{
		for (; n != 0  && i > 0; n /= 10)
		{
			str[--i] = (char)('0' + n % 10);
		}
	}

	public static string FormatLargeNumberAsString(double number, bool show2DecimialsUnder1000 = false, int numDecimals = 1)
	{
		// Values below 100000 use plain ToString, so 99999 stays "99999" while 100000 becomes
		// "100.0" plus the thousands suffix.
		if (number < 100000)
		{
			return number.ToString();
		}

		char[] number_noalloc = FormatLargeNumberNoAlloc(number, show2DecimialsUnder1000, numDecimals);
		int length = 0;
		while (length < number_noalloc.Length && number_noalloc[length] > 0) length++;
		// Copying up to the first '\0' gives a string that later calls cannot overwrite.
		return new string(number_noalloc, 0, length);
	}
}
