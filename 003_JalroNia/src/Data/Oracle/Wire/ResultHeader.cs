/*
 * Parses a result header from a PacketReader: after skipping a chunked field and an integer, it
 * reads a 16-bit column count and one column descriptor per column into a list that GetColumns
 * returns, then consumes trailing fields whose presence depends on values from the connection.
 */
namespace JalroNia.Oracle.Wire
{
	using global::System;
	using global::JalroNia.Oracle;
	using global::JalroNia.Oracle.Wire;


	internal class ResultHeader : TtcDataMessage
	{
		internal const string RevisionTag = "$Revision:   1.6.2.0  $";
		private ConnectionContext connection;
		private DescriptorList columns;
		internal ResultHeader(ConnectionContext connection) : base(WireResult.const_12)
		{
			this.connection = connection;
		}
		internal override void ReadFrom(PacketReader reader)
		{
			reader.SkipChunked();
			reader.ReadInt32();
			this.ReadColumns(reader);
		}
		internal void ReadColumns(PacketReader reader)
		{
			short columnCount = reader.ReadInt16();
			// With a count of zero or less no list is built, so GetColumns keeps returning the
			// earlier value, null on a fresh instance.
			if (columnCount > 0)
			{
				this.columns = new DescriptorList((int)columnCount);
				reader.ReadByte();
				for (short index = 0; index < columnCount; index += 1)
				{
					ColumnDescriptor descriptor = SessionAttributeMessage.ReadColumnDescriptor(this.connection, reader);
					this.columns.class178_0[(int)index] = descriptor;
				}
			}
			reader.SkipBytesField();
			// For example, a method_82() of 1020000 consumes four integers, while the
			// length-prefixed block also needs at least 1100000 and a method_53() above 8.
			if (this.connection.method_82() >= 1000000)
			{
				reader.ReadInt32();
				reader.ReadInt32();
				if (this.connection.method_82() >= 1020000)
				{
					reader.ReadInt32();
					reader.ReadInt32();
					if (this.connection.method_53() > 8 && this.connection.method_82() >= 1100000)
					{
						int extraLength = reader.ReadInt32();
						if (extraLength > 0)
						{
							reader.ReadChunkedBytes(extraLength);
						}
					}
				}
			}
		}
		internal DescriptorList GetColumns()
		{
			return this.columns;
		}
	}
}
