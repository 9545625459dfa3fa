/*
 * Parses an execute result with a cursor type, four 16-bit counters and optional data. It then
 * skips a trailing chunk when its count is nonzero.
 */
namespace JalroNia.Oracle.Wire
{
internal class ExecuteResultResponse : TtcDataMessage
{
	internal const string RevisionTag = "$Revision:   1.10.6.0  $";
	internal byte cursorType;
	internal int parseCount;
	internal int executeCount;
	internal int fetchCount;
	internal int rowsAffected;
	internal bool hasData;
	internal byte[] data;

	internal ExecuteResultResponse() : base(WireResult.ReturnParameters){}
	internal override void ReadBody(PacketReader reader)
	{
		this.cursorType = reader.ReadByte();
		this.parseCount = reader.ReadUInt16();
		this.executeCount = reader.ReadUInt16();
		this.fetchCount = reader.ReadUInt16();
		this.rowsAffected = reader.ReadUInt16();
		int dataCount = reader.ReadUInt16();
		int length;
		if(dataCount > 0)
		{
			// The data length is a single byte, so the data holds at most 255 bytes. The array is
			// reused when the length matches.
			length = reader.ReadByte();
			if(this.data == null || this.data.Length != length)
				this.data = new byte[length];
			reader.ReadBytes(this.data, 0, length);
			this.hasData = true;
		}
		else
			this.hasData = false;
		int trailing = reader.ReadUInt16();
		if( trailing > 0)
			reader.SkipChunked();
	}
	/// <summary>
	/// Returns null when the last read carried no data, even if an older array is still held.
	/// </summary>
	internal byte[] GetData()
	{
		if(this.hasData)
			return this.data;
		else
			return null;
	}

} // end of class ExecuteResultResponse
}
