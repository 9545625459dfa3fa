/*
 * Builds an XA message with code 104 from a flag, optional data and a transaction id. It pads both
 * id parts to at least 64 bytes and reads back a 32-bit result code.
 */
namespace JalroNia.Oracle.Wire
{
using System;

internal class XaPrepareRequest : ProtocolMessage
{
	internal const string RevisionTag5 = "$Revision:   1.3.2.0  $";
	private byte flag;
	private byte[] data;
	private OracleXid xid;
	private int flags;
	private ConnectionContext connection;

	/// <summary>
	/// Stays -1 until ReadBody runs. Timeout defaults to 60.
	/// </summary>
	private int resultCode = -1;
	private int timeout = 60;

	internal XaPrepareRequest(ConnectionContext connection) : base(104) => this.connection = connection;
	internal void SetFlag(byte value) => this.flag = value;
	internal void SetData(byte[] value) => this.data = value;
	internal void SetXid(OracleXid value) => this.xid = value;
	internal int GetResultCode() => this.resultCode;
	internal void SetTimeout(int value) => this.timeout = value;
	internal void SetFlags(int value) => this.flags = value;
	
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteCompactInt16(this.flag);
		// Flag 5 sends no data, so both its presence byte and length are zero.
		if(this.flag == 5)
			writer.WriteByte(0);
		else
			writer.WriteByte(1);
		if(this.flag != 5 && this.data != null)
			writer.WriteCompactInt32(this.data.Length);
		else
			writer.WriteCompactInt32(0);
		writer.WriteCompactInt32(this.xid.formatID);
		byte[] gtrid = this.xid.gtrid;
		byte[] paddedGtrid = null;
		// Parts shorter than 64 bytes are zero-padded to 64, and longer ones are sent unchanged.
		// For example, a 10-byte part becomes 64 bytes with 54 trailing zeros.
		if ( gtrid.Length < 64 ) 
		{
			paddedGtrid = new byte[64];
			Array.Copy(gtrid, 0, paddedGtrid, 0, gtrid.Length);
		}
		else
		{
			paddedGtrid = gtrid;
		}
		byte[] bqual = this.xid.bqual;
		byte[] paddedBqual = null;
		if(bqual.Length < 64)
		{
			paddedBqual = new byte[64];
			Array.Copy(bqual, 0, paddedBqual, 0, bqual.Length);
		}
		else
		{
			paddedBqual = bqual;
		}
		writer.WriteCompactInt32(paddedGtrid.Length);
		writer.WriteCompactInt32(paddedBqual.Length);
		writer.WriteBoolean(true);
		// With both parts padded, this is usually 128.
		writer.WriteCompactInt32(paddedGtrid.Length + paddedBqual.Length);
		// Timeout goes before flags here. XaStartRequest uses the opposite order.
		writer.WriteCompactInt32(this.timeout);
		writer.WriteCompactInt32(this.flags);
		writer.WriteBoolean(true);
		if(this.flag != 5 && this.data != null)
			writer.WriteAllBytes(this.data);
		// Servers at 1020000 or higher expect one more zero integer before the ids.
		if (this.connection.GetServerVersion() >= 1020000)
			writer.WriteCompactInt32(0);
		writer.WriteAllBytes(paddedGtrid);
		writer.WriteAllBytes(paddedBqual);
	}
	internal override void ReadBody(PacketReader reader) => this.resultCode = reader.ReadInt32();
	
} // end of XaPrepareRequest
}
