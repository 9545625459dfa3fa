/*
 * Builds an XA message with code 103 from a flag, a transaction id, timeout and flags. On protocol
 * mode 11 it also sends database and service names. The reply's result code and data bytes are
 * kept.
 */
namespace JalroNia.Oracle.Wire
{
using System;

internal class XaStartRequest : ProtocolMessage
{
	internal const string RevisionTag6 = "$Revision:   1.2.2.0  $";
	private byte flag;
	private byte[] data;
	private OracleXid xid;
	private int flags;
	private ConnectionContext connection;

	private int resultCode = -1;
	private int timeout = 60;

	internal XaStartRequest(ConnectionContext connection) : base(103) => this.connection = connection;
	internal void SetFlag(byte value) => this.flag = value;
	internal byte[] GetData() => this.data;
	internal void SetXid(OracleXid value) => this.xid = value;
	internal int GetResultCode() => this.resultCode;
	internal void SetTimeout(int value) => this.timeout = value;
	internal void SetFlags(int value) => this.flags = value;
	internal override void WriteBody(PacketWriter writer)
	{
		bool writeData = false;
		writer.WriteCompactInt16(this.flag);
		// Flag 1 sends no data. Any other flag writes data's length and bytes, so data must
		// already be set. Only ReadBody assigns it, from an earlier reply.
		if (this.flag == 1)
		{
			writer.WriteBoolean(false);
			writer.WriteCompactInt32(0);
		}
		else
		{
			writer.WriteBoolean(true);
			writer.WriteCompactInt32(this.data.Length);
			writeData = true;
		}
		writer.WriteCompactInt32(this.xid.formatID);
		byte[] gtrid = this.xid.gtrid;
		byte[] paddedGtrid = null;
		// Parts shorter than 64 bytes are zero-padded to 64, and longer ones are kept unchanged.
		if (gtrid.Length < 64)
		{
			paddedGtrid = new byte[64];
			System.Array.Copy(gtrid, 0, paddedGtrid, 0, gtrid.Length);
		}
		else
		{
			paddedGtrid = gtrid;
		}
		byte[] bqual = this.xid.bqual;
		byte[] paddedBqual = null;
		if (bqual.Length < 64)
		{
			paddedBqual = new byte[64];
			System.Array.Copy(bqual, 0, paddedBqual, 0, bqual.Length);
		}
		else
		{
			paddedBqual = bqual;
		}
		writer.WriteCompactInt32(paddedGtrid.Length);
		writer.WriteCompactInt32(paddedBqual.Length);
		writer.WriteBoolean(true);
		writer.WriteCompactInt32(paddedGtrid.Length + paddedBqual.Length);
		// Flags go before timeout here, the reverse of XaPrepareRequest.
		writer.WriteCompactInt32(this.flags);
		writer.WriteCompactInt32(this.timeout);
		writer.WriteBoolean(true);
		writer.WriteBoolean(true);
		writer.WriteBoolean(true);
		// In protocol mode 11, each name gets a presence byte and its length in the header. The
		// text follows after the ids, and a missing name is sent as 0 and 0.
		if (this.connection.GetProtocolMode() == 11)
		{
			if (this.connection.GetXaDatabaseName() != null)
			{
				writer.WriteByte(1);
				writer.WriteCompactInt32(this.connection.GetXaDatabaseName().Length);
			}
			else
			{
				writer.WriteByte(0);
				writer.WriteCompactInt32(0);
			}
			if (this.connection.GetXaServiceName() != null)
			{
				writer.WriteByte(1);
				writer.WriteCompactInt32(this.connection.GetXaServiceName().Length);
			}
			else
			{
				writer.WriteByte(0);
				writer.WriteCompactInt32(0);
			}
		}// end of if
		if(writeData)
			writer.WriteAllBytes(this.data);
		writer.WriteAllBytes(paddedGtrid);
		writer.WriteAllBytes(paddedBqual);
		// A single zero byte separates the ids from the optional name strings.
		writer.WriteByte(0);
		if (this.connection.GetProtocolMode() == 11)
		{
			if (this.connection.GetXaDatabaseName() != null)
				writer.WriteString(this.connection.GetXaDatabaseName());
			if (this.connection.GetXaServiceName() != null)
				writer.WriteString(this.connection.GetXaServiceName());
		}
	}
	internal override void ReadBody(PacketReader reader)
	{
		// The data is length-prefixed, and its bytes replace any earlier array, ready for GetData.
		this.resultCode = reader.ReadInt32();
		int length = reader.ReadInt32();
		this.data = new byte[length];
		reader.ReadBytes(this.data, 0, length);
	}
	
} // end of XaStartRequest
}
