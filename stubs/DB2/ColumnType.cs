// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the DB2 type a column of a SQLite result
// is described and sent as, from the type SQLite declares for it (or, undeclared, the type of
// its value): its SQL type (odd, nullable, unless its table's column takes no null) and length in the SQLDARD, its FD:OCA triplet in the QRYDSC,
// and its value in a row of QRYDTA (numbers in the x86 order that ACCRDBRM named, lengths
// big-endian, text in UTF-8; a BLOB's or CLOB's length, its data in an EXTDTA after the row).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	sealed class ColumnType
	{
		internal string Name;
		internal int SqlType;
		internal long Length;
		internal int Precision;
		internal int Scale;
		internal int Ccsid;

		internal static ColumnType Of(SqliteDataReader reader, int i, Type valueType)
		{
			return Of(reader.GetDataTypeName(i), reader.GetName(i), valueType);
		}

		// The type of a value declared as the text says (a column's or a procedure parameter's).
		internal static ColumnType Of(string declaredType, string name, Type valueType)
		{
			string declared = (declaredType ?? "").Trim().ToUpperInvariant();
			var type = new ColumnType { Name = name, SqlType = 449, Length = 32672, Ccsid = 1208 };
			if (declared.Length == 0)
			{
				if (valueType == typeof(long) || valueType == typeof(int))
					declared = "INTEGER";
				else if (valueType == typeof(double))
					declared = "DOUBLE";
				else if (valueType == typeof(byte[]))
					declared = "VARBINARY";
			}
			if (declared.StartsWith("SMALLINT"))
				type.Set(501, 2, 5, 0);
			else if (declared.StartsWith("BIGINT"))
				type.Set(493, 8, 19, 0);
			else if (declared.Contains("INT"))
				type.Set(497, 4, 10, 0);
			else if (declared.StartsWith("DEC") || declared.StartsWith("NUMERIC"))
			{
				// DECIMAL(p,s); DB2's default DECIMAL is (5,0).
				int precision = 5, scale = 0;
				int open = declared.IndexOf('(');
				if (open >= 0)
				{
					string[] parts = declared.Substring(open + 1).TrimEnd(')', ' ').Split(',');
					precision = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
					if (parts.Length > 1)
						scale = int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
				}
				type.Set(485, precision / 2 + 1, precision, scale);
			}
			else if (declared.Contains("DOUBLE") || declared.Contains("FLOAT") || declared.Contains("REAL"))
				type.Set(481, 8, 15, 0);
			else if (declared == "DATE")
				type.Set(385, 10, 0, 0);
			else if (declared == "TIME")
				type.Set(389, 8, 0, 0);
			else if (declared.StartsWith("TIMESTAMP"))
				type.Set(393, 26, 0, 0);
			else if (declared.StartsWith("BLOB") || declared.StartsWith("CLOB"))
			{
				// DB2's default LOB length is 1M.
				bool binary = declared[0] == 'B';
				type.Set(binary ? 405 : 409, 1048576, 0, 0);
				type.Ccsid = binary ? 65535 : 1208;
			}
			else if (declared.Contains("BLOB") || declared.Contains("BINARY"))
			{
				type.Set(909, 32672, 0, 0);
				type.Ccsid = 65535;
			}
			return type;
		}

		void Set(int sqlType, long length, int precision, int scale)
		{
			SqlType = sqlType;
			Length = length;
			Precision = precision;
			Scale = scale;
			Ccsid = 0;
		}

		// The FD:OCA triplet of the QRYDSC: the type (odd when nullable, as the SQL type), then
		// precision and scale for a packed decimal, else the length.
		internal void WriteTriplet(DdmWriter reply)
		{
			int nullable = SqlType & 1;
			switch (SqlType | 1)
			{
			case 497: reply.Byte(0x02 | nullable); break;
			case 501: reply.Byte(0x04 | nullable); break;
			case 493: reply.Byte(0x16 | nullable); break;
			case 485: reply.Byte(0x0E | nullable); reply.Byte(Precision); reply.Byte(Scale); return;
			case 481: reply.Byte(0x0A | nullable); break;
			case 385: reply.Byte(0x20 | nullable); break;
			case 389: reply.Byte(0x22 | nullable); break;
			case 393: reply.Byte(0x24 | nullable); break;
			case 909: reply.Byte(0x28 | nullable); break;
			// A LOB (OB, OCS): a 4-byte length in the row (0x8004).
			case 405: reply.Byte(0xC8 | nullable); reply.Short(0x8004); return;
			case 409: reply.Byte(0xCA | nullable); reply.Short(0x8004); return;
			default: reply.Byte(0x32 | nullable); break;
			}
			reply.Short((int)Length);
		}

		// A value of the row as it goes: a TIME as its text (SQLite's reader would make it a
		// DateTime, and can't read DB2's literal).
		internal object Value(SqliteDataReader reader, int i)
		{
			return (SqlType | 1) == 389 ? reader.GetString(i) : reader.GetValue(i);
		}

		// A value of the row, after its null indicator.
		internal void WriteValue(Stream row, object data)
		{
			byte[] value;
			switch (SqlType | 1)
			{
			case 497:
				value = BitConverter.GetBytes(Convert.ToInt32(data, CultureInfo.InvariantCulture));
				break;
			case 501:
				value = BitConverter.GetBytes(Convert.ToInt16(data, CultureInfo.InvariantCulture));
				break;
			case 493:
				value = BitConverter.GetBytes(Convert.ToInt64(data, CultureInfo.InvariantCulture));
				break;
			case 481:
				value = BitConverter.GetBytes(Convert.ToDouble(data, CultureInfo.InvariantCulture));
				break;
			case 485:
				value = Packed(Convert.ToDecimal(data, CultureInfo.InvariantCulture), Precision, Scale);
				break;
			case 385:
				value = Encoding.ASCII.GetBytes(Convert.ToDateTime(data, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
				break;
			case 389:
				// A parameter's TIME is kept as a DateTime, DB2's literal as its own text (hh.mm.ss).
				DateTime time;
				if (!(data is string) || !DateTime.TryParseExact((string)data, "H.mm.ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
					time = Convert.ToDateTime(data, CultureInfo.InvariantCulture);
				value = Encoding.ASCII.GetBytes(time.ToString("HH.mm.ss", CultureInfo.InvariantCulture));
				break;
			case 393:
				value = Encoding.ASCII.GetBytes(Convert.ToDateTime(data, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd-HH.mm.ss.ffffff", CultureInfo.InvariantCulture));
				break;
			case 909:
				value = Prefixed((byte[])data);
				break;
			case 405:
			case 409:
				int length = External(data).Length - (SqlType & 1);
				value = new byte[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length };
				break;
			default:
				value = Prefixed(Encoding.UTF8.GetBytes(Convert.ToString(data, CultureInfo.InvariantCulture)));
				break;
			}
			row.Write(value, 0, value.Length);
		}

		// A LOB's EXTDTA: the null byte of a nullable type, then the bytes or the UTF-8 text; null
		// for any other type.
		internal byte[] External(object data)
		{
			if ((SqlType | 1) != 405 && (SqlType | 1) != 409)
				return null;
			byte[] bytes = data as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(data, CultureInfo.InvariantCulture));
			byte[] value = new byte[bytes.Length + (SqlType & 1)];
			Array.Copy(bytes, 0, value, SqlType & 1, bytes.Length);
			return value;
		}

		static byte[] Prefixed(byte[] data)
		{
			byte[] value = new byte[data.Length + 2];
			value[0] = (byte)(data.Length >> 8);
			value[1] = (byte)data.Length;
			Array.Copy(data, 0, value, 2, data.Length);
			return value;
		}

		// A packed decimal of precision digits (two a byte, the last half-byte the sign: C plus,
		// D minus), scale of them after the point.
		static byte[] Packed(decimal number, int precision, int scale)
		{
			int size = precision / 2 + 1;
			decimal scaled = Math.Round(Math.Abs(number) * (decimal)Math.Pow(10, scale));
			string digits = scaled.ToString("0", CultureInfo.InvariantCulture).PadLeft(size * 2 - 1, '0');
			digits = digits.Substring(digits.Length - (size * 2 - 1)) + (number < 0 ? "D" : "C");
			byte[] value = new byte[size];
			for (int k = 0; k < size; k++)
				value[k] = byte.Parse(digits.Substring(k * 2, 2), NumberStyles.HexNumber);
			return value;
		}

		// The value of a packed decimal parameter (see Packed).
		internal static decimal Unpacked(byte[] data, int offset, int precision, int scale)
		{
			int size = precision / 2 + 1;
			var digits = new StringBuilder();
			for (int k = 0; k < size; k++)
				digits.Append(data[offset + k].ToString("X2"));
			bool negative = digits[digits.Length - 1] == 'D' || digits[digits.Length - 1] == 'B';
			decimal value = decimal.Parse(digits.ToString(0, digits.Length - 1), CultureInfo.InvariantCulture);
			for (int k = 0; k < scale; k++)
				value /= 10;
			return negative ? -value : value;
		}
	}
}
