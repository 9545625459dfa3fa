// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// A column (or parameter) type on the wire: chosen from the SQLite declared type and the values,
// written as TYPE_INFO and values in COLMETADATA, ROW and RETURNVALUE; parameter values read from RPC.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs.SqlServer
{
	sealed class TdsColumn
	{
		const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, DateTimeN = 0x6F, GuidN = 0x24;
		const byte NVarChar = 0xE7, NText = 0x63, VarBinary = 0xA5, Image = 0x22;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		// The code page of the collation the server announces (Latin1_General, 1252) for char and varchar.
		static readonly Encoding Latin1 = Encoding.GetEncoding(1252);
		static readonly DateTime Epoch = new DateTime(1900, 1, 1);
		static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d( \d\d:\d\d(:\d\d(\.\d+)?)?)?$");

		public readonly string Name;
		readonly byte type;
		readonly byte length;
		readonly byte precision;
		readonly byte scale;

		TdsColumn(string name, byte type, byte length, byte precision, byte scale)
		{
			Name = name;
			this.type = type;
			this.length = length;
			this.precision = precision;
			this.scale = scale;
		}

		// The wire type for a column of the given SQL Server type name (as SQLite keeps it: "nvarchar(50)"),
		// or, with no declared type, for the values that the column holds.
		public static TdsColumn For(string name, string declared, IEnumerable<object> values)
		{
			string decl = (declared ?? "").ToLowerInvariant();
			string baseType = decl.Split('(')[0].Trim();
			int size = 0, second = 0;
			if (decl.Contains("("))
			{
				string[] args = decl.Substring(decl.IndexOf('(') + 1).TrimEnd(')', ' ').Split(',');
				int.TryParse(args[0].Trim(), out size);
				if (args.Length > 1)
					int.TryParse(args[1].Trim(), out second);
			}
			switch (baseType)
			{
				case "bigint":
					return new TdsColumn(name, IntN, 8, 0, 0);
				case "int":
				case "integer":
					return new TdsColumn(name, IntN, 4, 0, 0);
				case "smallint":
					return new TdsColumn(name, IntN, 2, 0, 0);
				case "tinyint":
					return new TdsColumn(name, IntN, 1, 0, 0);
				case "bit":
					return new TdsColumn(name, BitN, 1, 0, 0);
				case "float":
					return new TdsColumn(name, FltN, 8, 0, 0);
				case "real":
					return new TdsColumn(name, FltN, 4, 0, 0);
				case "decimal":
				case "numeric":
					return new TdsColumn(name, DecimalN, 17, (byte)(size > 0 ? size : 18), (byte)second);
				case "money":
					return new TdsColumn(name, DecimalN, 17, 19, 4);
				case "smallmoney":
					return new TdsColumn(name, DecimalN, 17, 10, 4);
				case "datetime":
				case "smalldatetime":
				case "date":
				case "datetime2":
					return new TdsColumn(name, DateTimeN, 8, 0, 0);
				case "uniqueidentifier":
					return new TdsColumn(name, GuidN, 16, 0, 0);
				case "char":
				case "nchar":
				case "varchar":
				case "nvarchar":
					return new TdsColumn(name, size > 0 && size <= 4000 ? NVarChar : NText, 0, 0, 0);
				case "text":
				case "ntext":
				case "xml":
					return new TdsColumn(name, NText, 0, 0, 0);
				case "binary":
				case "varbinary":
					return new TdsColumn(name, size > 0 && size <= 8000 ? VarBinary : Image, 0, 0, 0);
				case "image":
					return new TdsColumn(name, Image, 0, 0, 0);
			}
			object sample = null;
			bool small = true, dates = true;
			foreach (object v in values)
			{
				if (v == null || v is DBNull)
					continue;
				sample = sample ?? v;
				dates &= v is string && DateText.IsMatch((string)v);
				if ((v is long && ((long)v > int.MaxValue || (long)v < int.MinValue)) || (v is string && ((string)v).Length > 4000) || (v is byte[] && ((byte[])v).Length > 8000))
					small = false;
			}
			if (sample is long || sample is int || sample is short || sample is byte)
				return new TdsColumn(name, IntN, (byte)(small ? 4 : 8), 0, 0);
			if (sample is double || sample is float)
				return new TdsColumn(name, FltN, 8, 0, 0);
			if (sample is decimal)
				return new TdsColumn(name, DecimalN, 17, 38, 10);
			if (sample is bool)
				return new TdsColumn(name, BitN, 1, 0, 0);
			// The date functions give text in SQLite: text that is all dates is a date.
			if (sample is DateTime || (sample != null && dates))
				return new TdsColumn(name, DateTimeN, 8, 0, 0);
			if (sample is Guid)
				return new TdsColumn(name, GuidN, 16, 0, 0);
			if (sample is byte[])
				return new TdsColumn(name, small ? VarBinary : Image, 0, 0, 0);
			return new TdsColumn(name, small ? NVarChar : NText, 0, 0, 0);
		}

		// TYPE_INFO as COLMETADATA and RETURNVALUE carry it (TDS 7.2 and later add the table name parts).
		public void WriteTypeInfo(BinaryWriter w, bool tds72)
		{
			w.Write(type);
			switch (type)
			{
				case DecimalN:
					w.Write(length);
					w.Write(precision);
					w.Write(scale);
					break;
				case NVarChar:
				case VarBinary:
					w.Write((ushort)8000);
					if (type == NVarChar)
						w.Write(Collation);
					break;
				case NText:
				case Image:
					w.Write(type == NText ? 2147483646 : 2147483647);
					if (type == NText)
						w.Write(Collation);
					if (tds72)
						w.Write((byte)1);
					w.Write((ushort)1);
					w.Write(Encoding.Unicode.GetBytes("t"));
					break;
				default:
					w.Write(length);
					break;
			}
		}

		public void WriteValue(BinaryWriter w, object value)
		{
			if (value is DBNull)
				value = null;
			switch (type)
			{
				case NVarChar:
				case VarBinary:
					if (value == null)
						w.Write((ushort)0xFFFF);
					else
					{
						byte[] bytes = Bytes(value);
						w.Write((ushort)bytes.Length);
						w.Write(bytes);
					}
					return;
				case NText:
				case Image:
					if (value == null)
						w.Write((byte)0);
					else
					{
						byte[] bytes = Bytes(value);
						w.Write((byte)16);
						w.Write(new byte[16 + 8]);
						w.Write(bytes.Length);
						w.Write(bytes);
					}
					return;
			}
			if (value == null)
			{
				w.Write((byte)0);
				return;
			}
			switch (type)
			{
				case IntN:
					w.Write(length);
					long n = Convert.ToInt64(value, CultureInfo.InvariantCulture);
					if (length == 1)
						w.Write((byte)n);
					else if (length == 2)
						w.Write((short)n);
					else if (length == 4)
						w.Write((int)n);
					else
						w.Write(n);
					break;
				case BitN:
					w.Write((byte)1);
					w.Write((byte)(Convert.ToBoolean(value is string ? (object)long.Parse((string)value) : value, CultureInfo.InvariantCulture) ? 1 : 0));
					break;
				case FltN:
					w.Write(length);
					if (length == 4)
						w.Write(Convert.ToSingle(value, CultureInfo.InvariantCulture));
					else
						w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
					break;
				case DecimalN:
					decimal d = decimal.Truncate(Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), scale) * Pow10(scale));
					int[] bits = decimal.GetBits(d);
					w.Write(length);
					w.Write((byte)(d < 0 ? 0 : 1));
					w.Write(bits[0]);
					w.Write(bits[1]);
					w.Write(bits[2]);
					w.Write(0);
					break;
				case DateTimeN:
					DateTime t = value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
					int days = (t.Date - Epoch).Days;
					int ticks = (int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3);
					if (ticks >= 25920000)
					{
						days++;
						ticks = 0;
					}
					w.Write((byte)8);
					w.Write(days);
					w.Write(ticks);
					break;
				case GuidN:
					w.Write((byte)16);
					w.Write((value is Guid ? (Guid)value : new Guid(value.ToString())).ToByteArray());
					break;
			}
		}

		static decimal Pow10(int n)
		{
			decimal p = 1;
			for (int i = 0; i < n; i++)
				p *= 10;
			return p;
		}

		byte[] Bytes(object value)
		{
			if (value is byte[])
				return (byte[])value;
			if (type == VarBinary || type == Image)
				return value is Guid ? ((Guid)value).ToByteArray() : Encoding.UTF8.GetBytes(Text(value));
			return Encoding.Unicode.GetBytes(Text(value));
		}

		static string Text(object value)
		{
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// Reads an RPC parameter's TYPE_INFO and value; declared is the SQL Server type name it stands for.
		public static object ReadParameter(TdsReader r, out string declared)
		{
			byte t = r.ReadByte();
			switch (t)
			{
				case 0x1F: declared = "int"; return null;
				case 0x30: declared = "tinyint"; return (long)r.ReadByte();
				case 0x32: declared = "bit"; return r.ReadByte() != 0;
				case 0x34: declared = "smallint"; return (long)(short)r.ReadUInt16();
				case 0x38: declared = "int"; return (long)r.ReadInt32();
				case 0x7F: declared = "bigint"; return r.ReadInt64();
				case 0x3B: declared = "real"; return (double)BitConverter.ToSingle(r.ReadBytes(4), 0);
				case 0x3E: declared = "float"; return BitConverter.Int64BitsToDouble(r.ReadInt64());
				case 0x3C: declared = "money"; return Money(r, 8);
				case 0x7A: declared = "smallmoney"; return Money(r, 4);
				case 0x3D: declared = "datetime"; return DateTimeValue(r, 8);
				case 0x3A: declared = "smalldatetime"; return DateTimeValue(r, 4);
			}
			if (t == 0x28)
			{
				declared = "date";
				return r.ReadByte() == 0 ? null : (object)new DateTime(1, 1, 1).AddDays(ReadUInt24(r));
			}
			if (t == 0x29 || t == 0x2A || t == 0x2B)
				return Time(r, t, out declared);
			if (t == IntN || t == BitN || t == FltN || t == 0x6E || t == DateTimeN || t == GuidN || t == DecimalN || t == 0x6C)
			{
				r.ReadByte();
				byte p = 0, s = 0;
				if (t == DecimalN || t == 0x6C)
				{
					p = r.ReadByte();
					s = r.ReadByte();
				}
				int len = r.ReadByte();
				switch (t)
				{
					case IntN:
						declared = len == 8 ? "bigint" : len == 2 ? "smallint" : len == 1 ? "tinyint" : "int";
						if (len == 0) return null;
						return len == 1 ? r.ReadByte() : len == 2 ? (short)r.ReadUInt16() : len == 4 ? (long)r.ReadInt32() : r.ReadInt64();
					case BitN:
						declared = "bit";
						return len == 0 ? null : (object)(r.ReadByte() != 0);
					case FltN:
						declared = "float";
						if (len == 0) return null;
						return len == 4 ? (double)BitConverter.ToSingle(r.ReadBytes(4), 0) : BitConverter.Int64BitsToDouble(r.ReadInt64());
					case 0x6E:
						declared = "money";
						return len == 0 ? null : Money(r, len);
					case DateTimeN:
						declared = "datetime";
						return len == 0 ? null : DateTimeValue(r, len);
					case GuidN:
						declared = "uniqueidentifier";
						return len == 0 ? null : (object)new Guid(r.ReadBytes(16));
					default:
						declared = "decimal(" + p + "," + s + ")";
						if (len == 0) return null;
						bool positive = r.ReadByte() != 0;
						byte[] mag = r.ReadBytes(len - 1);
						var ints = new int[4];
						Buffer.BlockCopy(mag, 0, ints, 0, Math.Min(mag.Length, 12));
						return new decimal(ints[0], ints[1], ints[2], !positive, s);
				}
			}
			if (t == NVarChar || t == 0xEF || t == 0xA7 || t == 0xAF || t == VarBinary || t == 0xAD)
			{
				int max = r.ReadUInt16();
				bool unicode = t == NVarChar || t == 0xEF;
				bool binary = t == VarBinary || t == 0xAD;
				if (!binary)
					r.ReadBytes(5);
				declared = (unicode ? "nvarchar" : binary ? "varbinary" : "varchar") + (max == 0xFFFF ? "(max)" : "(" + (unicode ? max / 2 : max) + ")");
				byte[] bytes;
				if (max == 0xFFFF)
				{
					if (r.ReadInt64() == -1)
						return null;
					var all = new MemoryStream();
					for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
						all.Write(r.ReadBytes(chunk), 0, chunk);
					bytes = all.ToArray();
				}
				else
				{
					int len = r.ReadUInt16();
					if (len == 0xFFFF)
						return null;
					bytes = r.ReadBytes(len);
				}
				return binary ? (object)bytes : unicode ? Encoding.Unicode.GetString(bytes) : Latin1.GetString(bytes);
			}
			if (t == NText || t == 0x23 || t == Image)
			{
				r.ReadInt32();
				if (t != Image)
					r.ReadBytes(5);
				declared = t == NText ? "ntext" : t == Image ? "image" : "text";
				int len = r.ReadInt32();
				if (len == -1)
					return null;
				byte[] bytes = r.ReadBytes(len);
				return t == Image ? (object)bytes : t == NText ? Encoding.Unicode.GetString(bytes) : Latin1.GetString(bytes);
			}
			throw new NotSupportedException("TDS parameter type 0x" + t.ToString("X2") + " is not supported.");
		}

		static decimal Money(TdsReader r, int len)
		{
			long units = len == 4 ? r.ReadInt32() : ((long)r.ReadInt32() << 32) | (uint)r.ReadInt32();
			return units / 10000m;
		}

		static DateTime DateTimeValue(TdsReader r, int len)
		{
			if (len == 4)
			{
				int d = r.ReadUInt16();
				return Epoch.AddDays(d).AddMinutes(r.ReadUInt16());
			}
			int days = r.ReadInt32();
			int ticks = r.ReadInt32();
			return Epoch.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
		}

		static int ReadUInt24(TdsReader r)
		{
			return r.ReadByte() | (r.ReadByte() << 8) | (r.ReadByte() << 16);
		}

		// time, datetime2 and datetimeoffset: a scale, then the time in 10^-scale seconds and the days since 0001-01-01.
		static object Time(TdsReader r, byte t, out string declared)
		{
			int scale = r.ReadByte();
			declared = t == 0x29 ? "time" : "datetime2";
			int len = r.ReadByte();
			if (len == 0)
				return null;
			int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
			byte[] time = r.ReadBytes(timeLen);
			long units = 0;
			for (int i = timeLen - 1; i >= 0; i--)
				units = (units << 8) | time[i];
			var span = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
			if (t == 0x29)
				return span;
			DateTime value = new DateTime(1, 1, 1).AddDays(ReadUInt24(r)).Add(span);
			if (t == 0x2B)
				value = value.AddMinutes((short)r.ReadUInt16());
			return value;
		}
	}
}
