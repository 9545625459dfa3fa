/*
 * Static helpers for a data-access layer: they coerce loosely typed values to bool, int or string,
 * build an empty read-only-column schema table, open TCP connections, format bytes as hex, scan
 * strings and byte arrays, and classify a data reader by its type name. EncryptText and
 * DecryptText form a pair that round-trips a string through a byte-pair mixing routine and
 * NumberParser's hex conversion. The only shared state is the HexDigits table read by the hex
 * formatters, so no call order is needed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Data.Common;

namespace MiviTra.Common {
	internal static class SharedHelpers {
		internal const string RevisionTag = "$Revision:   1.20.1.0  $";
		/// <summary>
		/// Matches the extra provider column that CreateSchemaTable adds after the standard schema
		/// columns.
		/// </summary>
		internal const string CharacterSetColumnName = "CharacterSetName";
		/// <summary>
		/// A null value is not a string, so it takes the IConvertible branch, and the call on null
		/// throws a NullReferenceException that is not caught.
		/// </summary>
		internal static bool ParseBoolean(object value) {
			if (!(value is string)) {
				try {
					return ((IConvertible)value).ToBoolean(null);
				}
				catch (InvalidCastException) {
					// Only InvalidCastException, from a type without IConvertible, is turned into
					// the argument exception; a FormatException from the conversion passes
					// through.
					throw ExceptionFactory.CreateArgument();
				}
			} else {
				string text = (string)value;
				// Accepts true/yes/false/no in any case, so "YES" gives true before any trimming
				// is done.
				if (StringComparer.InvariantCultureIgnoreCase.Equals(text, "true") || StringComparer.InvariantCultureIgnoreCase.Equals(text, "yes")) return true;
				else if (StringComparer.InvariantCultureIgnoreCase.Equals(text, "false") || StringComparer.InvariantCultureIgnoreCase.Equals(text, "no")) return false;
				else {
					// Retries after trimming, so " no " gives false; anything else goes to
					// bool.Parse, which throws FormatException for input such as "1".
					string trimmed = text.Trim();
					if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "true") || StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "yes")) return true;
					else if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "false") || StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "no")) return false;
					else return bool.Parse(text);
				}
			}
		}
		internal static int ToInt322(object value) {
			try {
				// A null provider means strings are parsed with the current culture, so "12" gives
				// 12; an out-of-range value throws an OverflowException that is not caught.
				return ((IConvertible)value).ToInt32(null);
			}
			catch (InvalidCastException) {
				throw ExceptionFactory.CreateArgument();
			}
		}
		internal static string ConvertToText(object value) {
			try {
				return ((IConvertible)value).ToString(null);
			}
			catch (InvalidCastException) {
				throw ExceptionFactory.CreateArgument();
			}
		}
		/// <summary>
		/// Builds seventeen columns in a fixed order; callers fill rows by these names, and
		/// capacity only presizes the row storage.
		/// </summary>
		internal static DataTable CreateSchemaTable(int capacity) {
			DataTable dataTable = new DataTable("SchemaTable");
			dataTable.Locale = CultureInfo.InvariantCulture;
			dataTable.MinimumCapacity = capacity;
			DataColumn dataColumn = new DataColumn(SchemaTableColumn.ColumnName, typeof(string));
			DataColumn dataColumn2 = new DataColumn(SchemaTableColumn.ColumnOrdinal, typeof(int));
			DataColumn dataColumn3 = new DataColumn(SchemaTableColumn.ColumnSize, typeof(int));
			DataColumn dataColumn4 = new DataColumn(SchemaTableColumn.NumericPrecision, typeof(short));
			DataColumn dataColumn5 = new DataColumn(SchemaTableColumn.NumericScale, typeof(short));
			DataColumn dataColumn6 = new DataColumn(SchemaTableColumn.DataType, typeof(Type));
			DataColumn dataColumn7 = new DataColumn(SchemaTableColumn.ProviderType, typeof(int));
			DataColumn dataColumn8 = new DataColumn(SchemaTableColumn.IsLong, typeof(bool));
			DataColumn dataColumn9 = new DataColumn(SchemaTableColumn.AllowDBNull, typeof(bool));
			DataColumn dataColumn10 = new DataColumn(SchemaTableColumn.IsAliased, typeof(bool));
			DataColumn dataColumn11 = new DataColumn(SchemaTableColumn.IsExpression, typeof(bool));
			DataColumn dataColumn12 = new DataColumn(SchemaTableColumn.IsKey, typeof(bool));
			DataColumn dataColumn13 = new DataColumn(SchemaTableColumn.IsUnique, typeof(bool));
			DataColumn dataColumn14 = new DataColumn(SchemaTableColumn.BaseSchemaName, typeof(string));
			DataColumn dataColumn15 = new DataColumn(SchemaTableColumn.BaseTableName, typeof(string));
			DataColumn dataColumn16 = new DataColumn(SchemaTableColumn.BaseColumnName, typeof(string));
			DataColumn dataColumn17 = new DataColumn("CharacterSetName", typeof(string));
			// Only CharacterSetName, ColumnOrdinal and IsLong get defaults; the other columns
			// default to DBNull.
			dataColumn17.DefaultValue = DBNull.Value;
			dataColumn2.DefaultValue = 0;
			dataColumn8.DefaultValue = false;
			DataColumnCollection columns = dataTable.Columns;
			columns.Add(dataColumn);
			columns.Add(dataColumn2);
			columns.Add(dataColumn3);
			columns.Add(dataColumn4);
			columns.Add(dataColumn5);
			columns.Add(dataColumn6);
			columns.Add(dataColumn7);
			columns.Add(dataColumn8);
			columns.Add(dataColumn9);
			columns.Add(dataColumn10);
			columns.Add(dataColumn11);
			columns.Add(dataColumn12);
			columns.Add(dataColumn13);
			columns.Add(dataColumn14);
			columns.Add(dataColumn15);
			columns.Add(dataColumn16);
			columns.Add(dataColumn17);
			// ReadOnly stops later edits but not values set before a row is added, so each row
			// must be filled completely before Rows.Add.
			for (int i = 0; i < columns.Count; i++) columns[i].ReadOnly = true;
			return dataTable;
		}
		internal static TcpClient ConnectTcp(string host, int port) {
			System.Net.IPAddress ipaddress = null;
			// A literal address gets a client of its own address family, so IPv6 literals connect;
			// any other text is resolved as a host name by the TcpClient constructor.
			if (System.Net.IPAddress.TryParse(host, out ipaddress)) {
				TcpClient tcpClient = new TcpClient(ipaddress.AddressFamily);
				tcpClient.Connect(ipaddress, port);
				return tcpClient;
			} else return new TcpClient(host, port);
		}
		internal static Delegate FindCommandBuilderHandler(MulticastDelegate handlers) {
			if (handlers != null) {
				Delegate[] invocationList = handlers.GetInvocationList();
				// Returns the first handler whose target is a DbCommandBuilder; static handlers
				// have a null Target and are skipped, and null comes back when none match.
				for (int i = 0; i < invocationList.Length; i++) if (invocationList[i].Target is DbCommandBuilder) return invocationList[i];
			}
			return null;
		}
		/// <summary>
		/// Reads bytes from index zero, high nibble first, so {0x1F, 0xA0} with count 2 gives
		/// "1FA0".
		/// </summary>
		internal static string BytesToHex(byte[] bytes, int count) {
			StringBuilder stringBuilder = new StringBuilder(count * 2);
			for (int i = 0; i < count; i++) {
				stringBuilder.Append(HexDigits[bytes[i] >> 4 & 15]);
				stringBuilder.Append(HexDigits[bytes[i] & 15]);
			}
			return stringBuilder.ToString();
		}
		internal static string BytesToHexRange(byte[] bytes, int offset, int count, bool separate) {
			int end = offset + count;
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = offset; i < end; i++) {
				stringBuilder.Append(HexDigits[bytes[i] >> 4 & 15]);
				stringBuilder.Append(HexDigits[bytes[i] & 15]);
				// The separator is added after every byte, including the last, so {0xAB, 0x01}
				// gives "AB 01 ".
				if (separate) stringBuilder.Append(" ");
			}
			return stringBuilder.ToString();
		}
		internal static string ByteToHex(byte value) {
			char[] array = new char[2];
			array[0] = HexDigits[value >> 4 & 15];
			array[1] = HexDigits[value & 15];
			char[] array2 = array;
			return new string(array2);
		}
		internal static int IndexOfFirstNonWhitespace(string text) {
			// Returns -1 for an empty or all-whitespace string.
			for (int i = 0; i < text.Length; i++) if (!char.IsWhiteSpace(text[i])) return i;
			return -1;
		}
		internal static char FirstNonWhitespaceChar(string text) {
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (!char.IsWhiteSpace(c)) return c;
			}
			// Also returned for an empty or all-whitespace string.
			return '\0';
		}
		/// <summary>
		/// Only the first patternLength entries of pattern are compared; a start past the buffer's
		/// end gives -1.
		/// </summary>
		internal static int IndexOfBytes(byte[] buffer, int start, byte[] pattern, int patternLength) {
			if (patternLength <= 0) return -1;
			for (int i = start; i < buffer.Length; i++) if (buffer[i] == pattern[0]) {
				bool flag = true;
				int j = 1;
				while (flag && j < patternLength) if (i + j < buffer.Length && buffer[i + j] == pattern[j]) j++;
				else flag = false;
				if (flag) return i;
			}
			return -1;
		}
		internal static ReaderSchema GetReaderKind(IDataReader reader) {
			// Matches on ToString, which yields the full type name for classes that don't override
			// it; several names share one kind, and unknown readers get const_0.
			switch (reader.ToString()) {
				case "JalroNia.Data.Common.CsvDataReader":
					return ReaderSchema.const_1;
				case "JalroNia.Oracle.OracleDataReader":
				case "JalroNia.Oracle.OracleSynchronizedDataReader":
					return ReaderSchema.const_3;
				case "JalroNia.DB2.DB2DataReader":
					return ReaderSchema.const_2;
				case "JalroNia.Sybase.SybaseDataReader":
					return ReaderSchema.const_5;
				case "JalroNia.SQLServer.SQLServerDataReader":
					return ReaderSchema.const_4;
				case "IBM.Data.DB2.DB2DataReader":
					return ReaderSchema.const_14;
				case "System.Data.SqlClient.SqlDataReader":
					return ReaderSchema.const_9;
				case "Oracle.DataAccess.OracleDataReader":
				case "Oracle.DataAccess.Client.OracleDataReader":
					return ReaderSchema.const_13;
				case "CoreLab.Oracle.OracleDataReader":
				case "CoreLab.Data.Oracle.OracleDataReader":
				case "Devart.Data.Oracle.OracleDataReader":
				case "Devart.Data.Oracle.OracleArrayDataReader":
					return ReaderSchema.const_12;
				case "Sybase.AdoNet2.AseClient.AseDataReader":
					return ReaderSchema.const_15;
				case "System.Data.OdbcDataReader":
					return ReaderSchema.const_11;
				case "System.Data.OleDbDataReader":
					return ReaderSchema.const_10;
				case "System.Data.OracleClient.OracleDataReader":
					return ReaderSchema.const_8;
				case "Pervasive.Data.SqlClient.PsqlDataReader":
					return ReaderSchema.const_7;
				case "JalroNia.Shadow.ShadowDataReader":
					return ReaderSchema.const_6;
				default:
					return ReaderSchema.const_0;
			}
		}
		internal static string EncryptText(string text) {
			// UTF-16 gives two bytes per char, and the bytes are mixed in place before being
			// returned as hex.
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			int length = bytes.Length;
			byte delta = 158;
			byte[] key = new byte[16];
			if (length == 1) bytes[0] = (byte)(bytes[0] ^ key[0]);
			else {
				// Each adjacent pair is mixed on its own through 32 rounds, each half changed
				// using the other half and the running sum.
				for (int i = 0; i < length; i += 2) {
					byte sum = 0;
					for (int j = 0; j < 32; j++) {
						sum += delta;
						// Taken only when the last byte has no partner, which makes it mix with
						// itself.
						if (i + 1 == length) {
							bytes[i] += (byte)((byte)((bytes[i] << 4) + key[0]) ^ bytes[i] + ((int)sum ^ (int)bytes[i] >> 5) + key[1]);
							bytes[i] += (byte)((byte)((bytes[i] << 4) + key[2]) ^ bytes[i] + (int)sum ^ (bytes[i] >> 5) + key[3]);
						} else {
							bytes[i] += (byte)((byte)((bytes[i + 1] << 4) + key[0]) ^ bytes[i + 1] + (int)sum ^ (bytes[i + 1] >> 5) + key[1]);
							bytes[i + 1] += (byte)((byte)((bytes[i] << 4) + key[2]) ^ bytes[i] + (int)sum ^ (bytes[i] >> 5) + key[3]);
						}
					}
				}
			}
			return NumberParser.ToHexString(bytes, 0, bytes.Length);
		}
		internal static string DecryptText(string text) {
			// Reverses EncryptText by parsing the hex back into bytes and undoing the rounds.
			byte[] data = NumberParser.ParseHexBytes(text.ToCharArray(), 0, text.ToCharArray().Length);
			int length = data.Length;
			byte delta = 158;
			byte[] key = new byte[16];
			if (length == 1) data[0] = (byte)(data[0] ^ key[0]);
			else {
				// Starts at the last even index, so length 6 starts at 4, and steps back pair by
				// pair.
				for (int i = (length - 1) / 2 * 2; i >= 0; i -= 2) {
					// Shifting by five is 32 additions of delta truncated to a byte, which equals
					// the sum EncryptText ends with; each round undoes the two steps in reverse
					// order and then steps the sum back.
					byte sum = (byte)(delta << 5);
					for (int j = 0; j < 32; j++) {
						if (i + 1 == length) {
							data[i] -= (byte)((byte)((data[i] << 4) + key[2]) ^ data[i] + (int)sum ^ (data[i] >> 5) + key[3]);
							data[i] -= (byte)((byte)((data[i] << 4) + key[0]) ^ data[i] + (int)sum ^ (data[i] >> 5) + key[1]);
						} else {
							data[i + 1] -= (byte)((byte)((data[i] << 4) + key[2]) ^ data[i] + (int)sum ^ (data[i] >> 5) + key[3]);
							data[i] -= (byte)((byte)((data[i + 1] << 4) + key[0]) ^ data[i + 1] + (int)sum ^ (data[i + 1] >> 5) + key[1]);
						}
						sum -= delta;
					}
				}
			}
			return Encoding.Unicode.GetString(data);
		}
		internal static string CombinePaths(params string[] parts) {
			// A null array gives null, but an empty array throws on parts[0].
			if (parts == null) return null;
			string text = parts[0];
			// Path.Combine discards earlier parts when a later part is rooted, so ("a", "/b")
			// gives "/b".
			for (int i = 1; i < parts.Length; i++) text = Path.Combine(text, parts[i]);
			return text;
		}
		/// <summary>
		/// Indexed by a nibble from 0 to 15, so hex output is uppercase; as a static field it is
		/// set before any method runs.
		/// </summary>
		private static readonly char[] HexDigits = new char[] {
			'0', 
			'1', 
			'2', 
			'3', 
			'4', 
			'5', 
			'6', 
			'7', 
			'8', 
			'9', 
			'A', 
			'B', 
			'C', 
			'D', 
			'E', 
			'F'
		};
	}
}
