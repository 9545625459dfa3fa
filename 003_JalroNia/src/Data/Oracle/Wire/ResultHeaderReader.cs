/*
 * Reads one fixed-layout header from the shared packet reader into public fields: seven big-endian
 * 16-bit values, then two single bytes, then Count payload bytes when Count is positive.
 */
using System;
using MiviTra.Common;
namespace JalroNia.Oracle.Wire
{
	internal class ResultHeaderReader : MessageReaderBase
	{
		internal const string RevisionString2 = "$Revision:   1.14.2.0  $";
		internal short Precision;
		internal short Scale;
		internal int Length;
		internal int MaxLength;
		internal int Offset;
		internal int Count;
		internal int Size;
		internal byte Kind;
		internal byte Nullable;
		internal byte[] Payload;
		internal ResultHeaderReader(NetworkChannel channel) : base(channel)
		{
		}
		internal void ReadHeader()
		{
			// The big-endian reads take bytes from the current packet without fetching the next
			// one, so the first fourteen bytes must already be there. The two ReadByte calls and
			// ReadBytes can continue into later packets. Values above 32767 become negative ints
			// through sign extension.
			this.Precision = this.Reader.ReadBigEndianInt16();
			this.Scale = this.Reader.ReadBigEndianInt16();
			this.Length = (int)this.Reader.ReadBigEndianInt16();
			this.MaxLength = (int)this.Reader.ReadBigEndianInt16();
			this.Offset = (int)this.Reader.ReadBigEndianInt16();
			this.Count = (int)this.Reader.ReadBigEndianInt16();
			this.Size = (int)this.Reader.ReadBigEndianInt16();
			this.Kind = this.Reader.ReadByte();
			this.Nullable = this.Reader.ReadByte();
			// When Count is zero or negative, Payload keeps whatever it held before, including a
			// value from an earlier ReadHeader call.
			if (this.Count > 0)
			{
				this.Payload = new byte[this.Count];
				this.Reader.ReadBytes(this.Payload, 0, this.Count);
			}
		}
	}
}
