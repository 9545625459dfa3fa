/*
 * Static helpers for the data layer. They classify a data reader by its type name and check that
 * two reader kinds can be used together. They also turn a string into hex text and back through a
 * keyed byte mixing, format and search bytes, scan strings for whitespace, open TCP connections,
 * build a read-only schema table and convert loosely typed values. The only state the methods
 * share is the constant HexDigits table, and UnscrambleText reverses what ScrambleText outputs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MiviTra.Common;

namespace Database.Common {
	//
	// Summary:
	//     包含通用静态函数  
	internal static class DataUtilities {

		/// <summary>
		/// Matches the text from reader.ToString() exactly and case-sensitively against known type
		/// names. That text is the full type name unless the type overrides ToString. For example,
		/// System.Data.SqlClient.SqlDataReader gives Code9, and any other string gives Code0.
		/// </summary>
		internal static CommonColumnCode DetectReaderKind(IDataReader reader) {
			string text = reader.ToString();
			CommonColumnCode result;

			if (text == "JalroNia.Data.Common.CsvDataReader") {
				result = CommonColumnCode.Code1;
			} else {
				if (text == "JalroNia.Oracle.OracleDataReader" || text == "JalroNia.Oracle.OracleSynchronizedDataReader") {
					result = CommonColumnCode.Code3;
				} else {
					if (text == "JalroNia.DB2.DB2DataReader") {
						result = CommonColumnCode.Code2;
					} else {
						if (text == "JalroNia.Sybase.SybaseDataReader") {
							result = CommonColumnCode.Code5;
						} else {
							if (text == "JalroNia.SQLServer.SQLServerDataReader") {
								result = CommonColumnCode.Code4;
							} else {
								if (text == "IBM.Data.DB2.DB2DataReader") {
									result = CommonColumnCode.Code14;
								} else {
									if (text == "System.Data.SqlClient.SqlDataReader") {
										result = CommonColumnCode.Code9;
									} else {
										if (text == "Oracle.DataAccess.OracleDataReader" || text == "Oracle.DataAccess.Client.OracleDataReader") {
											result = CommonColumnCode.Code13;
										} else {
											if (text == "CoreLab.Oracle.OracleDataReader" || text == "CoreLab.Data.Oracle.OracleDataReader" || text == "Devart.Data.Oracle.OracleDataReader" || text == "Devart.Data.Oracle.OracleArrayDataReader") {
												result = CommonColumnCode.Code12;
											} else {
												if (text == "Sybase.AdoNet2.AseClient.AseDataReader") {
													result = CommonColumnCode.Code15;
												}else {
													if (text == "System.Data.OdbcDataReader") {
														result = CommonColumnCode.Code11;
													} else {
														if (text == "System.Data.OleDbDataReader") {
															result = CommonColumnCode.Code10;
														} else {
															if (text == "System.Data.OracleClient.OracleDataReader") {
																result = CommonColumnCode.Code8;
															} else {
																if (text == "Pervasive.Data.SqlClient.PsqlDataReader") {
																	result = CommonColumnCode.Code7;
																} else {
																	result = text == "JalroNia.Shadow.ShadowDataReader" ? CommonColumnCode.Code6 : CommonColumnCode.Code0;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Throws unless actual is Code0, Code1, Code16, Code17 or equal to expected. With expected
		/// Code4, an actual Code9 throws, but Code1 (the CSV reader) passes for any expected kind.
		/// </summary>
		internal static void CheckReaderKind(CommonColumnCode expected, CommonColumnCode actual) {
			if (actual != CommonColumnCode.Code0 && actual != CommonColumnCode.Code1 && actual != CommonColumnCode.Code17 && actual != CommonColumnCode.Code16 && actual != expected) {
				throw ExceptionFactory.CreateCrossProviderBulkUnsupported();
			}
		}
		/// <summary>
		/// Mixes the UTF-16 bytes two at a time over 32 rounds using the 16-byte table and a
		/// per-round sum, then returns them through NumberParser.ToHexString. A null string makes
		/// GetBytes throw ArgumentNullException.
		/// </summary>
		internal static string ScrambleText(string text) {
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			int num = bytes.Length;
			byte b = 158;
			byte[] array = new byte[16] /* KEY_PLACEHOLDER */;
			if (num == 1) {
				bytes[0] = (byte)(bytes[0] ^ array[0]);
			} else {
				for (int i = 0; i < num; i += 2) {
					byte b2 = 0;
					for (int j = 0; j < 32; j++) {
						// The sum rises before each round, so round k uses 158 × k mod 256; round
						// 32 uses 5056 mod 256 = 192.
						b2 += b;
						if (i + 1 == num) {
							bytes[i] += (byte)((bytes[i] << 4) + array[0] ^ bytes[i] + (b2 ^ bytes[i] >> 5) + array[1]);
							bytes[i] += (byte)((bytes[i] << 4) + array[2] ^ bytes[i] + b2 ^ (bytes[i] >> 5) + array[3]);
						} else {
							bytes[i] += (byte)((bytes[i + 1] << 4) + array[0] ^ bytes[i + 1] + b2 ^ (bytes[i + 1] >> 5) + array[1]);
							bytes[i + 1] += (byte)((bytes[i] << 4) + array[2] ^ bytes[i] + b2 ^ (bytes[i] >> 5) + array[3]);
						}
					}
				}
			}
			return NumberParser.ToHexString(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Parses the text with NumberParser.ParseHexBytes, undoes each pair's rounds with the same
		/// table, and decodes the result as UTF-16.
		/// </summary>
		internal static string UnscrambleText(string text) {
            char[] array = text.ToCharArray();
            byte[] bytes = NumberParser.ParseHexBytes(array, 0, array.Length);

            int num = bytes.Length;
			byte b = 158;
			byte[] array2 = new byte[16] /* KEY_PLACEHOLDER */;
			if (num == 1) {
				bytes[0] = (byte)(bytes[0] ^ array2[0]);
			} else {
				// Walks the pairs from the last even index back, so 6 bytes give i = 4, 2, 0.
				for (int i = (num - 1) / 2 * 2; i >= 0; i -= 2) {
					// (byte)(158 << 5) is 192, the sum ScrambleText's last round used; it drops by
					// 158 after each round so the sums come back in reverse.
					byte b2 = (byte)(b << 5);
					for (int j = 0; j < 32; j++) {
						if (i + 1 == num) {
							bytes[i] -= (byte)((bytes[i] << 4) + array2[2] ^ bytes[i] + b2 ^ (bytes[i] >> 5) + array2[3]);
							bytes[i] -= (byte)((bytes[i] << 4) + array2[0] ^ bytes[i] + b2 ^ (bytes[i] >> 5) + array2[1]);
						} else {
							// The second byte is undone first, because ScrambleText updated it
							// last, from the already-changed first byte.
							bytes[i + 1] -= (byte)((bytes[i] << 4) + array2[2] ^ bytes[i] + b2 ^ (bytes[i] >> 5) + array2[3]);
							bytes[i] -= (byte)((bytes[i + 1] << 4) + array2[0] ^ bytes[i + 1] + b2 ^ (bytes[i + 1] >> 5) + array2[1]);
						}
						b2 -= b;
					}
				}
			}
			return Encoding.Unicode.GetString(bytes);
		}
		/// <summary>
		/// Returns the first entry in the invocation list whose target is a DbCommandBuilder.
		/// Static-method entries have a null target and never match. A null delegate or no match
		/// gives null.
		/// </summary>
		internal static Delegate FindCommandBuilderHandler(MulticastDelegate multiCastD) {
			if (multiCastD != null) {

				Delegate[] invocationList = multiCastD.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++) {
					Delegate @delegate = invocationList[i];
					if (@delegate.Target is DbCommandBuilder) {
						return @delegate;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Two uppercase digits per byte for the first length bytes: {0x3C, 0x05} gives "3C05",
        /// because 0x3C &gt;&gt; 4 = 3 and 0x3C &amp; 15 = 12, which indexes 'C'.
        /// </summary>
        internal static string ToHex(byte[] data, int length) {
			StringBuilder stringBuilder = new StringBuilder(length * 2);
			for (int i = 0; i < length; i++) {
				stringBuilder.Append(HexDigits[(int)(data[i] >> 4 & 15)]);
				stringBuilder.Append(HexDigits[(int)(data[i] & 15)]);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A space follows every byte when addSeparator is set, the last one included: {0x01, 0xAB}
		/// gives "01 AB ".
		/// </summary>
		internal static string ToHexWithSeparator(byte[] data, int offset, int length, bool addSeparator) {
			int num = offset + length;
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = offset; i < num; i++) {
				stringBuilder.Append(HexDigits[(int)(data[i] >> 4 & 15)]);
				stringBuilder.Append(HexDigits[(int)(data[i] & 15)]);
				if (addSeparator) {
					stringBuilder.Append(" ");
				}
			}
			return stringBuilder.ToString();
		}

        /// <summary>
        /// High nibble first: 255 gives "FF" and 10 gives "0A".
        /// </summary>
        internal static string ByteToHex(byte value) {
			char[] array = new char[]{
					HexDigits[(int)(value >> 4 & 15)],
					HexDigits[(int)(value & 15)]
				};
			return new string(array);
		}

        /// <summary>
        /// An IPv4 or IPv6 literal gets a client of its address family and connects with no name
        /// lookup. Any other host goes to the TcpClient(host, port) constructor, which resolves the
        /// name. Either way the client comes back connected, and a failed connect throws
        /// SocketException.
        /// </summary>
        internal static TcpClient ConnectTcp(string host, int port) {
			IPAddress iPAddress = null;
			if (IPAddress.TryParse(host, out iPAddress)) {
				var client = new TcpClient(iPAddress.AddressFamily);
				client.Connect(iPAddress, port);
				return client;
			}
			return new TcpClient(host, port);
		}

        /// <summary>
        /// Returns the first index at or after startIndex where pattern's first patternLength bytes
        /// occur, or -1. For buffer {1,2,3,2,3} and pattern {2,3}, it gives 1 from index 0 and 3
        /// from index 2. A patternLength of 0 or less gives -1.
        /// </summary>
        internal static int IndexOfBytes(byte[] buffer, int startIndex, byte[] pattern, int patternLength) {
			int result;
			if (patternLength <= 0) {
				result = -1;
			} else {
				for (int i = startIndex; i < buffer.Length; i++) {
					if (buffer[i] == pattern[0]) {
						bool flag = true;
						int num = 1;
						while (flag && num < patternLength) {
							// A match that would run past the end of the buffer fails here instead
							// of reading out of range.
							if (i + num < buffer.Length && buffer[i + num] == pattern[num]) {
								num++;
							} else {
								flag = false;
							}
						}
						if (flag) {
							result = i;
							return result;
						}
					}
				}
				result = -1;
			}
			return result;
		}

        /// <summary>
        /// "  ab" gives 2; an empty or all-whitespace string gives -1.
        /// </summary>
        internal static int FirstNonWhitespaceIndex(string text) {
			for (int i = 0; i < text.Length; i++) {
				if (!char.IsWhiteSpace(text[i])) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns '\0' where FirstNonWhitespaceIndex returns -1.
		/// </summary>
		internal static char FirstNonWhitespace(string str) {
			for (int i = 0; i < str.Length; i++) {
				char c = str[i];
				if (!char.IsWhiteSpace(c)) {
					return c;
				}
			}

			return '\0';
		}


		/// <summary>
		/// Builds an empty table shaped like a GetSchemaTable result: 16 SchemaTableColumn columns
		/// plus CharacterSetName. The invariant locale stops the current culture from affecting its
		/// comparisons, and capacity only presizes the rows.
		/// </summary>
		internal static System.Data.DataTable CreateSchemaTable(int capacity) {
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

			// A row added without values holds DBNull in CharacterSetName, 0 in ColumnOrdinal and
			// false in IsLong; every other column defaults to DBNull.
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

			// With every column read-only, each value must be set before its row is added;
			// changing a row already in the table throws ReadOnlyException.
			for (int i = 0; i < columns.Count; i++) {
				columns[i].ReadOnly = true;
			}

			return dataTable;
		}

      		/// <summary>
      		/// Strings match "true"/"yes"/"false"/"no" ignoring case, first as given and then
      		/// trimmed, so " Yes " is true. Any other string goes to bool.Parse, which throws
      		/// FormatException for "1". Other values go through IConvertible.ToBoolean, where a
      		/// number is true when nonzero; an InvalidCastException, as from DateTime, becomes
      		/// CreateInvalidCast. A null value throws NullReferenceException.
      		/// </summary>
      		internal static bool ToBoolean2(object value) {
			bool result;
			string text = value as string;
			if (text != null) {
				//仅对string处理
				if (StringComparer.InvariantCultureIgnoreCase.Equals(text, "true") || StringComparer.InvariantCultureIgnoreCase.Equals(text, "yes")) {
					result = true;
					return result;
				}
				if (StringComparer.InvariantCultureIgnoreCase.Equals(text, "false") || StringComparer.InvariantCultureIgnoreCase.Equals(text, "no")) {
					result = false;
					return result;
				}
				string b = text.Trim();
				if (StringComparer.InvariantCultureIgnoreCase.Equals(b, "true") || StringComparer.InvariantCultureIgnoreCase.Equals(b, "yes")) {
					result = true;
					return result;
				}
				if (StringComparer.InvariantCultureIgnoreCase.Equals(b, "false") || StringComparer.InvariantCultureIgnoreCase.Equals(b, "no")) {
					result = false;
					return result;
				}
				result = bool.Parse(text);
				return result;
			} else {
				try {
					result = ((IConvertible)value).ToBoolean(null);
				} catch (InvalidCastException) {
					throw ExceptionFactory.CreateInvalidCast();
				}
				return result;
			}
		}

		/// <summary>
		/// With no format provider, strings parse under the current culture. Only
		/// InvalidCastException is mapped, so "abc" still throws FormatException and 3000000000L
		/// throws OverflowException.
		/// </summary>
		internal static int ToInt322(object value) {
			try {
				return ((IConvertible)value).ToInt32(null);
			} catch (InvalidCastException) {
				throw ExceptionFactory.CreateInvalidCast();
			}
		}

        /// <summary>
        /// Numbers and dates are formatted with the current culture.
        /// </summary>
        internal static string ToText(object value) {
			try {
				return ((IConvertible)value).ToString(null);
			} catch (InvalidCastException) {
				throw ExceptionFactory.CreateInvalidCast();
			}
		}

		/// <summary>
		/// Folds Path.Combine left to right, so a rooted segment drops everything before it. A null
		/// array gives null, while an empty array throws IndexOutOfRangeException at paths[0].
		/// </summary>
		public static string CombinePaths(params string[] paths) {
			if (paths == null) {
				return null;
			}
			string result = paths[0];
			for (int i = 1; i < paths.Length; i++) {
				result = Path.Combine(result, paths[i]);
			}
			return result;
		}

		internal const string DataRevisionTag = "$Revision:   1.15.2.3  $";
		internal const string CharacterSetColumnName = "CharacterSetName";
		/// <summary>
		/// Indexed by nibble value 0–15; ToHex, ToHexWithSeparator and ByteToHex therefore output
		/// uppercase.
		/// </summary>
		private static readonly char[] HexDigits = new char[]{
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
