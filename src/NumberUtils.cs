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
	static public string GetNumberString( double num, bool suffixOnly = false, bool prefixOnly = false, double showSuffixAt = 1000000){

		if(num > double.MaxValue)num = double.MaxValue;
		
		if(num >= showSuffixAt)
		{
			string num2 = string.Empty;
			double dbTemp = System.Math.Round(num);
			
			num2 = System.Numerics.BigInteger.Parse(dbTemp.ToString("G15"), System.Globalization.NumberStyles.Float).ToString();
			
			int trail = num2.Length % 3;
			if (trail == 0)
				trail = 3;
			int nZeroes = num2.Length - trail;
			if ((nZeroes <= 306) && (nZeroes >= 3))
			{
				string suffix = suffixes[nZeroes];
				if(suffixOnly){	return suffix;	}
				
				string exactA = num2.Substring(trail, 3);
				if (exactA != "000")
				{
					num2 = num2.Insert(trail, ".");
					
					
					if (nZeroes > 3)
						num2 = num2.Remove(num2.Length - (nZeroes - 3));
					
				}
				else
				{
					num2 = num2.Remove(num2.Length - nZeroes);
					
				}
				
				if(!prefixOnly)
				{
					num2 = num2 + " "+suffix;
				}
				
				if(prefixOnly)
				{
					double num3 = double.Parse(num2, System.Globalization.CultureInfo.InvariantCulture);
					num2 = (System.Math.Truncate(num3*100)/100.0f).ToString("0.##");
				}
				return num2;
			}
		}
		if(suffixOnly){	return string.Empty;	}
		return num.ToString("N");
	}
	
	static public string StripZeroDecimal( string num )
	{
		if(num.EndsWith(".00"))
		{
			num = num.Substring(0,num.Length-3);
		}
		return num;
	}
	
	static public string StripDecimal( string num, double dubnum )
	{
		if (dubnum >= 1.0E+06)
		{
			return num;
		}
		int decimalC = num.IndexOf('.', 0);
		
		if(decimalC >= 1)
		{
			return num.Substring(0, decimalC);
		}
		return num;
	}
	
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
