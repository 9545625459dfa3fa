// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the input values of an SQLDTA object, as
// JalroNia.DB2 sends them after EXCSQLSTT or OPNQRY: its descriptor (FDODSC: groups of FD:OCA
// triplets, a type and, for a packed decimal, precision and scale, else a big-endian length;
// then the row layout) and its data (FDODTA: a null byte, then for each value 0xFF when null, or
// an indicator and the value in the client's x86 order; text in UTF-8 with a 2-byte length; a
// LOB (BLOB, CLOB) its big-endian length, its data in an EXTDTA object sent after the SQLDTA:
// a null byte for a nullable type, then the bytes or the UTF-8 text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Stubs.DB2
{
	static class InputData
	{
		internal static List<object> Read(byte[] sqldta, Queue<byte[]> extdta)
		{
			var values = new List<object>();
			if (sqldta == null)
				return values;
			byte[] descriptor = null, data = null;
			int position = 0;
			while (position + 4 <= sqldta.Length)
			{
				int codePoint;
				byte[] part = DrdaServerSession.ReadObject(sqldta, ref position, out codePoint);
				if (codePoint == 0x0010)
					descriptor = part;
				else if (codePoint == 0x147A)
					data = part;
			}
			var triplets = new List<int[]>();
			for (int group = 0; group + 3 <= descriptor.Length; group += descriptor[group])
			{
				// SQLDTAGRP (0x76) and its continuation (0x7F) hold the triplets.
				if (descriptor[group + 1] != 0x76 && descriptor[group + 1] != 0x7F)
					continue;
				for (int k = group + 3; k + 3 <= group + descriptor[group]; k += 3)
					triplets.Add(new int[] { descriptor[k], descriptor[k + 1], descriptor[k + 2] });
			}
			int at = 1;
			foreach (int[] triplet in triplets)
			{
				if (data[at++] == 0xFF)
				{
					values.Add(DBNull.Value);
					continue;
				}
				values.Add(Value(triplet, data, ref at, extdta));
			}
			return values;
		}

		static object Value(int[] triplet, byte[] data, ref int at, Queue<byte[]> extdta)
		{
			int start = at;
			switch (triplet[0] & ~1)
			{
			case 0xC8:
			case 0xCA:
				// The length's bytes (4, or 9: a byte and 8) as the triplet's 0x80nn gives them.
				at += (triplet[1] << 8 | triplet[2]) & 0x7FFF;
				int size = data[at - 4] << 24 | data[at - 3] << 16 | data[at - 2] << 8 | data[at - 1];
				// A nullable type's data starts with its null byte.
				int skip = triplet[0] & 1;
				byte[] lob = size == 0 ? new byte[skip] : extdta.Dequeue();
				if (skip == 1 && lob[0] == 0xFF)
					return DBNull.Value;
				if ((triplet[0] & ~1) == 0xC8)
				{
					byte[] value = new byte[lob.Length - skip];
					Array.Copy(lob, skip, value, 0, value.Length);
					return value;
				}
				return Encoding.UTF8.GetString(lob, skip, lob.Length - skip);
			case 0x02:
				at += 4;
				return BitConverter.ToInt32(data, start);
			case 0x04:
				at += 2;
				return (int)BitConverter.ToInt16(data, start);
			case 0x16:
				at += 8;
				return BitConverter.ToInt64(data, start);
			case 0x0A:
				at += 8;
				return BitConverter.ToDouble(data, start);
			case 0x0C:
				at += 4;
				return (double)BitConverter.ToSingle(data, start);
			case 0x0E:
				at += triplet[1] / 2 + 1;
				return ColumnType.Unpacked(data, start, triplet[1], triplet[2]);
			case 0x20:
				at += 10;
				// Stored as its text (yyyy-MM-dd), as SQLite keeps a DATE literal.
				return Encoding.UTF8.GetString(data, start, 10);
			case 0x22:
				at += 8;
				// DB2's HH.mm.ss, or hh:mm:ss as the provider sends it.
				return DateTime.ParseExact(Encoding.UTF8.GetString(data, start, 8), new[] { "HH.mm.ss", "HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
			case 0x24:
				at += 26;
				return DateTime.ParseExact(Encoding.UTF8.GetString(data, start, 26), "yyyy-MM-dd-HH.mm.ss.ffffff", CultureInfo.InvariantCulture);
			default:
				// Variable length: bit data (VB, LVB) as bytes, the rest as text.
				int length = BitConverter.ToUInt16(data, start);
				at += 2 + length;
				int type = triplet[0] & ~1;
				if (type == 0x28 || type == 0x2A)
				{
					byte[] bytes = new byte[length];
					Array.Copy(data, start + 2, bytes, 0, length);
					return bytes;
				}
				return Encoding.UTF8.GetString(data, start + 2, length);
			}
		}
	}
}
