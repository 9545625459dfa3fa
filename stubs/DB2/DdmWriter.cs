// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): builds the reply DSSes of one chain,
// each holding a DDM object with nested parameters whose lengths are filled in when they close.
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
			byte[] dss = new byte[body.Length + 6];
			dss[0] = (byte)(dss.Length >> 8);
			dss[1] = (byte)dss.Length;
			dss[2] = 0xD0;
			dss[3] = (byte)format;
			dss[4] = (byte)(correlations[correlations.Count - 1] >> 8);
			dss[5] = (byte)correlations[correlations.Count - 1];
			Array.Copy(body, 0, dss, 6, body.Length);
			dsses.Add(dss);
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
