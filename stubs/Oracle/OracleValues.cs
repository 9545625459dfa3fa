// Stand-in for an Oracle server: converts between SQLite values and the value bytes the
// provider binds and fetches. NUMBER: an exponent byte (0xC1 + e for a positive number, 0x3E - e
// for a negative one, 0x80 for zero) and base-100 digits (d + 1, or 101 - d with a closing 102
// for a negative number). DATE: century + 100, year of century + 100, month, day, hour + 1,
// minute + 1, second + 1. Strings are UTF-8 (the character set the stand-in announces).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Stubs.Oracle
{
	static class OracleValues
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		// A bind's value as SQLite stores it; null for a null bind.
		public static object FromBind(int type, byte[] bytes)
		{
			if (bytes == null)
				return null;
			switch (type)
			{
				case SqlRunner.NUMBER:
				case 6:
					decimal number = DecodeNumber(bytes);
					if (number == decimal.Truncate(number) && Math.Abs(number) <= long.MaxValue)
						return (long)number;
					return (double)number;
				case SqlRunner.DATE:
				case 180:
					return DecodeDate(bytes).ToString(DateFormat, CultureInfo.InvariantCulture);
				case SqlRunner.RAW:
				case 15:
				case 24:
				case SqlRunner.BLOB:
					return bytes;
				default:
					return Encoding.UTF8.GetString(bytes);
			}
		}

		// The bytes of a value fetched as the given type; null for SQL NULL.
		public static byte[] ToWire(int type, object value)
		{
			if (value == null || value == DBNull.Value)
				return null;
			switch (type)
			{
				case SqlRunner.NUMBER:
				case 6:
					decimal number;
					if (value is string)
					{
						if (!decimal.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
							number = 0;
					}
					else
						number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					return EncodeNumber(number);
				case SqlRunner.DATE:
					DateTime date = value is DateTime ? (DateTime)value
						: DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
					return EncodeDate(date);
				case SqlRunner.RAW:
					return value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
				default:
					if (value is byte[])
						return Encoding.UTF8.GetBytes(BitConverter.ToString((byte[])value).Replace("-", ""));
					if (value is double)
						return Encoding.UTF8.GetBytes(((double)value).ToString("R", CultureInfo.InvariantCulture));
					return Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		public static byte[] EncodeDate(DateTime date)
		{
			return new byte[] { (byte)(date.Year / 100 + 100), (byte)(date.Year % 100 + 100), (byte)date.Month, (byte)date.Day,
				(byte)(date.Hour + 1), (byte)(date.Minute + 1), (byte)(date.Second + 1) };
		}

		public static DateTime DecodeDate(byte[] b)
		{
			int year = (b[0] - 100) * 100 + (b[1] - 100);
			return new DateTime(year, b[2], b[3], b[4] - 1, b[5] - 1, b[6] - 1);
		}

		public static byte[] EncodeNumber(decimal value)
		{
			if (value == 0)
				return new byte[] { 0x80 };
			bool negative = value < 0;
			string text = Math.Abs(value).ToString(CultureInfo.InvariantCulture);
			int point = text.IndexOf('.');
			string whole = point < 0 ? text : text.Substring(0, point);
			string fraction = point < 0 ? "" : text.Substring(point + 1).TrimEnd('0');
			whole = whole.TrimStart('0');
			// Pair the digits around the decimal point.
			if (whole.Length % 2 == 1)
				whole = "0" + whole;
			if (fraction.Length % 2 == 1)
				fraction += "0";
			string digits = whole + fraction;
			int exponent = whole.Length / 2 - 1;
			int lead = 0;
			while (lead + 2 <= digits.Length && digits.Substring(lead, 2) == "00")
			{
				lead += 2;
				exponent--;
			}
			digits = digits.Substring(lead);
			while (digits.EndsWith("00"))
				digits = digits.Substring(0, digits.Length - 2);
			var bytes = new List<byte>();
			bytes.Add((byte)(negative ? 0x3E - exponent : 0xC1 + exponent));
			for (int i = 0; i < digits.Length && bytes.Count <= 20; i += 2)
			{
				int d = (digits[i] - '0') * 10 + (digits[i + 1] - '0');
				bytes.Add((byte)(negative ? 101 - d : d + 1));
			}
			if (negative && bytes.Count < 21)
				bytes.Add(102);
			return bytes.ToArray();
		}

		public static decimal DecodeNumber(byte[] b)
		{
			if (b.Length == 0 || b[0] == 0x80)
				return 0;
			bool negative = (b[0] & 0x80) == 0;
			int exponent = negative ? 0x3E - b[0] : b[0] - 0xC1;
			decimal result = 0;
			decimal scale = 1;
			for (int i = 0; i < exponent; i++)
				scale *= 100;
			for (int i = 0; i > exponent; i--)
				scale /= 100;
			for (int i = 1; i < b.Length; i++)
			{
				if (negative && b[i] == 102)
					break;
				int d = negative ? 101 - b[i] : b[i] - 1;
				result += d * scale;
				scale /= 100;
			}
			return negative ? -result : result;
		}
	}
}
