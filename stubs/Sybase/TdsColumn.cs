// Stand-in for a Sybase server: a column or parameter on the wire. Its TDS 5.0 type comes from
// the declared SQL type (or, for an expression, from the values), and it writes its format and
// values, and reads the parameters the client sends, in the layouts of TDS 5.0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stubs.Sybase
{
	sealed class TdsColumn
	{
		public const int IntN = 0x26, VarChar = 0x27, Char = 0x2F, VarBinary = 0x25, Binary = 0x2D, Bit = 0x32,
			Decimal = 0x6A, Numeric = 0x6C, FloatN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, DateN = 0x7B, TimeN = 0x93,
			LongChar = 0xAF, LongBinary = 0xE1, Text = 0x23, Image = 0x22, UIntN = 0x44;

		static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

		public string Name;
		// What a wide format (ROWFMT2) tells of the column: its table and its name there.
		public string BaseTable = "";
		public string BaseColumn = "";
		public bool Key;
		public int Type;
		public int Length;
		public int Precision;
		public int Scale;
		public int UserType;
		public bool Nullable = true;

		public TdsColumn(string name, int type, int length)
		{
			Name = name;
			Type = type;
			Length = length;
		}

		// The wire type of a declared SQL type; for an undeclared one (an expression) the values
		// decide.
		public static TdsColumn For(string name, string declared, IEnumerable<object> values)
		{
			string type = (declared ?? "").Trim().ToLowerInvariant();
			Match m = Regex.Match(type, @"^(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
			string baseType = m.Success ? m.Groups[1].Value : "";
			int size = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			int scale = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
			switch (baseType)
			{
				case "int": case "integer": return new TdsColumn(name, IntN, 4);
				case "smallint": return new TdsColumn(name, IntN, 2);
				case "tinyint": return new TdsColumn(name, IntN, 1);
				case "bigint": return new TdsColumn(name, IntN, 8);
				case "bit": return new TdsColumn(name, Bit, 1) { Nullable = false };
				case "decimal": case "numeric": case "dec":
					return new TdsColumn(name, Decimal, 17) { Precision = size == 0 ? 18 : size, Scale = scale };
				case "float": case "double": return new TdsColumn(name, FloatN, 8);
				case "real": return new TdsColumn(name, FloatN, 4);
				case "money": case "smallmoney": return new TdsColumn(name, MoneyN, 8);
				case "datetime": case "smalldatetime": return new TdsColumn(name, DateTimeN, 8);
				case "date": return new TdsColumn(name, DateN, 4);
				case "time": return new TdsColumn(name, TimeN, 4);
				case "char": case "nchar": case "unichar":
					return new TdsColumn(name, Char, size == 0 ? 1 : size) { UserType = 1 };
				case "varchar": case "nvarchar": case "univarchar": case "sysname":
					if (size > 255)
						return new TdsColumn(name, LongChar, size) { UserType = 2 };
					return new TdsColumn(name, VarChar, size == 0 ? 255 : size) { UserType = 2 };
				case "text": case "unitext": return new TdsColumn(name, Text, int.MaxValue) { UserType = 19 };
				case "binary": case "varbinary":
					if (size > 255)
						return new TdsColumn(name, LongBinary, size) { UserType = 4 };
					return new TdsColumn(name, VarBinary, size == 0 ? 255 : size) { UserType = 4 };
				case "image": return new TdsColumn(name, Image, int.MaxValue) { UserType = 20 };
			}
			object sample = values.FirstOrDefault(v => v != null && !(v is DBNull));
			if (sample is long || sample is int || sample is short || sample is byte)
			{
				bool wide = values.Any(v => v is long && ((long)v > int.MaxValue || (long)v < int.MinValue));
				return new TdsColumn(name, IntN, wide ? 8 : 4);
			}
			if (sample is double || sample is float)
				return new TdsColumn(name, FloatN, 8);
			if (sample is decimal)
				return new TdsColumn(name, Decimal, 17) { Precision = 38, Scale = values.OfType<decimal>().Max(d => (decimal.GetBits(d)[3] >> 16) & 0xFF) };
			if (sample is DateTime)
				return new TdsColumn(name, DateTimeN, 8);
			if (sample is bool)
				return new TdsColumn(name, Bit, 1) { Nullable = false };
			if (sample is byte[])
				return new TdsColumn(name, LongBinary, Math.Max(1, values.OfType<byte[]>().Max(b => b.Length))) { UserType = 4 };
			int longest = values.Select(v => v == null || v is DBNull ? 0 : Convert.ToString(v, CultureInfo.InvariantCulture).Length).DefaultIfEmpty(0).Max();
			if (longest > 255)
				return new TdsColumn(name, LongChar, longest) { UserType = 2 };
			return new TdsColumn(name, VarChar, 255) { UserType = 2 };
		}

		// The server's own type of a declared SQL type (syscolumns.type) and its length,
		// precision and scale; text and image (34, 35) are kept out of the row.
		public static void BulkType(string declared, out int code, out int length, out int precision, out int scale)
		{
			TdsColumn c = For("", declared, new object[0]);
			string baseType = Regex.Match((declared ?? "").ToLowerInvariant(), @"^\w+").Value;
			precision = c.Precision;
			scale = c.Scale;
			length = c.Length;
			switch (c.Type)
			{
				case IntN:
					code = c.Length == 1 ? 48 : c.Length == 2 ? 52 : c.Length == 4 ? 56 : 191;
					break;
				case FloatN:
					code = c.Length == 4 ? 59 : 62;
					break;
				case MoneyN:
					code = 60;
					break;
				case DateTimeN:
					code = 61;
					break;
				case DateN:
					code = 49;
					break;
				case TimeN:
					code = 51;
					break;
				case LongChar:
					code = 39;
					break;
				case LongBinary:
					code = 37;
					break;
				case Text:
					code = 35;
					break;
				case Image:
					code = 34;
					break;
				default:
					code = c.Type == Char && baseType != "char" ? VarChar : c.Type;
					break;
			}
		}

		// A value of the bulk row layout: its type's wire bytes (the length came first).
		public static object ReadBulkValue(int code, byte[] data, int scale, System.Text.Encoding text)
		{
			switch (code)
			{
				case 48: return (long)data[0];
				case 50: return data[0] != 0;
				case 52: return (long)(short)((data[0] << 8) | data[1]);
				case 56: return (long)((data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3]);
				case 191: return BitConverter.ToInt64(BigEndian((byte[])data.Clone()), 0);
				case 59: return (double)BitConverter.ToSingle(BigEndian((byte[])data.Clone()), 0);
				case 62: return BitConverter.ToDouble(BigEndian((byte[])data.Clone()), 0);
				case 60:
					long money = BitConverter.ToInt64(BigEndian((byte[])data.Clone()), 0);
					return money / 10000m;
				case 61:
					int days = (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
					int clicks = (data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7];
					return BaseDate.AddDays(days).AddMilliseconds(clicks / 0.3);
				case Decimal:
				case Numeric:
					var little = new byte[data.Length];
					for (int i = 1; i < data.Length; i++)
						little[i - 1] = data[data.Length - i];
					decimal value = (decimal)new System.Numerics.BigInteger(little);
					for (int i = 0; i < scale; i++)
						value /= 10;
					return data[0] == 1 ? -value : value;
				case Binary:
				case VarBinary:
				case Image:
					return data;
				default:
					return text.GetString(data);
			}
		}

		// The type and its length as ROWFMT and PARAMFMT carry them.
		public void WriteFormat(TdsResponse t)
		{
			t.Byte(Type);
			switch (Type)
			{
				case Bit:
					break;
				case LongChar:
				case LongBinary:
					t.Int32(Length);
					break;
				case Text:
				case Image:
					t.Int32(Length);
					t.String(Name, 2);
					break;
				case Decimal:
				case Numeric:
					t.Byte(Length);
					t.Byte(Precision);
					t.Byte(Scale);
					break;
				default:
					t.Byte(Length);
					break;
			}
		}

		// A value in the row layout of the column's type; a length of 0 is a null.
		public void WriteValue(TdsResponse t, object value)
		{
			bool isNull = value == null || value is DBNull;
			switch (Type)
			{
				case Bit:
					t.Byte(!isNull && Convert.ToBoolean(value) ? 1 : 0);
					return;
				case Text:
				case Image:
					if (isNull)
					{
						t.Byte(0);
						return;
					}
					t.Byte(16);
					t.Bytes(new byte[16 + 8]);
					byte[] data = value as byte[] ?? t.Text.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
					t.Int32(data.Length);
					t.Bytes(data);
					return;
				case LongChar:
				case LongBinary:
					if (isNull)
					{
						t.Int32(0);
						return;
					}
					byte[] bytes = value as byte[] ?? t.Text.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
					t.Int32(bytes.Length);
					t.Bytes(bytes);
					return;
			}
			if (isNull)
			{
				t.Byte(0);
				return;
			}
			switch (Type)
			{
				case IntN:
					t.Byte(Length);
					long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
					if (Length == 1) t.Byte((int)number);
					else if (Length == 2) t.Int16((int)number);
					else if (Length == 4) t.Int32((int)number);
					else t.Int64(number);
					return;
				case FloatN:
					t.Byte(Length);
					if (Length == 4)
						t.Bytes(BigEndian(BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture))));
					else
						t.Bytes(BigEndian(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture))));
					return;
				case MoneyN:
					long money = (long)Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * 10000m);
					t.Byte(8);
					t.Int32((int)(money >> 32));
					t.Int32((int)money);
					return;
				case DateTimeN:
					DateTime when = ToDateTime(value);
					TimeSpan since = when - BaseDate;
					int days = (int)Math.Floor(since.TotalDays);
					int clicks = (int)Math.Round((since - TimeSpan.FromDays(days)).TotalMilliseconds * 0.3);
					t.Byte(8);
					t.Int32(days);
					t.Int32(clicks);
					return;
				case DateN:
					t.Byte(4);
					t.Int32((int)(ToDateTime(value).Date - BaseDate).TotalDays);
					return;
				case TimeN:
					t.Byte(4);
					t.Int32((int)Math.Round(ToDateTime(value).TimeOfDay.TotalMilliseconds * 0.3));
					return;
				case Decimal:
				case Numeric:
					decimal d = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), Scale);
					decimal unscaled = Math.Abs(d);
					for (int i = 0; i < Scale; i++)
						unscaled *= 10;
					byte[] magnitude = BigEndian(new System.Numerics.BigInteger(decimal.Truncate(unscaled)).ToByteArray());
					t.Byte(Length);
					t.Byte(d < 0 ? 1 : 0);
					var padded = new byte[Length - 1];
					int skip = magnitude.Length > 0 && magnitude[0] == 0 ? 1 : 0;
					Buffer.BlockCopy(magnitude, skip, padded, padded.Length - (magnitude.Length - skip), magnitude.Length - skip);
					t.Bytes(padded);
					return;
				case VarBinary:
				case Binary:
					byte[] binary = (byte[])value;
					t.Byte(binary.Length);
					t.Bytes(binary);
					return;
				default:
					string text = Convert.ToString(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff") : value, CultureInfo.InvariantCulture);
					byte[] encoded = t.Text.GetBytes(text.Length == 0 ? " " : text);
					t.Byte(encoded.Length);
					t.Bytes(encoded);
					return;
			}
		}

		static DateTime ToDateTime(object value)
		{
			if (value is DateTime)
				return (DateTime)value;
			return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		static byte[] BigEndian(byte[] littleEndian)
		{
			Array.Reverse(littleEndian);
			return littleEndian;
		}

		// A parameter description of PARAMFMT (0xEC): name, status, user type, type, length; the
		// wide form (PARAMFMT2, 0x20) has a four-byte status.
		public static TdsColumn ReadFormat(TdsReader r, bool wide)
		{
			string name = r.String(r.Byte());
			int status = wide ? r.Int32() : r.Byte();
			int userType = r.Int32();
			int type = r.Byte();
			var c = new TdsColumn(name, type, 0) { UserType = userType, Output = (status & 1) != 0 };
			switch (type)
			{
				case Bit:
					c.Length = 1;
					break;
				case LongChar:
				case LongBinary:
					c.Length = r.Int32();
					break;
				case Decimal:
				case Numeric:
					c.Length = r.Byte();
					c.Precision = r.Byte();
					c.Scale = r.Byte();
					break;
				default:
					c.Length = r.Byte();
					break;
			}
			r.String(r.Byte());
			return c;
		}

		public bool Output;

		// A parameter value of PARAMS in the layout of its format.
		public object ReadValue(TdsReader r)
		{
			if (Type == Bit)
				return r.Byte() != 0;
			int length = Type == LongChar || Type == LongBinary ? r.Int32() : r.Byte();
			if (length == 0)
				return DBNull.Value;
			switch (Type)
			{
				case IntN:
					if (length == 1) return (long)r.Byte();
					if (length == 2) return (long)(short)r.Int16();
					if (length == 4) return (long)r.Int32();
					return r.Int64();
				case UIntN:
					if (length == 2) return (long)(ushort)r.Int16();
					if (length == 4) return (long)(uint)r.Int32();
					return r.Int64();
				case FloatN:
					byte[] f = BigEndian(r.Bytes(length));
					return length == 4 ? BitConverter.ToSingle(f, 0) : BitConverter.ToDouble(f, 0);
				case MoneyN:
					long high = r.Int32();
					long low = (uint)r.Int32();
					return ((high << 32) | low) / 10000m;
				case DateTimeN:
					int days = r.Int32();
					int clicks = r.Int32();
					return BaseDate.AddDays(days).AddMilliseconds(clicks / 0.3);
				case DateN:
					return BaseDate.AddDays(r.Int32());
				case TimeN:
					return DateTime.Today.AddMilliseconds(r.Int32() / 0.3);
				case Decimal:
				case Numeric:
					bool negative = r.Byte() == 1;
					byte[] magnitude = r.Bytes(length - 1);
					var little = new byte[magnitude.Length + 1];
					for (int i = 0; i < magnitude.Length; i++)
						little[i] = magnitude[magnitude.Length - 1 - i];
					decimal value = (decimal)new System.Numerics.BigInteger(little);
					for (int i = 0; i < Scale; i++)
						value /= 10;
					return negative ? -value : value;
				case VarBinary:
				case Binary:
				case LongBinary:
					return r.Bytes(length);
				default:
					return r.String(length);
			}
		}
	}
}
