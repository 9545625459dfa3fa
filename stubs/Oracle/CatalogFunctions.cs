// Stand-in for an Oracle server: the SQL functions of the catalog queries the provider sends
// (DECODE, NVL, the character set name functions), TO_DATE of the user's SQL, and TYPE_PART,
// which the stand-in's own catalog views use to split a declared type such as NUMBER(10,2).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.Oracle
{
	// DECODE(value, search1, result1, ..., [default]): the result of the first search equal to
	// the value (two nulls are equal), else the default or null.
	[SqliteFunction(Name = "DECODE", Arguments = -1, FuncType = FunctionType.Scalar)]
	sealed class DecodeFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			object value = args[0];
			int i = 1;
			for (; i + 1 < args.Length; i += 2)
			{
				if (Same(value, args[i]))
					return args[i + 1];
			}
			return i < args.Length ? args[i] : null;
		}

		static bool Same(object a, object b)
		{
			bool aNull = a == null || a == DBNull.Value;
			bool bNull = b == null || b == DBNull.Value;
			if (aNull || bNull)
				return aNull && bNull;
			return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.Ordinal);
		}
	}

	[SqliteFunction(Name = "NVL", Arguments = 2, FuncType = FunctionType.Scalar)]
	sealed class NvlFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return args[0] == null || args[0] == DBNull.Value ? args[1] : args[0];
		}
	}

	// The stand-in has one character set, so an id and a name are the same text.
	[SqliteFunction(Name = "NLS_CHARSET_ID", Arguments = 1, FuncType = FunctionType.Scalar)]
	sealed class CharsetIdFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return args[0];
		}
	}

	[SqliteFunction(Name = "NLS_CHARSET_NAME", Arguments = 1, FuncType = FunctionType.Scalar)]
	sealed class CharsetNameFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return args[0];
		}
	}

	// TO_DATE(text, format): the date in the form the stand-in stores dates; the format's
	// elements (YYYY, MM, MON, DD, HH24, MI, SS, ...) take one or two digits as Oracle's do.
	[SqliteFunction(Name = "TO_DATE", Arguments = 2, FuncType = FunctionType.Scalar)]
	sealed class ToDateFunction : SqliteFunction
	{
		static readonly Regex Element = new Regex("YYYY|RRRR|YY|RR|MONTH|MON|MM|DD|HH24|HH12|HH|MI|SS|AM|PM", RegexOptions.IgnoreCase);
		static readonly string[] Elements = { "YYYY", "yyyy", "RRRR", "yyyy", "YY", "yy", "RR", "yy", "MONTH", "MMMM", "MON", "MMM", "MM", "M", "DD", "d", "HH24", "H", "HH12", "h", "HH", "h", "MI", "m", "SS", "s", "AM", "tt", "PM", "tt" };

		public override object Invoke(object[] args)
		{
			if (args[0] == null || args[0] == DBNull.Value)
				return null;
			string format = Element.Replace(Convert.ToString(args[1], CultureInfo.InvariantCulture), m => Elements[Array.IndexOf(Elements, m.Value.ToUpperInvariant()) + 1]);
			DateTime date;
			// An exception returned is the statement's error.
			if (!DateTime.TryParseExact(Convert.ToString(args[0], CultureInfo.InvariantCulture), format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date))
				return new FormatException("literal does not match format string");
			return date.ToString(OracleValues.DateFormat, CultureInfo.InvariantCulture);
		}
	}

	// TYPE_PART(declared, 0) is the type's name in upper case; 1 and 2 are its size numbers
	// (null when absent).
	[SqliteFunction(Name = "TYPE_PART", Arguments = 2, FuncType = FunctionType.Scalar)]
	sealed class TypePartFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			string declared = Convert.ToString(args[0], CultureInfo.InvariantCulture) ?? "";
			Match m = Regex.Match(declared, @"^\s*([^(]*?)\s*(?:\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\))?\s*$");
			int part = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
			if (part == 0)
				return m.Success ? m.Groups[1].Value.ToUpperInvariant() : declared.ToUpperInvariant();
			if (!m.Success || !m.Groups[part + 1].Success)
				return null;
			return long.Parse(m.Groups[part + 1].Value, CultureInfo.InvariantCulture);
		}
	}
}
