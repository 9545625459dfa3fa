//---------------------------------------------------------------------
// Defines a class that contains utility functions used throughout the driver
//---------------------------------------------------------------------

namespace MiviTra.Common
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.Text;

    // The use of "internal" modifiers will prevent users from calling these functions.
    internal static class CommonUtility
    {
        internal const string footprint = "$Revision:   1.11  $";
        
        // convert an objec value to boolean
        internal static bool ConvertToBoolean(object value)
        {
            string strValue;
            bool boolValue;

            strValue = value as string;

            // If it's a string, we do a case insensitive comparison on the 
            // strings true|yes and false|no
            if (strValue != null)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals(strValue, "true")
                    || StringComparer.InvariantCultureIgnoreCase.Equals(strValue, "yes"))
                    return true;

                if (StringComparer.InvariantCultureIgnoreCase.Equals(strValue, "false")
                    || StringComparer.InvariantCultureIgnoreCase.Equals(strValue, "no"))
                    return false;

                // Does not match non padded strings as before, trim it
                string trimmed = strValue.Trim();

                if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "true")
                    || StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "yes"))
                    return true;

                if (StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "false")
                    || StringComparer.InvariantCultureIgnoreCase.Equals(trimmed, "no"))
                    return false;

                // Otherwise let parse of the original string throw the error
                return (Boolean.Parse(strValue));
            }

            // Otherwise let ToBoolean() worry about conversion
            try
            {
                boolValue = ((IConvertible)value).ToBoolean(null);
            }
            catch (InvalidCastException ice)
            {
                throw CEM.CreateArgument();
            }


            return boolValue;
        }

        // convert an object value to int32
        internal static int ConvertToInt32(object value)
        {
            int returnValue;

            try
            {
                returnValue = ((IConvertible)value).ToInt32(null);
            }
            catch (InvalidCastException ice)
            {
                throw CEM.CreateArgument();
            }

            return returnValue;
        }

        // convert an object value to string
        internal static string ConvertToString(object value)
        {
            string returnValue;

            try
            {
                returnValue = ((IConvertible)value).ToString(null);
            }
            catch (InvalidCastException ice)
            {
                throw CEM.CreateArgument();
            }

            return returnValue;
        }

        // Create a new DataTable that matches the SchemaTable in ADO.Net 2
        internal static DataTable CreateSchemaTable(int columnCount)
        {
            DataTable table = new DataTable("SchemaTable");

            // Set the Locale to invariant
            table.Locale = System.Globalization.CultureInfo.InvariantCulture;

            table.MinimumCapacity = columnCount;

            // Create the columns
            DataColumn ColumnName = new DataColumn(SchemaTableColumn.ColumnName, typeof(string));
            DataColumn ColumnOrdinal = new DataColumn(SchemaTableColumn.ColumnOrdinal, typeof(int));
            DataColumn ColumnSize = new DataColumn(SchemaTableColumn.ColumnSize, typeof(int));
            DataColumn NumericPrecision = new DataColumn(SchemaTableColumn.NumericPrecision, typeof(Int16));
            DataColumn NumericScale = new DataColumn(SchemaTableColumn.NumericScale, typeof(Int16));
            DataColumn DataType = new DataColumn(SchemaTableColumn.DataType, typeof(Type));
            DataColumn ProviderType = new DataColumn(SchemaTableColumn.ProviderType, typeof(int));
            DataColumn IsLong = new DataColumn(SchemaTableColumn.IsLong, typeof(bool));
            DataColumn AllowDBNull = new DataColumn(SchemaTableColumn.AllowDBNull, typeof(bool));
            DataColumn IsAliased = new DataColumn(SchemaTableColumn.IsAliased, typeof(bool));
            DataColumn IsExpression = new DataColumn(SchemaTableColumn.IsExpression, typeof(bool));
            DataColumn IsKey = new DataColumn(SchemaTableColumn.IsKey, typeof(bool));
            DataColumn IsUnique = new DataColumn(SchemaTableColumn.IsUnique, typeof(bool));
            DataColumn BaseSchemaName = new DataColumn(SchemaTableColumn.BaseSchemaName, typeof(string));
            DataColumn BaseTableName = new DataColumn(SchemaTableColumn.BaseTableName, typeof(string));
            DataColumn BaseColumnName = new DataColumn(SchemaTableColumn.BaseColumnName, typeof(string));

            // Set a default value on all columns we are providing defauls for
            ColumnOrdinal.DefaultValue = 0;
            IsLong.DefaultValue = false;

            DataColumnCollection columns = table.Columns;

            columns.Add(ColumnName);
            columns.Add(ColumnOrdinal);
            columns.Add(ColumnSize);
            columns.Add(NumericPrecision);
            columns.Add(NumericScale);
            columns.Add(DataType);
            columns.Add(ProviderType);
            columns.Add(IsLong);
            columns.Add(AllowDBNull);
            columns.Add(IsAliased);
            columns.Add(IsExpression);
            columns.Add(IsKey);
            columns.Add(IsUnique);
            columns.Add(BaseSchemaName);
            columns.Add(BaseTableName);
            columns.Add(BaseColumnName);

            // All of our virtual columns are now read only
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].ReadOnly = true;
            }

            return table;
        }


        internal static TcpClient CreateTcpClient(string host, int port)
        {
            // We need to handle Silverlight TCP sockets specially because the AddressFamily says unknown and we cannot connect
            // So first we try and create the IPAddress - if that succeeeds that means host is an IP string so we know the 
            // IPAddress family
            IPAddress ipAddress = null;
            if (IPAddress.TryParse(host, out ipAddress))
            {
                // Successfully parsed host as an IP Address
                TcpClient returnObject = new TcpClient(ipAddress.AddressFamily);
                returnObject.Connect(ipAddress, port);
                return returnObject;
            }

            // If we get here, we know we have a hostname so we just proceed
            return new TcpClient(host, port);
            
        }

        internal static Delegate FindCommandBuilder(MulticastDelegate multiCastDelegate)
        {
            if (multiCastDelegate != null)
            {
                Delegate[] delegates = multiCastDelegate.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Target is DbCommandBuilder)
                    {
                        return delegates[i];
                    }
                }
            }

            return null;
        }

        internal static string BytesToString(byte[] bytes, int len)
        {
            StringBuilder b = new StringBuilder(len * 2);
            for (int i = 0; i < len; i++)
            {
                b.Append(Digits[(bytes[i] >> 4) & 0xf]);
                b.Append(Digits[bytes[i] & 0xf]);
            }
            return b.ToString();
        }

        internal static string BytesToString(byte[] bytes, int offset, int length, bool useSpaceBetweenBytes)
        {           
            int high = offset + length;
            StringBuilder b = new StringBuilder();
            for (int i = offset; i < high; i++)
            {
                b.Append(Digits[(bytes[i] >> 4) & 0xf]);
                b.Append(Digits[bytes[i] & 0xf]);
                if (useSpaceBetweenBytes)
                    b.Append(" ");
            }
            return b.ToString();
        }

        internal static string ByteToHex(byte b)
        {
            char[] c = new char[] { Digits[(b >> 4) & 0xf], Digits[b & 0xf] };
            return new string(c);
        }

        // returns the index of the first character in the string that isn't whitespace
        // returns -1 if whitespace
        internal static int IndexOfFirstNonWhitespaceChar(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (!Char.IsWhiteSpace(str[i]))
                    return i;
            }
            return -1;
        }

        // returns the first character in the string that isn't whitespace
        // returns '\0' if whitespace
        internal static char GetFirstNonWhiteSpaceChar(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (!Char.IsWhiteSpace(c))
                    return c;
            }
            return '\0';
        }

        // searches for the first occurence of bytes in the 'searchIn' array
        // that match the 'searchFor' argument. The search starts at the given
        // index and returns the index where the bytes begin. Returns -1 if the
        // bytes are not found.
        // This method has undefined behavior if either of the input arrays are 
        // modified while it runs.
        //
        // This is O(n^2), but n is small, so it doesn't matter.
        internal static int ByteArrayFind(byte[] searchIn, int searchInOffset, byte[] searchFor, int searchForLen)
        {
            if (searchForLen <= 0)
                return -1;

            for (int i = searchInOffset; i <= searchIn.Length - searchForLen; i++)
            {
                if (searchIn[i] == searchFor[0])
                {
                    bool theSame = true;
                    int j = 1;
                    while (theSame && j < searchForLen)
                    {
                        if (searchIn[i + j] == searchFor[j])
                        {
                            j++;
                        }
                        else
                        {
                            theSame = false;
                        }
                    }
                    if (theSame)
                        return i;
                }
            }

            return -1;
        }

        private static readonly char[] Digits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
    }
}
