// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): builds the reply DSSes of one chain,
// each holding a DDM object with nested parameters whose lengths are filled in when they close;
// a DSS over 32767 bytes goes in segments, each after the first with a 2-byte length of its own
// (the high bit set while more follow), and an object over 32767 bytes takes the extended length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Stubs.DB2
{
	sealed class DdmWriter
	{
		internal static readonly Encoding Ebcdic = Encoding.GetEncoding(500);

		readonly List<byte[]> dsses = new List<byte[]>();
		readonly List<int> correlations = new List<int>();
		MemoryStream current;
		readonly Stack<long> open = new Stack<long>();
		int format;

		// A reply DSS (format 2) or an object DSS (format 3) answering the request with the given
		// correlation id.
		internal void BeginDss(int dssFormat, int correlation)
		{
			current = new MemoryStream();
			format = dssFormat;
			correlations.Add(correlation);
		}

		internal void EndDss()
		{
			byte[] body = current.ToArray();
			var dss = new MemoryStream();
			int first = Math.Min(body.Length, 32767 - 6);
			int length = first + 6 | (first < body.Length ? 0x8000 : 0);
			dss.Write(new byte[] { (byte)(length >> 8), (byte)length, 0xD0, (byte)format,
				(byte)(correlations[correlations.Count - 1] >> 8), (byte)correlations[correlations.Count - 1] }, 0, 6);
			dss.Write(body, 0, first);
			for (int at = first; at < body.Length; at += 32765)
			{
				int piece = Math.Min(body.Length - at, 32765);
				length = piece + 2 | (at + piece < body.Length ? 0x8000 : 0);
				dss.WriteByte((byte)(length >> 8));
				dss.WriteByte((byte)length);
				dss.Write(body, at, piece);
			}
			dsses.Add(dss.ToArray());
			current = null;
		}

		internal void Begin(int codePoint)
		{
			open.Push(current.Position);
			Short(0);
			Short(codePoint);
		}

		internal void End()
		{
			long start = open.Pop();
			long end = current.Position;
			current.Position = start;
			Short((int)(end - start));
			current.Position = end;
		}

		// An object of the given data: over 32767 bytes its length is 0x8008 and the data's length
		// follows the code point in 4 bytes.
		internal void LargeObject(int codePoint, byte[] data)
		{
			if (data.Length + 4 <= 32767)
			{
				Short(data.Length + 4);
				Short(codePoint);
			}
			else
			{
				Short(0x8008);
				Short(codePoint);
				Short(data.Length >> 16);
				Short(data.Length);
			}
			Bytes(data);
		}

		internal void Short(int value)
		{
			current.WriteByte((byte)(value >> 8));
			current.WriteByte((byte)value);
		}

		internal void Byte(int value)
		{
			current.WriteByte((byte)value);
		}

		internal void Bytes(byte[] value)
		{
			current.Write(value, 0, value.Length);
		}

		internal void ShortParameter(int codePoint, int value)
		{
			Short(6);
			Short(codePoint);
			Short(value);
		}

		internal void ByteParameter(int codePoint, int value)
		{
			Short(5);
			Short(codePoint);
			Byte(value);
		}

		internal void StringParameter(int codePoint, string value)
		{
			byte[] bytes = Ebcdic.GetBytes(value);
			Short(bytes.Length + 4);
			Short(codePoint);
			Bytes(bytes);
		}

		// Writes the chain: every DSS but the last carries the chain bit, and the same-correlator
		// bit when the next one answers the same request.
		internal void Flush(Stream stream)
		{
			for (int i = 0; i < dsses.Count; i++)
			{
				byte[] dss = dsses[i];
				if (i + 1 < dsses.Count)
				{
					dss[3] |= 0x40;
					if (correlations[i + 1] == correlations[i])
						dss[3] |= 0x10;
				}
				stream.Write(dss, 0, dss.Length);
			}
			stream.Flush();
			dsses.Clear();
			correlations.Clear();
		}
	}
}
