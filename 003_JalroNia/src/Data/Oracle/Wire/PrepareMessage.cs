/*
 * Builds a parse request carrying the option bits, SQL text, a row limit block, version-dependent
 * padding, prefetch and row counts, and bind entries. ReadFrom takes the cursor id from the reply
 * and skips the rest of the reply's fields. Callers set options and text, and run RefreshBindTable
 * when option 8 is on, before WriteTo. The cursor id read from one reply can then be reused on
 * later writes of the same message.
 */
namespace JalroNia.Oracle.Wire
{
	using JalroNia.Oracle;

    internal sealed class PrepareMessage : ProtocolMessage
    {
        #region Variables
        internal const string Revision = "$Revision:   1.10.2.0  $";

        private const int IndexType = 0;

        private const int IndexSize = 1;

        private const int IndexCharset = 2;

        private const int IndexCharSize = 3;

        private const int IndexArraySize = 4;

        private const int IndexCount = 5;

        internal const int OptionSql = 1;

        internal const int OptionBindInfo = 8;

        internal const int OptionDescribe = 16;

        internal const int OptionBatch = 32;

        internal const int OptionNoCache = 64;

        internal const int OptionScrollable = 128;

        internal const int OptionPersist = 256;

        internal const int OptionRowid = 512;

        internal const int OptionNoWait = 1024;

        internal const int OptionNoDescribe = 8192;

        internal const int OptionDeferred = 32768;

        internal const int OptionDefault = 32801;

        private int options = 32801;

        private string sqlText = string.Empty;

        private int prefetchRows = 1;

        private short cursorId;

        private int rowCount;

        private int[] resultValues;

        private int[,] bindTable;

        /// <summary>
        /// One of these two fixed byte blocks is sent right after the SQL length. Which one depends
        /// on whether option 32768 (OptionDeferred) is set.
        /// </summary>
        private readonly byte[] longRowLimit = new byte[]
        {1, 1, 13, 0, 0, 0, 0, 4, 127, 255, 255, 255};

        private readonly byte[] shortRowLimit = new byte[]
        {1, 1, 13, 0, 0, 0, 0, 2, 127, 248};

        private ConnectionContext context;

        #endregion
        internal PrepareMessage(ConnectionContext connection) : base(94)
        {
            context = connection;
        }

        internal override void WriteTo(PacketWriter writer)
        {
            bool flag = context.UseByteLengths();
            // Bind entries go out only with option 8 (OptionBindInfo), and bindTable must already
            // be built, because its row count is read here.
            int num = (options & 8) != 0 ? bindTable.GetLength(0) : 0;
            writer.WriteCompactInt32(options);
            writer.WriteCompactInt16(cursorId);
            string text;
            byte[] bytes;
            // SQL text goes out only with option 1. The length counts bytes in byte-length mode
            // and characters otherwise.
            if ((options & 1) != 0)
            {
                text = sqlText;
                bytes = writer.GetEncoding().GetBytes(text);
            }
            else
            {
                text = string.Empty;
                bytes = null;
            }
            writer.WriteBoolean(text.Length > 0);
            if (flag)
            {
                writer.WriteCompactInt32((bytes != null) ? (bytes.Length) : 0);
            }
            else
            {
                writer.WriteCompactInt32(text.Length);
            }
            if ((options & 32768) != 0)
            {
                writer.WriteBytes(longRowLimit, 0, longRowLimit.Length);
            }
            else
            {
                writer.WriteBytes(shortRowLimit, 0, shortRowLimit.Length);
            }
            writer.WriteBoolean(num > 0);
            writer.WriteCompactInt32(num);
            // Padding depends on the protocol and server version values. Protocol 11 sends 10
            // bytes, or 15 when the server value is at least 1100000. Protocol 10 sends 15, 10 or
            // 7 bytes, depending on whether the server value is at least 1100000, at least
            // 1020000, or lower. Any other protocol sends 10, 7 or 5 bytes, depending on whether
            // the server value is at least 1020000, at least 900000, or lower.
            if (context.GetProtocolVersion() == 11)
            {
                if (context.GetServerVersion() >= 1100000)
                {
                    writer.WriteZeros(9);
                    writer.WriteByte(1);
                    writer.WriteZeros(5);
                }
                else
                {
                    writer.WriteZeros(9);
                    writer.WriteByte(1);
                }
            }
            else if (context.GetProtocolVersion() == 10)
            {
                if (context.GetServerVersion() >= 1100000)
                {
                    writer.WriteZeros(9);
                    writer.WriteByte(1);
                    writer.WriteZeros(5);
                }
                else if (context.GetServerVersion() >= 1020000)
                {
                    writer.WriteZeros(9);
                    writer.WriteByte(1);
                }
                else
                {
                    writer.WriteZeros(7);
                }
            }
            else if (context.GetServerVersion() >= 1020000)
            {
                writer.WriteZeros(9);
                writer.WriteByte(1);
            }
            else if (context.GetServerVersion() >= 900000)
            {
                writer.WriteZeros(7);
            }
            else
            {
                writer.WriteZeros(5);
            }
            // Without option 1, bytes is null and no SQL body is written. In length-prefixed mode
            // an empty SQL string also writes no body.
            if (bytes != null)
            {
                if (flag)
                {
                    writer.WriteAllBytes(bytes);
                }
                else if (bytes.Length > 0)
                {
                    writer.WriteLengthPrefixedBytes(bytes);
                }
            }
            // A 1 when SQL text was included and 0 otherwise, followed by the prefetch count (1 by
            // default) and the row count, each followed by five zero bytes.
            writer.WriteCompactInt32(((options & 1) != 0) ? 1 : 0);
            writer.WriteCompactInt32(prefetchRows);
            writer.WriteZeros(5);
            writer.WriteCompactInt32(rowCount);
            writer.WriteZeros(5);
            // Same order as the execute message's bind entries, but the middle zeros are written
            // as three raw bytes. When the server value is at least 900000, the extra trailer is
            // one zero byte rather than a compact Int32.
            for (int i = 0; i < num; i++)
            {
                writer.WriteByte((byte)bindTable[i, 0]);
                if (bindTable[i, 4] == 0)
                {
                    writer.WriteByte(1);
                }
                else
                {
                    writer.WriteByte(67);
                }
                writer.WriteByte(0);
                writer.WriteByte(0);
                writer.WriteCompactInt32(bindTable[i, 1]);
                writer.WriteCompactInt32(bindTable[i, 4]);
                writer.WriteZeros(3);
                writer.WriteCompactInt16((short) bindTable[i, 2]);
                writer.WriteByte((byte) bindTable[i, 3]);
                if (context.GetServerVersion() >= 900000)
                {
                    writer.WriteByte(0);
                }
            }
        }

        /// <summary>
        /// The reply must hold at least three result values, since the third one becomes the cursor
        /// id. resultValues is reallocated only when the count differs from the last reply.
        /// </summary>
        internal override void ReadFrom(PacketReader reader)
        {
            int num = reader.ReadInt16();
            if (resultValues == null || num != resultValues.Length)
            {
                resultValues = new int[num];
            }
            for (int i = 0; i < num; i++)
            {
                resultValues[i] = reader.ReadInt32();
            }
            cursorId = (short) resultValues[2];
            // What follows is skipped: a block whose size is an Int16, then a counted list in
            // which each entry has two optional chunked fields and an Int16.
            int num2 = reader.ReadInt16();
            if (num2 > 0)
            {
                reader.Skip(num2);
            }
            int num3 = reader.ReadInt16();
            for (int i = 0; i < num3; i++)
            {
                num2 = reader.ReadInt16();
                if (num2 != 0)
                {
                    reader.SkipChunked();
                }
                num2 = reader.ReadInt16();
                if (num2 != 0)
                {
                    reader.SkipChunked();
                }
                reader.ReadInt16();
            }
            // Only when the server value is at least 1020000 does the reply end with one more
            // length-prefixed block, which is also skipped.
            if (context.GetServerVersion() >= 1020000)
            {
                num3 = reader.ReadInt32();
                if (num3 != 0)
                {
                    reader.Skip(num3);
                }
            }
        }

        internal string GetSqlText()
        {
            return sqlText;
        }

        internal void SetSqlText(string value)
        {
            sqlText = value;
        }

        internal int GetOptions()
        {
            return options;
        }

        internal void SetOptions(int value)
        {
            options = value;
        }

        internal int GetPrefetchRows()
        {
            return prefetchRows;
        }

        internal void SetPrefetchRows(int value)
        {
            prefetchRows = value;
        }

        internal int GetRowCount()
        {
            return rowCount;
        }

        internal void SetRowCount(int value)
        {
            rowCount = value;
        }

        internal short GetCursorId()
        {
            return cursorId;
        }

        internal void SetCursorId(short value)
        {
            cursorId = value;
        }

        /// <summary>
        /// Returns true when the table was rebuilt or any cell changed. typesChanged is set only on
        /// a rebuild or when the wire type in column 0 differs. A different parameter count always
        /// rebuilds, because rows are matched to parameters by index.
        /// </summary>
        internal bool RefreshBindTable(ParameterBatch batch, bool reuse, out bool typesChanged)
        {
            bool result = false;
            typesChanged = false;
            if (bindTable == null || bindTable.GetLength(0) != batch.get_Count())
            {
                bindTable = new int[batch.get_Count(), 5];
                reuse = false;
            }
            if (!reuse)
            {
                result = true;
                typesChanged = true;
                for (int i = 0; i < batch.get_Count(); i++)
                {
                    ParameterBinder binder = batch.GetParameter(i);
                    bindTable[i, 0] = binder.get_WireType();
                    bindTable[i, 1] = binder.get_ElementSize();
                    bindTable[i, 2] = binder.get_CharsetId();
                    bindTable[i, 3] = binder.get_MaxCharSize();
                    bindTable[i, 4] = binder.get_MaxArraySize();
                }
            }
            else
            {
                for (int j = 0; j < batch.get_Count(); j++)
                {
                    ParameterBinder binder = batch.GetParameter(j);
                    binder.get_WireType();
                    if (UpdateBindEntry(j, 0, binder.get_WireType()))
                    {
                        typesChanged = true;
                        result = true;
                    }
                    if (UpdateBindEntry(j, 1, binder.get_ElementSize()))
                    {
                        result = true;
                    }
                    if (UpdateBindEntry(j, 2, binder.get_CharsetId()))
                    {
                        result = true;
                    }
                    if (UpdateBindEntry(j, 3, binder.get_MaxCharSize()))
                    {
                        result = true;
                    }
                    if (UpdateBindEntry(j, 4, binder.get_MaxArraySize()))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        private bool UpdateBindEntry(int row, int column, int value)
        {
            int num = bindTable[row, column];
            if (num != value)
            {
                bindTable[row, column] = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any bit of the argument is set. For example, HasOption(OptionSql |
        /// OptionBatch) is true when either bit is on.
        /// </summary>
        internal bool HasOption(int option)
        {
            return (options & option) != 0;
        }
    }
}
