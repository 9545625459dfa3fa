/*
 * Requests the column layout of an open cursor or of a named object, and reads back one descriptor
 * per column into a RowDescriptor. The cursor constructor sends an empty name, and the name
 * constructor sends cursor 0. ReadFrom replaces the descriptors on every call.
 * ReadColumnDescriptor is static so other readers can parse the same column layout, and it uses
 * the connection's server and protocol version values to decide which optional fields are present.
 */
namespace JalroNia.Oracle.Wire
{
	using JalroNia.Oracle;

    internal class SessionAttributeMessage : ProtocolMessage
    {
        internal const string Revision = "$Revision:   1.23.2.0  $";

        private string objectName;

        private ConnectionContext context;

        private short cursorId;

        private RowDescriptor descriptors;

        /// <summary>
        /// Stays -1 until a reply has been read.
        /// </summary>
        private int columnCount = -1;

        internal SessionAttributeMessage(ConnectionContext connection, short cursor) : base(98)
        {
            cursorId = cursor;
            context = connection;
            objectName = "";
        }

        public SessionAttributeMessage(string name, ConnectionContext connection) : base(98)
        {
            context = connection;
            cursorId = 0;
            objectName = name;
        }

        internal RowDescriptor GetDescriptors()
        {
            return descriptors;
        }

        internal override void WriteTo(PacketWriter writer)
        {
            byte[] bytes = writer.GetEncoding().GetBytes(objectName);
            writer.WriteByte(7);
            writer.WriteCompactInt16(cursorId);
            // The name length counts bytes in byte-length mode and characters otherwise. An empty
            // name writes no body in length-prefixed mode.
            writer.WriteBoolean(bytes.Length > 0);
            if (context.UseByteLengths())
            {
                writer.WriteCompactInt32(bytes.Length);
            }
            else
            {
                writer.WriteCompactInt32(objectName.Length);
            }
            writer.WriteCompactUInt32((uint) 2);
            writer.WriteBoolean(true);
            writer.WriteBoolean(true);
            if (context.UseByteLengths())
            {
                writer.WriteAllBytes(bytes);
            }
            else
            {
                if (bytes.Length > 0)
                {
                    writer.WriteLengthPrefixedBytes(bytes);
                }
            }
        }

        /// <summary>
        /// GetDescriptors returns null until this has run, and afterwards holds only the latest
        /// reply's columns.
        /// </summary>
        internal override void ReadFrom(PacketReader reader)
        {
            columnCount = reader.ReadInt16();
            descriptors = new RowDescriptor(columnCount);
            for (int i = 0; i < columnCount; i++)
            {
                ColumnDescriptor inner = ReadColumnDescriptor(context, reader);
                descriptors.Columns[i] = inner;
            }
        }

        /// <summary>
        /// Fields must be read in this exact order, and every ignored field is still read, so that
        /// the reader stays aligned for the next column.
        /// </summary>
        internal static ColumnDescriptor ReadColumnDescriptor(ConnectionContext connection, PacketReader reader)
        {
            byte dataType = reader.ReadByte();
            reader.ReadByte();
            byte precision = reader.ReadByte();
            short scale;
            // Types 2, 180, 181, 183 and 231 carry a two-byte scale. Every other type carries a
            // one-byte scale that is widened to short.
            switch (dataType)
            {
                case 2:
                case 180:
                case 231:
                case 181:
                case 183:
                    scale = reader.ReadInt16();
                    break;
                default:
                    scale = (short) reader.ReadByte();
                    break;
            }
            int maxLength = reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.SkipBytesField();
            reader.ReadInt16();
            int charsetId = reader.ReadInt16();
            int charsetForm = reader.ReadByte();
            // When the server value is at least 900000, an extra Int32 sits before the nullable
            // flag.
            if (connection.GetServerVersion() >= 900000)
            {
                reader.ReadInt32();
            }
            byte nullableFlag = reader.ReadByte();
            reader.ReadByte();
            byte[] nameBytes = reader.ReadBytesField();
            // The column name is decoded by the connection from the raw bytes with the reader's
            // encoding. Any nonzero nullable flag counts as nullable.
            string name = connection.DecodeIdentifier(reader.get_Encoding(), nameBytes);
            reader.SkipBytesField();
            reader.SkipBytesField();
            bool nullable = (nullableFlag > 0);
            // A server value of at least 1000000 adds one trailing Int32. A protocol above 8
            // together with a server value of at least 1120000 adds another.
            if (connection.GetServerVersion() >= 1000000)
            {
                reader.ReadInt32();
            }
            if (connection.GetProtocolVersion() > 8 && connection.GetServerVersion() >= 1120000)
            {
                reader.ReadInt32();
            }
            return new ColumnDescriptor(connection, dataType, name, maxLength, precision, scale, nullable, charsetId, charsetForm);
        }
    }

    /// <summary>
    /// Sends a compact Int16 kind followed by a compact Int32 value under message id 5. Both are 0
    /// unless set beforehand.
    /// </summary>
    internal class ResultRequest : ProtocolMessage 
    {
        internal ResultRequest() : base(5)
        {
        }

        private short kind;

        private int value;

        internal override void WriteTo(PacketWriter writer)
        {
            writer.WriteCompactInt16(this.kind);
            writer.WriteCompactInt32(this.value);
        }

        internal int GetValue()
        {
            return value;
        }

        internal void SetValue(int newValue)
        {
            value = newValue;
        }

        internal short GetKind()
        {
            return kind;
        }

        internal void SetKind(short newKind)
        {
            kind = newKind;
        }

    }

}
