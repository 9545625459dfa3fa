using System;
using System.Globalization;
using System.Text;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Converts between .NET numbers and the server's NUMBER bytes, as binds send them and
	/// defines of the VNU type receive them: one exponent byte, then up to 20 base-100 digits.
	/// Zero is the single byte 0x80. A positive number has exponent byte 0xC1 + e and digits
	/// d + 1; a negative one has exponent byte 0x3E - e, digits 101 - d and, when it has fewer
	/// than 20 digits, a closing byte 102.
	/// </summary>
	internal sealed class OracleVNU
	{
		private const int MaxDigits = 20;

		internal static int convertInt32ToVNU(byte[] buffer, int offset, int value)
		{
			return convertDecimalToVNU(buffer, offset, (decimal)value);
		}

		internal static int convertInt64ToVNU(byte[] buffer, int offset, long value)
		{
			return convertDecimalToVNU(buffer, offset, (decimal)value);
		}

		internal static int convertDoubleToVNU(byte[] buffer, int offset, double value)
		{
			// "R" keeps every digit the double holds; the digits beyond the NUMBER's 40 are cut.
			return convertStringToVNU(buffer, offset, value.ToString("R", CultureInfo.InvariantCulture));
		}

		internal static int convertDecimalToVNU(byte[] buffer, int offset, decimal value)
		{
			return convertStringToVNU(buffer, offset, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes the number given as invariant text (an optional sign, digits, an optional point
		/// and an optional E exponent) and returns the number of bytes written.
		/// </summary>
		private static int convertStringToVNU(byte[] buffer, int offset, string text)
		{
			bool negative = text.StartsWith("-");
			if (negative)
				text = text.Substring(1);
			int exponent10 = 0;
			int e = text.IndexOfAny(new char[] {'E', 'e'});
			if (e >= 0)
			{
				exponent10 = Int32.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture);
				text = text.Substring(0, e);
			}
			int point = text.IndexOf('.');
			string digits = point < 0 ? text : text.Substring(0, point) + text.Substring(point + 1);
			// The decimal exponent of the digit string's start: "123.45" is .12345 * 10^3.
			int intDigits = (point < 0 ? text.Length : point) + exponent10;
			int lead = 0;
			while (lead < digits.Length && digits[lead] == '0')
				lead++;
			digits = digits.Substring(lead).TrimEnd('0');
			intDigits -= lead;
			if (digits.Length == 0)
			{
				buffer[offset] = 0x80;
				return 1;
			}
			// Base-100 digits are aligned on even decimal exponents.
			if ((intDigits & 1) != 0)
			{
				digits = "0" + digits;
				intDigits++;
			}
			if ((digits.Length & 1) != 0)
				digits += "0";
			int count = Math.Min(digits.Length / 2, MaxDigits);
			int exponent100 = intDigits / 2 - 1;
			buffer[offset] = (byte)(negative ? 0x3E - exponent100 : 0xC1 + exponent100);
			for (int i = 0; i < count; i++)
			{
				int d = (digits[2 * i] - '0') * 10 + (digits[2 * i + 1] - '0');
				buffer[offset + 1 + i] = (byte)(negative ? 101 - d : d + 1);
			}
			int length = 1 + count;
			if (negative && count < MaxDigits)
				buffer[offset + length++] = 102;
			return length;
		}

		/// <summary>
		/// The number as invariant text with a point: "-12.5", "0.001", "120".
		/// </summary>
		internal static string convertVNUToString(byte[] buffer, int offset, int length)
		{
			if (length <= 0 || buffer[offset] == 0x80)
				return "0";
			bool negative = (buffer[offset] & 0x80) == 0;
			int exponent100 = negative ? 0x3E - buffer[offset] : buffer[offset] - 0xC1;
			StringBuilder digits = new StringBuilder();
			for (int i = 1; i < length; i++)
			{
				int b = buffer[offset + i];
				if (negative && b == 102)
					break;
				int d = negative ? 101 - b : b - 1;
				digits.Append((char)('0' + d / 10)).Append((char)('0' + d % 10));
			}
			// The digits stand for .d1d2... * 100^(exponent100 + 1).
			int intDigits = 2 * (exponent100 + 1);
			string s = digits.ToString();
			string result;
			if (intDigits <= 0)
				result = "0." + new string('0', -intDigits) + s;
			else if (intDigits >= s.Length)
				result = s + new string('0', intDigits - s.Length);
			else
				result = s.Substring(0, intDigits) + "." + s.Substring(intDigits);
			if (result.IndexOf('.') >= 0)
				result = result.TrimEnd('0').TrimEnd('.');
			result = result.TrimStart('0');
			if (result.Length == 0 || result[0] == '.')
				result = "0" + result;
			return negative ? "-" + result : result;
		}

		internal static decimal convertVNUToDecimal(byte[] buffer, int offset, int length)
		{
			return Decimal.Parse(convertVNUToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal static double convertVNUToDouble(byte[] buffer, int offset, int length)
		{
			return Double.Parse(convertVNUToString(buffer, offset, length), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal static long convertVNUToInt64(byte[] buffer, int offset, int length)
		{
			return (long)convertVNUToDecimal(buffer, offset, length);
		}
	}
}
