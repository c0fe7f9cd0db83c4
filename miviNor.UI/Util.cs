/*
 * Static UI helpers for centering, digit checks on strings, double MD5 password hashing and
 * building a Font.
 */
namespace miviNor.UI{
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using miviNor.QQCore.Misc;

public class Util
	{


		public static Point CalculateForMiddleAlign(Size outBox,Size inBox)
		{
			// Only x is centered and y is always 0. For example, widths 300 and 100 give (100, 0).
			return new Point((outBox.Width-inBox.Width)/2,0);
		}

		public static bool IsAllDigit(string s)
		{
			// The empty string also passes.
			return Regex.IsMatch(s,@"^\d*$");
		}

		public static string  HeadingDigits(string s)
		{
			// \d* can match zero digits at the start, so "12ab" gives "12" and "ab12" gives an
			// empty string.
			Match match=Regex.Match(s,@"\d*");
			if(match.Success)
				return match.Value;
			else
				return String.Empty;
		}

		private static readonly MD5 md5=MD5.Create();
		public static byte[] QQPassword(string pwd)
		{
			return md5.ComputeHash(md5.ComputeHash(Encoding.Default.GetBytes(pwd)));
		}

		public static Font GetFont(FontDescription value)
		{
			FontStyle fontStyle=FontStyle.Regular;
			if(value.Bold)
				fontStyle|=FontStyle.Bold;
			if(value.Italic)
				fontStyle|=FontStyle.Italic;
			if(value.Underline)
				fontStyle|=FontStyle.Underline;
				
			// Size 0 falls back to 9 points.
			Font font=new Font(value.FontName,(value.FontSize==0x00?9:(float)value.FontSize),fontStyle,GraphicsUnit.Point);
			return font;
		}

	}
}
