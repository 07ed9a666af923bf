/*
 * Formats large amounts as a leading number plus an English scale word, with helpers to trim
 * decimals and format durations. GetNumberString rounds the value, expands it to a full digit
 * string, and uses the count of digits past the leading group to pick a word from the table keyed
 * by powers of a thousand, returning the full text, the word alone or the number alone.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

//http://en.wikipedia.org/wiki/Names_of_large_numbers

public class NumberUtils
{
	public const double MIL = 1000000;
	
	/****Truncate Number Handling (IE $1,000,000,000 = 1 Billion)****/
	static public Dictionary<int, string> suffixes = new Dictionary<int, string>()
					{
						{ 3, "Thousand" },
						{ 6, "Million" },
						{ 9, "Billion" },
						{ 12, "Trillion" },
						{ 15, "Quadrillion" },
						{ 18, "Quintillion" },
						{ 21, "Sextillion" },
						{ 24, "Septillion" },
						{ 27, "Octillion" },
						{ 30, "Nonillion" },
						{ 33, "Decillion" },
						{ 36, "Undecillion" },
						{ 39, "Duodecillion" },
						{ 42, "Tredecillion" },
						{ 45, "Quattuordecillion" },
						{ 48, "Quindecillion" },
						{ 51, "Sexdecillion" },
						{ 54, "Septendecillion" },
						{ 57, "Octodecillion" },
						{ 60, "Novemdecillion" },
						{ 63, "Vigintillion" },
						{ 66, "Unvigintillion" },
						{ 69, "Duovigintillion" },
						{ 72, "Tresvigintillion" },
						{ 75, "Quattuorvigintillion" },
						{ 78, "Quinvigintillion" },
						{ 81, "Sexvigintillion" },
						{ 84, "Septenvigintillion" },
						{ 87, "Octovigintillion" },
						{ 90, "Novemvigintillion" },
						{ 93, "Trigintillion" },
						{ 96, "Untrigintillion" },
						{ 99, "Duotrigintillion" },
						{ 102, "Tretrigintillion" },
						{ 105, "Quattuortrigintillion" },
						{ 108, "Quintrigintillion" },
						{ 111, "Sextrigintillion" },
						{ 114, "Septentrigintillion" },
						{ 117, "Octotrigintillion" },
						{ 120, "Novemtrigintillion" },
						{ 123, "Quadragintillion" },
						{ 126, "Unquadragintillion" },
						{ 129, "Duoquadragintillion" },
						{ 132, "Trequadragintillion" },
						{ 135, "Quattuorquadragintillion" },
						{ 138, "Quinquadragintillion" },
						{ 141, "Sexquadragintillion" },
						{ 144, "Septquadragintillion" },
						{ 147, "Octoquadragintillion" },
						{ 150, "Novemquadragintillion" },
						{ 153, "Quinquagintillion" },
						{ 156, "Unquinquagintillion" },
						{ 159, "Duoquinquagintillion" },
						{ 162, "Trequinquagintillion" },
						{ 165, "Quattuorquinquagintillion" },
						{ 168, "Quinquinquagintillion" },
						{ 171, "Sexquinquagintillion" },
						{ 174, "Septquinquagintillion" },
						{ 177, "Octoquinquagintillion" },
						{ 180, "Novemquinquagintillion" },
						{ 183, "Sexagintillion" },
						{ 186, "Unsexagintillion" },
						{ 189, "Duosexagintillion" },
						{ 192, "Tresexagintillion" },
						{ 195, "Quattuorsexagintillion" },
						{ 198, "Quinsexagintillion" },
						{ 201, "Sexsexagintillion" },
						{ 204, "Septsexagintillion" },
						{ 207, "Octosexagintillion" },
						{ 210, "Novemsexagintillion" },
						{ 213, "Septuagintillion" },
						{ 216, "Unseptuagintillion" },
						{ 219, "Duoseptuagintillion" },
						{ 222, "Treseptuagintillion" },
						{ 225, "Quattuorseptuagintillion" },
						{ 228, "Quinseptuagintillion" },
						{ 231, "Sexseptuagintillion" },
						{ 234, "Septseptuagintillion" },
						{ 237, "Octoseptuagintillion" },
						{ 240, "Novemseptuagintillion" },
						{ 243, "Octogintillion" },
						{ 246, "Unoctogintillion" },
						{ 249, "Duooctogintillion" },
						{ 252, "Treoctogintillion" },
						{ 255, "Quattuoroctogintillion" },
						{ 258, "Quinoctogintillion" },
						{ 261, "Sexoctogintillion" },
						{ 264, "Septoctogintillion" },
						{ 267, "Octooctogintillion" },
						{ 270, "Novemoctogintillion" },
						{ 273, "Nonagintillion" },
						{ 276, "Unnonagintillion" },
						{ 279, "Duononagintillion" },
						{ 282, "Trenonagintillion" },
						{ 285, "Quattuornonagintillion" },
						{ 288, "Quinnonagintillion" },
						{ 291, "Sexnonagintillion" },
						{ 294, "Septnonagintillion" },
						{ 297, "Octononagintillion" },
						{ 300, "Novemnonagintillion" },
						{ 303, "Centillion" },
						{ 306, "Uncentillion" },

	};
				
				
	
	
	/****Given a number (e.g. 1,000), builds the string it would be as a truncated number with prefixes, suffixes, and if desired a truncated length (e.g. 1k)****/
	static public string GetNumberString( double num, bool suffixOnly = false, bool prefixOnly = false, double showSuffixAt = MIL){

		// Clamps positive infinity to the largest double so the digit expansion below yields a
		// finite string.
		if(num > double.MaxValue)num = double.MaxValue;
		
		if(num >= showSuffixAt)
		{
			string numberText = string.Empty;
			double rounded = System.Math.Round(num);
			
			// G15 keeps fifteen significant digits and may use exponent notation, which
			// NumberStyles.Float accepts; BigInteger then writes every digit, so positions past
			// the fifteenth become zeros.
			numberText = System.Numerics.BigInteger.Parse(rounded.ToString("G15"), System.Globalization.NumberStyles.Float).ToString();
			
			// nZeroes is the digit count minus the one to three leading digits, so it is a
			// multiple of three matching a key in suffixes; for 1,234,567,890 that is ten digits,
			// one leading, nZeroes 9, Billion.
			int leadingDigits = numberText.Length % 3;
			if (leadingDigits == 0)
				leadingDigits = 3;
			int nZeroes = numberText.Length - leadingDigits;
			// The largest double has 309 digits, giving at most 306; numbers under 1000 give
			// nZeroes 0 and fall through to N format even when showSuffixAt is lower.
			if ((nZeroes <= 306) && (nZeroes >= 3))
			{
				string suffix = suffixes[nZeroes];
				if(suffixOnly){	return suffix;	}
				
				// For the traced value these digits are 234, so a point goes after the leading
				// group, giving 1.234567890, and the last six digits are removed, leaving 1.234
				// Billion.
				string nextThreeDigits = numberText.Substring(leadingDigits, 3);
				if (nextThreeDigits != "000")
				{
					numberText = numberText.Insert(leadingDigits, ".");
					
					
					if (nZeroes > 3)
						numberText = numberText.Remove(numberText.Length - (nZeroes - 3));
					
				}
				else
				{
					// When the next three digits are all zero the decimals are dropped: 2,000,000
					// becomes 2 Million.
					numberText = numberText.Remove(numberText.Length - nZeroes);
					
				}
				
				if(!prefixOnly)
				{
					numberText = numberText + " "+suffix;
				}
				
				if(prefixOnly)
				{
					// Truncates the prefix to two decimals and drops trailing zeros: 1.234 gives
					// 1.23, and 2.500 gives 2.5.
					double prefixValue = double.Parse(numberText, System.Globalization.CultureInfo.InvariantCulture);
					numberText = (System.Math.Truncate(prefixValue*100)/100.0f).ToString("0.##");
				}
				return numberText;
			}
		}
		// Below the threshold the suffix is empty and the number uses N format, two decimals with
		// the current culture's separators.
		if(suffixOnly){	return string.Empty;	}
		return num.ToString("N");
	}
	
	/// <summary>
	/// Removes a trailing .00 only; other decimals are kept.
	/// </summary>
	static public string StripZeroDecimal( string numberText )
	{
		if(numberText.EndsWith(".00"))
		{
			numberText = numberText.Substring(0,numberText.Length-3);
		}
		return numberText;
	}
	
	/// <summary>
	/// Values of a million or more return unchanged; smaller ones are cut at the first point, so
	/// 12.75 becomes 12, while a point at index 0 is left in place.
	/// </summary>
	static public string StripDecimal( string numberText, double value )
	{
		if (value >= MIL)
		{
			return numberText;
		}
		int decimalIndex = numberText.IndexOf('.', 0);
		
		if(decimalIndex >= 1)
		{
			return numberText.Substring(0, decimalIndex);
		}
		return numberText;
	}
	
	/// <summary>
	/// Without showDays the day component is dropped rather than added to hours: 90000 seconds is 1
	/// day 1 hour and prints 01:00:00, or 01d:01:00:00 with showDays.
	/// </summary>
	static public string TimeFormat ( double time, bool showDays=false ) {
		TimeSpan t = TimeSpan.FromSeconds( time );
		string retVal = string.Empty;
		if(showDays)
		{
			retVal = string.Format("{0:D2}d:{1:D2}:{2:D2}:{3:D2}",t.Days,t.Hours,
			                       t.Minutes,t.Seconds);
		}
		else retVal = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
		
		return retVal;
	}
}
