/*
 * Sends bind values and reads back row data or output parameters for a statement. Either a row
 * descriptor (for fetching rows) or a parameter batch (for binds) decides what WriteBody and
 * ReadBody do. When neither is set, both methods do nothing. The writer and reader are kept from
 * the last call so that WriteRaw and ReadRaw can stream more data on the same message.
 */
namespace JalroNia.Oracle.Wire
{
internal sealed class ExecuteBindRequest : TtcDataMessage
{
	#region private variables
	internal const string RevisionTag = "$Revision:   1.51.2.0  $";
	private ConnectionContext connection;
	private RowDescriptor rowDescriptor;
	private ParameterBatch parameterBatch;
	private PacketWriter writer;
	private PacketReader reader;
	private CursorDescribeMode cursorMode;
	private byte[] skipBitmap;
	#endregion

	#region constructors
	internal ExecuteBindRequest(ConnectionContext connection) : base(WireResult.RowData)
	{
		this.connection = connection;
		this.cursorMode = CursorDescribeMode.None;
	}
	internal ExecuteBindRequest(ConnectionContext connection, RowDescriptor rowDescriptor) : this(connection) => this.rowDescriptor = rowDescriptor;
	internal ExecuteBindRequest(ConnectionContext connection, ParameterBatch parameterBatch) : this(connection) => this.parameterBatch = parameterBatch;
	#endregion

	#region class methods
	/// <summary>
	/// Extended describe needs server version 920000 or higher. Older servers get Basic, and false
	/// turns describe off.
	/// </summary>
	internal void SetBindMode(bool describeCursors)
	{
		if(describeCursors)
		{
			if(this.connection.GetServerVersion() >= 920000)
				this.cursorMode = CursorDescribeMode.Extended;
			else
				this.cursorMode = CursorDescribeMode.Basic;
		}
		else 
			this.cursorMode = CursorDescribeMode.None;
	}
	internal override void WriteBody(PacketWriter output)
	{
		this.writer = output;
		if (this.parameterBatch != null)
		{
			bool hasTruncated = false;
			for(int index = 0; index < this.parameterBatch.Count; index++)
			{
				ParameterBinder binder = this.parameterBatch.GetParameter(index);
				int rowCount = 0;
				// Array binds write their element count first. A scalar bind writes no count and
				// is treated as one row.
				if (binder.ArrayCount != 0)
				{
					rowCount = binder.ArrayCount;
					output.WriteCompactInt32(rowCount);
				}
				else
					rowCount = 1;
				for(int row = 0; row < rowCount; row++)
				{
					// CurrentRow is moved only for multi-row binds. It is reset to 0 after the
					// loop so that later readers of the binder start at the first element.
					if(rowCount > 1)
						binder.CurrentRow = row;
					if (binder.ElementSize != 0)
					{
						// Truncated binders are not written in this pass. They are sent in a
						// second pass after all other values.
						if(binder.IsTruncated)
							hasTruncated = true;
						else
						{
							// Wire types 112 and 113 get a 0x56 prefix before their value.
							if(binder.WireType == 112 || binder.WireType == 113)
								output.WriteCompactInt32(0x56);
							// A null value, or a missing buffer, is written as a single zero byte
							// instead of a chunk.
							if(binder.ValueBuffer == null || binder.IsNull)
								output.WriteByte(0);
							else
								output.WriteChunkedBytes(binder.ValueBuffer, binder.ElementOffset, binder.Indicator);
						}
					}
				}
				if(rowCount > 1)
					binder.CurrentRow = 0;
			}

			if(hasTruncated)
			{
				for(int index = 0; index < this.parameterBatch.Count; index++)
				{
					ParameterBinder binder = (ParameterBinder) this.parameterBatch.GetParameter(index);
					// The second pass writes only binders that are truncated, have the array flag
					// and have a nonzero element size. Each one is written once, from its current
					// row.
					if (binder.HasArrayFlag && binder.IsTruncated && binder.ElementSize != 0)
						if(binder.ValueBuffer == null || binder.IsNull)
							output.WriteByte(0);
						else
							output.WriteChunkedBytes(binder.ValueBuffer, binder.ElementOffset, binder.Indicator);
				}
			}

		}
	}
	internal override void ReadBody(PacketReader input)
	{
		this.reader = input;
		if (this.rowDescriptor != null)
		{
			ColumnDescriptor[] columns = this.rowDescriptor.columns;
			for(int index = 0; index < columns.Length; index++)
			{
				ColumnDescriptor column = (ColumnDescriptor)columns[index];
				// When a skip bitmap is set and the column's bit is clear, the column keeps its
				// previous row's value instead of reading from the wire.
				if(this.skipBitmap != null && this.IsColumnIncluded(index))
					column.RepeatPreviousValue();
				else
					column.ReadValue(input);
			}
		}
		else if (this.parameterBatch != null)
		{
			bool isFirst = true;
			bool previousWasLong = false;
			for(int index = 0; index < this.parameterBatch.Count; index++)
			{
				ParameterBinder binder = (ParameterBinder) this.parameterBatch.GetParameter(index);
				// Only binders with the buffer flag have data in the reply. All others are passed
				// over without reading.
				if(binder.HasBufferFlag)
				{
					// An extra byte separates a value from a long one before it. A long value is
					// one over 4000 bytes on servers below major version 10. A long value that is
					// neither first nor after another long also has a byte read before it.
					if(previousWasLong)
						input.ReadByte();
					if (binder.ElementSize > 4000 && this.connection.GetServerMajorVersion() < 10)
					{
						if(!isFirst && !previousWasLong)
							input.ReadByte();
						previousWasLong = true;
					}
					else
						previousWasLong = false;
					int rowCount;
					// Unless the binder is an array or output-bound, it reads exactly one value
					// with no count. Otherwise the server sends the row count, and the binder's
					// storage is sized for it.
					if (binder.MaxArraySize == 0 && !binder.OutputBound)
						rowCount = 1;
					else
					{
						rowCount = input.ReadInt32();
						binder.AllocateArray(rowCount);
					}
					for(int row = 0; row < rowCount; row++)
					{
						binder.CurrentRow = row;
						short indicator;
						ResultHeader header;
						switch (binder.WireType)
						{
							case 1:
							case 2:
							case 6:
							case 11:
							case 12:
							case 15:
							case 23:
							case 96:
							case 97:
							case 100:
							case 101:
							case 104:
							case 180:
							case 181:
							case 231:
								// Reads the chunked value into the output buffer. A nonzero 16-bit
								// indicator after it marks the value as null, shown by
								// ActualLength being int.MaxValue.
								binder.ActualLength = input.ReadChunkedInto(binder.OutputBuffer, binder.ValueOffset);
								indicator = input.ReadInt16();
								if (indicator == 0)
									break;
								binder.ActualLength = int.MaxValue;
								break;
							case 112:
							case 113:
							case 114:
								// For these types, a zero 32-bit prefix means no data chunk
								// follows, and only the indicator is read.
								if (input.ReadInt32() != 0)
									binder.ActualLength = input.ReadChunkedInto(binder.OutputBuffer, binder.ValueOffset);
								indicator = input.ReadInt16();
								if (indicator == 0)
									break;
								binder.ActualLength = int.MaxValue;
								break;
							case 102:
							case 116:
								// For cursor types with describe on, a column description is read
								// and attached to the binder's cursor before the cursor id.
								if(this.cursorMode != CursorDescribeMode.None)
								{
									input.ReadByte();
									input.SkipUnsignedInt32();
									header = new ResultHeader(this.connection);
									header.ReadColumns(input);
									binder.RefCursor.SetColumns(header.GetColumns());
								}
								else
									input.ReadByte();
								binder.RefCursor.SetCursorId(input.ReadInt16());
								input.ReadInt16();
								break;
							case 8:
							case 24:
								// These types get a newly allocated buffer of up to 4000 bytes
								// instead of filling the existing one.
								binder.OutputBuffer = input.ReadChunkedBytes(4000);
								binder.ActualLength = binder.OutputBuffer.Length;
								indicator = input.ReadInt16();
								if (indicator == 0)
									break;
								binder.ActualLength = int.MaxValue;
								break;
						}
					}
					binder.CurrentRow = 0;
					isFirst = false;
				}
			}
		}
	}
	internal void WriteRaw(byte[] data, int offset, int length) => this.writer.WriteChunkedBytes(data, offset, length);
	/// <summary>
	/// Returns null when the indicator after the chunk is nonzero.
	/// </summary>
	internal byte[] ReadRaw(int length) 
	{
		byte[] data = null;
		data = this.reader.ReadChunkedBytes(length);
		if (this.reader.ReadInt16() != 0)
			data = null;
		return data;
	}
	internal void SetSkipBitmap(byte[] bitmap) => this.skipBitmap = bitmap;
	internal bool IsColumnIncluded(int column) 
	{
		// For example, column 10 tests mask 1<<2 = 4 in byte 1. A set bit returns false, and a
		// clear bit returns true.
		int mask = 1 << (column % 8);
		int bits = this.skipBitmap[column / 8];
		if ((mask & bits) != 0)
			return false;
		else
			return true;
	}
	#endregion

} // end of ExecuteBindRequest
}
