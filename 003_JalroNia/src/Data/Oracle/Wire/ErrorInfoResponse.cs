/*
 * Parses an error or status reply into public fields in a fixed wire order, then skips several
 * variable-length sections. The error code and status code then choose one of three paths: skip a
 * trailing chunk, decode the message text, or raise an info message on the connection. Field order
 * must match the wire exactly, because every read moves the reader forward.
 */
namespace JalroNia.Oracle.Wire
{
using System.Data;
using System.Text;

internal sealed class ErrorInfoResponse : TtcDataMessage
{
	internal const string RevisionTag = "$Revision:   1.21.2.0  $";

	internal int cursorNumber;
	internal int errorCode;
	internal short bufferSize;
	internal short maxWidth;
	internal short precision;
	internal short errorPosition;
	internal byte statusCode;
	internal byte detailCode;
	internal short scale;
	internal short nullable;
	internal byte charsetForm;
	internal byte objectType;
	internal int dataLength;
	internal short columnIndex;
	internal byte flagsByte;
	internal int rowCount;
	internal short sortOrder;
	internal int maxSize;
	internal byte encoding;
	internal byte nullFlag;
	internal short reserved;
	internal int extraValue;
	internal string messageText;
	private ConnectionContext connection;

	internal ErrorInfoResponse(ConnectionContext connection) : base(WireResult.Error) => this.connection = connection;
	internal override void ReadBody(PacketReader reader) 
	{
		// Servers at version 1000000 or higher send an extra leading 32-bit value, which is
		// discarded.
		if (this.connection.GetServerVersion() >= 1000000)
			reader.ReadInt32();
		this.cursorNumber = reader.ReadInt32();
		this.errorCode = reader.ReadInt32();
		this.bufferSize = reader.ReadInt16();
		this.maxWidth = reader.ReadInt16();
		this.precision = reader.ReadInt16();
		this.errorPosition = reader.ReadInt16();
		this.statusCode = reader.ReadByte();
		this.detailCode = reader.ReadByte();
		this.scale = reader.ReadInt16();
		this.nullable = reader.ReadInt16();
		this.charsetForm = reader.ReadByte();
		this.objectType = reader.ReadByte();
		this.dataLength = reader.ReadInt32();
		this.columnIndex = reader.ReadInt16();
		this.flagsByte = reader.ReadByte();
		this.rowCount = reader.ReadInt32();
		this.sortOrder = reader.ReadInt16();
		this.maxSize = reader.ReadInt32();
		this.encoding = reader.ReadByte();
		this.nullFlag = reader.ReadByte();
		this.reserved = reader.ReadInt16();
		this.extraValue = reader.ReadInt32();
		// The next sections are read only to move past them: an optional chunk, a counted list of
		// 16-bit values, four optional 32-bit values when the flag byte is nonzero, and one more
		// 16-bit value.
		int count = reader.ReadInt32();
		if (count != 0)
			reader.SkipChunked();
		count = reader.ReadInt16();
		for (int index = 0; index < count; index++)
			reader.SkipSignedInt16();
		byte hasExtra = reader.ReadByte();
		if (hasExtra != 0)
		{
			for (int index = 0; index < 4; index++)
				reader.SkipSignedInt32();
		}
		reader.SkipSignedInt16();
		// With error 1403 and status 3, the trailing chunk is skipped and messageText stays unset.
		if (this.errorCode == 1403 && this.statusCode == 3)
		{
			reader.SkipChunked();
		}
		else if (this.errorCode != 0)
		{
			// Reads at most 1024 bytes of message text and decodes it with the reader's encoding.
			byte[] text = reader.ReadChunkedBytes(1024);
			this.messageText = reader.Encoding.GetString(text);
		}
		else if (this.objectType == 33)
		{
			// With no error and object type 33, any of these four status codes reports a
			// compilation-error info message through the connection, carrying errorPosition.
			switch (this.statusCode)
			{
				case 24:
				case 91:
				case 94:
				case 97:
				{
					OracleInfoMessageEventArgs args = new OracleInfoMessageEventArgs(OracleStrings.ORACLE_COMPILATION_ERRORS, 24344, (int)this.errorPosition);
					this.connection.RaiseInfoMessage(args);
					break;
				}
			}
		}
	}
	
} // end of class ErrorInfoResponse
}
