/*
 * Builds the execute message (code 96) for a statement buffer with its options, and reads back the
 * parts the server echoes. Initialize resets all per-call state and must come before the setters,
 * which fill in optional parts. WriteBody writes a header of presence flags and counts, then the
 * payloads in matching order. The placement of row id, fetch size and returned count depends on
 * the server version.
 */
namespace JalroNia.Oracle.Wire
{
internal sealed class ExecuteRequest : ProtocolMessage
{
	/// <summary>
	/// These are bit values that can be combined. FlagExecuteScroll is 256|16, and
	/// FlagExecuteScrollOnce adds FlagExecute to that.
	/// </summary>
	internal const int FlagExecute = 1;
	internal const int FlagFetch = 2;
	internal const int FlagDescribe = 32;
	internal const int FlagCommit = 64;
	internal const int FlagScrollable = 256;
	internal const int FlagBatch = 512;
	internal const int FlagExecuteScroll = 272;
	internal const int FlagExecuteScrollOnce = 273;
	internal const int FlagStreamed = 16384;
	internal const int FlagDefer = 32768;

	private byte[] buffer;
	private int offset;
	private int length;
	private byte[] extraData;
	private int dataLength;
	private long rowId;
	private int fetchSize;
	private bool hasReturnValue;
	private bool hasOutput;
	private int operationFlags;
	private short extraFlags;
	private long returnedCount;
	private int[] positions;
	private short outputStatus;
	private ConnectionContext connection;

	internal ExecuteRequest(ConnectionContext connection) : base(96) => this.connection = connection;
	/// <summary>
	/// Clears every optional part, so a reused instance carries nothing over from an earlier
	/// statement.
	/// </summary>
	internal void Initialize(int operation, byte[] data, int dataOffset, int count)
	{
		operationFlags = operation;
		buffer = data;
		offset = dataOffset;
		length = count;
		extraData = null;
		dataLength = 0;
		rowId = 0;
		fetchSize = 0;
		hasReturnValue = false;
		hasOutput = false;
		extraFlags = 0;
		returnedCount = 0;
		positions = null;
		outputStatus = 0;
	}
	internal void SetDataLength(int value) => this.dataLength = value;
	internal void SetRowId(long value) => this.rowId = value;
	internal void SetFetchSize(int value) => this.fetchSize = value;
	internal void SetHasReturnValue(bool value) => this.hasReturnValue = value;
	internal void SetHasOutput(bool value) => this.hasOutput = value;
	internal void SetExtraFlags(short value) => this.extraFlags = value;
	internal long GetReturnedCount() => this.returnedCount;
	internal void SetReturnedCount(long value) => this.returnedCount = value;
	internal int[] GetPositions() => this.positions;
	internal void SetPositions(int[] value) => positions = value;
	
	internal override void WriteBody(PacketWriter writer)
	{
		// Writes a presence flag and the statement length. The bytes themselves follow after the
		// header.
		if(this.buffer != null)
		{
			writer.WriteBoolean(this.length > 0);
			writer.WriteCompactInt32(this.length);
		}
		else
		{
			writer.WriteBoolean(false);
			writer.WriteByte(0);
		}
		// When extraData is present, its length replaces any value given to SetDataLength.
		if(this.extraData != null)
		{
			writer.WriteBoolean(this.extraData.Length > 0);
			this.dataLength = this.extraData.Length;
		}
		else
		{
			writer.WriteBoolean(false);
		}
		writer.WriteCompactInt32(this.dataLength);
		// Servers at 1000000 or higher get zeros here, and row id and fetch size move after the
		// positions header. Older servers get them here.
		if (this.connection.GetServerVersion() >= 1000000)
		{
			writer.WriteCompactInt32(0);
			writer.WriteCompactInt32(0);
		}
		else
		{
			writer.WriteCompactUInt32((uint)this.rowId);
			writer.WriteCompactInt32(this.fetchSize);
		}
		writer.WriteBoolean(this.extraFlags != 0);
		if(this.connection.GetServerVersion() < 1000000)
			writer.WriteBoolean(this.hasReturnValue);
		else
			writer.WriteBoolean(false);
		writer.WriteBoolean(this.hasOutput);
		writer.WriteCompactInt32(this.operationFlags);
		if(this.positions != null)
		{
			writer.WriteBoolean(this.positions.Length > 0);
			writer.WriteCompactInt32(this.positions.Length);
		}
		else
		{
			writer.WriteBoolean(false);
			writer.WriteByte(0);
		}
		if (this.connection.GetServerVersion() >= 1000000)
		{
			writer.WriteCompactUInt32((uint)this.rowId);
			writer.WriteCompactInt32(this.fetchSize);
			writer.WriteBoolean(this.hasReturnValue);
			// Servers at 1020000 or higher expect six more zero bytes at the end of the header.
			if (this.connection.GetServerVersion() >= 1020000)
				writer.WriteZeros(6);
		}
		// Payloads follow in the same order as their header flags. The returned count goes before
		// the positions on older servers and after them on newer ones.
		if(this.buffer != null)
			writer.WriteBytes(this.buffer, this.offset, this.length);
		if(this.extraData != null)
			writer.WriteAllBytes(this.extraData);
		if(this.extraFlags != 0)
			writer.WriteCompactInt16(this.extraFlags);
		if(this.hasReturnValue && this.connection.GetServerVersion() < 1000000)
			writer.WriteCompactUInt32((uint)this.returnedCount);
		if(this.positions != null)
		{
			for(int index = 0; index < this.positions.Length; index++ )
				writer.WriteCompactInt32(this.positions[index]);
		}
		if(this.hasReturnValue && this.connection.GetServerVersion() >= 1000000)
			writer.WriteCompactUInt32((uint)this.returnedCount);
	}
	/// <summary>
	/// Reads each part back only when it was present in the request, in the same order. The
	/// returned count comes back as 64 bits.
	/// </summary>
	internal override void ReadBody(PacketReader reader)
	{
		if(this.buffer != null)
			reader.ReadBytes(this.buffer, this.offset, this.length);
		if(this.extraData != null)
			reader.ReadBytes(this.extraData, 0, this.extraData.Length);
		if(this.extraFlags != 0)
			this.extraFlags = reader.ReadInt16();
		if(this.hasReturnValue)
			this.returnedCount = reader.ReadInt64();
		if(this.hasOutput)
			this.outputStatus = reader.ReadInt16();
	}

	
} // end of class ExecuteRequest
}
