/*
 * Builds an execute request from SQL text, option bits, a cursor id, a column definition table and
 * a parameter bind table, and reads back a list of Int32 result values. Callers fill the message
 * through the setters, AllocateColumns/SetColumn and RefreshBindTable before WriteTo. WriteTo
 * sends a header of presence flags and counts, then the bodies in the same order. ReadFrom resizes
 * resultValues to what the server returned, and that length goes into the header of the next
 * write.
 */
namespace JalroNia.Oracle.Wire
{
	using JalroNia.Oracle;


	internal sealed class ExecuteMessage : ProtocolMessage
	{
		internal ExecuteMessage(ConnectionContext connection) : base(71)
		{
			context = connection;
			// executeValues always has 7 entries. Entry 1 doubles as the bind count exposed by
			// GetBindCount/SetBindCount, and entries 0 and 1 start at 1.
			executeValues = new int[7];
			executeValues[0] = 1;
			executeValues[1] = 1;
			resultValues = new int[2];
		}

		internal override void WriteTo(PacketWriter writer)
		{
			// Column definitions are sent only when option 16 (OptionDescribe) is set, and bind
			// entries only when option 8 (OptionBindInfo) is set. With option 8, RefreshBindTable
			// must have run first, because the row count is read from bindTable.
			int defineCount = (options & 0x10) != 0 ? columnCount : 0;
			int bindCount = (options & 8) != 0 ? bindTable.GetLength(0) : 0;
			writer.WriteCompactInt32(options);
			writer.WriteCompactInt16(cursorId);
			string text;
			byte[] bytes;
			// SQL text goes out only with option 1 (OptionSql). Otherwise the header reports an
			// empty text and no bytes follow.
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
			// The SQL length counts encoded bytes in byte-length mode and characters otherwise,
			// matching how the body is written below.
			if (context.UseByteLengths())
			{
				writer.WriteCompactInt32((bytes != null) ? (bytes.Length) : 0);
			}
			else
			{
				writer.WriteCompactInt32(text.Length);
			}
			writer.WriteBoolean(extraText.Length > 0);
			writer.WriteCompactInt32(extraText.Length);
			writer.WriteBoolean(executeValues.Length > 0);
			writer.WriteCompactInt32(executeValues.Length);
			writer.WriteBoolean(resultValues.Length > 0);
			writer.WriteCompactInt32(resultValues.Length);
			writer.WriteBoolean(false);
			writer.WriteBoolean(defineCount > 0);
			writer.WriteCompactInt32(defineCount);
			writer.WriteBoolean(bindCount > 0);
			writer.WriteCompactInt32(bindCount);
			if (context.UseByteLengths())
			{
				if (bytes != null)
				{
					writer.WriteAllBytes(bytes);
				}
			}
			else if (bytes != null && bytes.Length > 0)
			{
				writer.WriteLengthPrefixedBytes(bytes);
			}
			// extraText is always written, even when empty, after the SQL body.
			writer.WriteString(extraText);
			int index = 0;
			while (index < executeValues.Length)
			{
				writer.WriteCompactInt32(executeValues[index]);
				index++;
			}
			// Each column definition sends type, a 1, precision, scale, length, two zeros, then a
			// charset part that depends on the type.
			for (int i = 0; i < defineCount; i++)
			{
				writer.WriteByte((byte)columnTypes[i]);
				writer.WriteByte(1);
				writer.WriteByte((byte)columnPrecisions[i]);
				writer.WriteByte((byte)columnScales[i]);
				writer.WriteCompactInt32(columnLengths[i]);
				writer.WriteCompactInt32(0);
				writer.WriteCompactInt32(0);
				// Type 109 sends a fixed 16-byte identifier, a 1 and the charset, ending with a 0
				// byte. Other types send 0, 0, the charset and the charset form. The casts keep
				// only the low bits, so precision 300 goes out as byte 44.
				if (columnTypes[i] == 109)
				{
					byte[] typeInfo = new byte[16];
					typeInfo[13] = 2;
					typeInfo[14] = 1;
					byte[] typeId = typeInfo;
					writer.WriteCompactInt32(16);
					writer.WriteLengthPrefixedBytes(typeId);
					writer.WriteCompactInt16(1);
					writer.WriteCompactInt16((short) columnCharsets[i]);
					writer.WriteByte(0);
				}
				else
				{
					writer.WriteByte(0);
					writer.WriteCompactInt16(0);
					writer.WriteCompactInt16((short) columnCharsets[i]);
					writer.WriteByte((byte) columnCharsetForms[i]);
				}
				// When the server version value is at least 900000, each definition and each bind
				// entry gets one more compact zero.
				if (context.GetServerVersion() >= 900000)
				{
					writer.WriteCompactInt32(0);
				}
			}
			for (int j = 0; j < bindCount; j++)
			{
				writer.WriteByte((byte)bindTable[j, 0]);
				// The second byte of a bind entry depends only on whether the entry's max array
				// size is zero.
				if (bindTable[j, 4] == 0)
				{
					writer.WriteByte(1);
				}
				else
				{
					writer.WriteByte(67);
				}
				writer.WriteByte(0);
				writer.WriteByte(0);
				writer.WriteCompactInt32(bindTable[j, 1]);
				writer.WriteCompactInt32(bindTable[j, 4]);
				writer.WriteCompactInt32(0);
				writer.WriteByte(0);
				writer.WriteCompactInt16(0);
				writer.WriteCompactInt16((short)bindTable[j, 2]);
				writer.WriteByte((byte)bindTable[j, 3]);
				if (context.GetServerVersion() >= 900000)
				{
					writer.WriteCompactInt32(0);
				}
			}
		}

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

		internal int GetBindCount()
		{
			return executeValues[1];
		}

		internal void SetBindCount(int value)
		{
			executeValues[1] = value;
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
		/// Returns true when the table was rebuilt or any cell changed. typesChanged is set only by
		/// a rebuild or a change in column 0, the wire type. A different parameter count forces a
		/// full rebuild even when reuse is requested, since rows are matched to parameters by
		/// index.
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

		/// <summary>
		/// Writes the new value only when it differs and reports whether it did, so callers can
		/// tell if anything needs resending.
		/// </summary>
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
		/// The arrays are reallocated only when the count changes. With the same count, the old
		/// values stay until SetColumn overwrites them.
		/// </summary>
		internal void AllocateColumns(int count)
		{
			if (count != columnCount)
			{
				columnCount = count;
				columnTypes = new int[count];
				columnPrecisions = new int[count];
				columnScales = new int[count];
				columnLengths = new int[count];
				columnCharsets = new int[count];
				columnCharsetForms = new int[count];
			}
		}

		/// <summary>
		/// i is 1-based: SetColumn(1, ...) fills index 0. Calling it with i = 0 or i &gt;
		/// columnCount throws IndexOutOfRangeException.
		/// </summary>
		internal void SetColumn(int i, int type, int precision, int scale, int length, int charset, int charsetForm)
		{
			columnTypes[i - 1] = type;
			columnPrecisions[i - 1] = precision;
			columnScales[i - 1] = scale;
			columnLengths[i - 1] = length;
			columnCharsets[i - 1] = charset;
			columnCharsetForms[i - 1] = charsetForm;
		}

		/// <summary>
		/// Charset and charset form are both set to 0.
		/// </summary>
		internal void SetColumnBasic(int i, int type, int precision, int scale, int length)
		{
			SetColumn(i, type, precision, scale, length, 0, 0);
		}


		#region Variables

		internal const string Revision = "$Revision:   1.18.5.0  $";

		private short cursorId;

        private int[] executeValues;

        private int[] resultValues;

        private int[] columnTypes;

        private int[] columnPrecisions;

        private int[] columnScales;

        private int[] columnLengths;

        private int[] columnCharsets;

        private int[] columnCharsetForms;

        private int[,] bindTable;

        private int columnCount;

        /// <summary>
        /// 32801 is OptionDeferred | OptionBatch | OptionSql (32768 + 32 + 1).
        /// </summary>
        private int options = 32801;

        private string sqlText = string.Empty;

        private string extraText = string.Empty;

        internal const int OptionSql = 1;

        internal const int OptionBindInfo = 8;

        internal const int OptionDescribe = 16;

        internal const int OptionBatch = 32;

        internal const int OptionNoCache = 64;

        internal const int OptionScrollable = 128;

        internal const int OptionPersist = 256;

        internal const int OptionRowid = 512;

        internal const int OptionNoWait = 1024;

        internal const int OptionDeferred = 32768;

        internal const int OptionDefault = 32801;

        private const int IndexType = 0;

        private const int IndexSize = 1;

        private const int IndexCharset = 2;

        private const int IndexCharSize = 3;

        /// <summary>
        /// Indexes of the five columns in each bindTable row, in the order RefreshBindTable fills
        /// them.
        /// </summary>
        private const int IndexArraySize = 4;

        private const int IndexCount = 5;

        private ConnectionContext context;

		#endregion
	}
}
