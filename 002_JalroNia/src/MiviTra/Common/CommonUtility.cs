/*
 * Static helpers shared by the data classes: conversions that turn InvalidCastException into the
 * argument exception built by CEM, a read-only schema table using the standard SchemaTableColumn
 * names, TCP client creation for literal addresses or host names, lookup of a command-builder
 * delegate, uppercase hex formatting through the Digits table, whitespace scans and a byte
 * subsequence search.
 */
namespace MiviTra.Common
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    static class CommonUtility
    {
        internal const string footprint = "$Revision:   1.11  $";

        /// <summary>
        /// Uppercase hex digits indexed by a 4-bit value; every hex formatter below reads it.
        /// </summary>
        private static readonly char[] Digits =
        {
            '0','1','2','3',
            '4','5','6','7',
            '8','9','A','B',
            'C','D','E','F'
        };

        static internal bool ConvertToBoolean(object value)
        {
            // Exact matches of true, yes, false or no, in any case, are tried first, then the same
            // words after trimming, so " Yes " gives true. Anything else goes to Boolean.Parse,
            // which throws FormatException for text such as "1".
            if (value is string)
            {
                // try to perform deterministic parsing of strings
                string str = (string)value;
                if (StringComparer.InvariantCultureIgnoreCase.Equals(str, "true") ||
                    StringComparer.InvariantCultureIgnoreCase.Equals(str, "yes"))
                {
                    return true;
                }

                if (StringComparer.InvariantCultureIgnoreCase.Equals(str, "false") ||
                        StringComparer.InvariantCultureIgnoreCase.Equals(str, "no"))
                {
                    return false;
                }

                string trimmed = str.Trim();
                if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "true") ||
                    StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "yes"))
                {
                    return true;
                }

                if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "false") ||
                        StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "no"))
                {
                    return false;
                }

                return Boolean.Parse(str);
            }

            // Non-string values use IConvertible, so 0 gives false and 5 gives true; a value
            // without IConvertible becomes the CEM argument exception. A null value reaches the
            // call as a null reference and throws NullReferenceException instead.
            try
            {
                return ((IConvertible)value).ToBoolean((IFormatProvider)null);
            }
            catch (InvalidCastException)
            {
                throw CEM.CreateArgument();
            }
        }

        static internal int ConvertToInt32(object value)
        {
            try
            {
                // Only InvalidCastException is translated; FormatException for text such as "abc"
                // and OverflowException for values such as 3000000000L pass through.
                return ((IConvertible)value).ToInt32((IFormatProvider)null);
            }
            catch (InvalidCastException)
            {
                throw CEM.CreateArgument();
            }
        }

        static internal string ConvertToString(object value)
        {
            try
            {
                // Same translation for the string conversion; a null provider means numbers are
                // formatted with the current culture.
                return ((IConvertible)value).ToString((IFormatProvider)null);
            }
            catch (InvalidCastException)
            {
                throw CEM.CreateArgument();
            }
        }

        static internal DataTable CreateSchemaTable(int columnCount)
        {
            // MinimumCapacity reserves room for columnCount rows, one per described column.
            DataTable schemaTable = new DataTable("SchemaTable");
            schemaTable.Locale = CultureInfo.InvariantCulture;
            schemaTable.MinimumCapacity = columnCount;

            // Column0 = ColumnName
            DataColumn colName = new DataColumn(SchemaTableColumn.ColumnName, typeof(string));

            // Column1 = Provider's ordinal position of a column in a row.
            DataColumn colOrdinal = new DataColumn(SchemaTableColumn.ColumnOrdinal, typeof(int));
            colOrdinal.DefaultValue = 0;

            // Column2 = Maximum possible length of a value in the column.
            DataColumn colSize = new DataColumn(SchemaTableColumn.ColumnSize, typeof(int));

            // Column3 = apt for numeric data
            DataColumn colPrecision = new DataColumn(SchemaTableColumn.NumericPrecision, typeof(short));

            // Column4 = apt for numeric data
            DataColumn colScale = new DataColumn(SchemaTableColumn.NumericScale, typeof(short));

            // Column5 = Concise .NET data type of a column.
            DataColumn colDataType = new DataColumn(SchemaTableColumn.DataType, typeof(Type));

            // Column6 = Indicates the column provider-specific data type.
            // More specific data type of a column as defined by the provider.  
            // That is, if the value of the column is actually stored in SQL Server as a smallint,
            // even though accessed through the OLE DB Provider for SQL Server as an Int, 
            // the ProviderType is DBTYPE_I2.  
            DataColumn colProviderType = new DataColumn(SchemaTableColumn.ProviderType, typeof(int));

            // Column7: set to true if the value of the column is a long value 
            // and is too long for the client to allocate a buffer 
            // for and get in a single Read method call; otherwise, false.
            DataColumn colIsLong = new DataColumn(SchemaTableColumn.IsLong, typeof(bool));
            colIsLong.DefaultValue = false;

            // Column8: indicates whether a column's value can contain a null value.
            DataColumn colAllowDBNull = new DataColumn(SchemaTableColumn.AllowDBNull, typeof(bool));

            // Column9.
            DataColumn colIsAliased = new DataColumn(SchemaTableColumn.IsAliased, typeof(bool));

            // Column10.
            DataColumn colIsExpression = new DataColumn(SchemaTableColumn.IsExpression, typeof(bool));

            // Column11.
            DataColumn colIsKey = new DataColumn(SchemaTableColumn.IsKey, typeof(bool));

            // Column12.
            DataColumn colIsUnique = new DataColumn(SchemaTableColumn.IsUnique, typeof(bool));

            DataColumn colBaseSchemaName = new DataColumn(SchemaTableColumn.BaseSchemaName, typeof(string));
            DataColumn colBaseTableName = new DataColumn(SchemaTableColumn.BaseTableName, typeof(string));
            DataColumn colBaseColumnName = new DataColumn(SchemaTableColumn.BaseColumnName, typeof(string));

            DataColumnCollection columns = schemaTable.Columns;
            columns.Add(colName);
            columns.Add(colOrdinal);
            columns.Add(colSize);
            columns.Add(colPrecision);
            columns.Add(colScale);
            columns.Add(colDataType);
            columns.Add(colProviderType);
            columns.Add(colIsLong);
            columns.Add(colAllowDBNull);
            columns.Add(colIsAliased);
            columns.Add(colIsExpression);
            columns.Add(colIsKey);
            columns.Add(colIsUnique);
            columns.Add(colBaseSchemaName);
            columns.Add(colBaseTableName);
            columns.Add(colBaseColumnName);

            // All 16 columns are read-only, so a row's values must be supplied when it is created;
            // changing one after the row is added to the table throws ReadOnlyException.
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].ReadOnly = true;
            }

            return schemaTable;
        }

        static internal TcpClient CreateTcpClient(string host, int port)
        {
            IPAddress ipAddress = null;

            if (IPAddress.TryParse(host, out ipAddress))
            {
                // The client is built for the parsed address's family, so IPv6 literals connect
                // too.
                TcpClient client = new TcpClient(ipAddress.AddressFamily);
                client.Connect(ipAddress, port);
                return client;
            }

            // Host names are resolved and connected by this constructor.
            return new TcpClient(host, port);
        }

        static internal Delegate FindCommandBuilder(MulticastDelegate multiCastDelegate)
        {
            if (multiCastDelegate != null)
            {
                Delegate[] delegates = multiCastDelegate.GetInvocationList();

                for (int i = 0; (i < delegates.Length); ++i)
                {
                    // The first delegate whose target is a DbCommandBuilder wins; static methods
                    // have no target and never match. Null input or no match returns null.
                    if (delegates[i].Target is DbCommandBuilder)
                    {
                        return delegates[i];
                    }
                }
            }

            return null;
        }

        static internal string BytesToString(byte[] bytes, int len)
        {
            // Two characters per byte from the first len bytes, e.g. {0x0A, 0xFF} with len 2 gives
            // 0AFF; a len larger than the array throws IndexOutOfRangeException.
            StringBuilder builder = new StringBuilder(len * 2);

            for (int i = 0; i < len; i++)
            {
                builder.Append(Digits[(bytes[i] >> 0x4) & 0xf]);
                builder.Append(Digits[(bytes[i] >> 0x0) & 0xf]);
            }

            return builder.ToString();
        }

        static internal string BytesToString(byte[] bytes, int offset, int length, bool useSpaceBetweenBytes)
        {
            // Covers bytes offset through offset+length-1; with spaces on, a space follows every
            // byte including the last, so {0x01, 0x02} gives "01 02 ".
            int endPos = offset + length;
            StringBuilder builder = new StringBuilder();

            for (int i = offset; i < endPos; i++)
            {
                builder.Append(Digits[(bytes[i] >> 0x4) & 0xf]);
                builder.Append(Digits[(bytes[i] >> 0x0) & 0xf]);

                if (useSpaceBetweenBytes)
                {
                    builder.Append(" ");
                }
            }

            return builder.ToString();
        }

        static internal string ByteToHex(byte b)
        {
            // The high nibble comes first, e.g. 0x3C gives 3C.
            char[] hex =
            {
                Digits[(b >> 0x4) & 0xf],
                Digits[(b >> 0x0) & 0xf]
            };
            return new string(hex);
        }

        internal static int IndexOfFirstNonWhitespaceChar(string str)
        {
            // Returns the index of the first non-whitespace character, e.g. 2 for "  x"; empty or
            // all-whitespace strings give -1.
            for (int i = 0; i < str.Length; ++i)
            {
                if (!Char.IsWhiteSpace(str[i]))
                {
                    return i;
                }
            }

            // bad statement (nothing but white space)
            return -1;
        }

        static internal char GetFirstNonWhiteSpaceChar(string str)
        {
            // Same scan as above but returns the character itself rather than its index.
            for (int i = 0; i < str.Length; ++i)
            {
                char ch = str[i];

                if (!Char.IsWhiteSpace(ch))
                {
                    return ch;
                }
            }

            // bad statement (nothing but white space)
            return '\0';
        }

        static internal int ByteArrayFind(
                        byte[] searchIn, int searchInOffset,
                        byte[] searchFor, int searchForLen)
        {
            // A non-positive length finds nothing.
            if (searchForLen <= 0)
            {
                return -1;
            }

            // The bound keeps a full match inside searchIn, and the index returned is absolute,
            // not relative to the offset. Example: searchIn {1,2,3,2,3}, offset 2, searchFor
            // {2,3}, length 2: position 2 holds 3, position 3 matches both bytes, so 3 is
            // returned.
            for (int i = searchInOffset; i <= searchIn.Length - searchForLen; i++)
            {
                if (searchIn[i] == searchFor[0])
                {
                    bool found = true;
                    int j = 1;

                    while (found && j < searchForLen)
                    {
                        if (searchIn[i + j] == searchFor[j])
                        {
                            j++;
                        }
                        else
                        {
                            found = false;
                        }
                    }

                    if (found)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }
    }
}
