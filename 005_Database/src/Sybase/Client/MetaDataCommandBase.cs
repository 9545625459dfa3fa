/*
 * Shared helpers for the metadata commands. They quote restriction values into SQL literals,
 * detect LIKE pattern characters, map server type names to SybaseDbType and then to CLR types,
 * read a procedure's source text from syscomments, and scan source text for a parameter's declared
 * direction. GetParameterDirection reads the text held in _objectDef and returns Unknown while
 * that field is null. The quoting helpers are static; QuoteOrDefault and the text readers use
 * instance state (restrictions and the connection).
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Data.SqlTypes;
using System.Text;
using System.Globalization;

namespace Sybase.Client
{
    using Database.Common;

    /// <summary>
    /// Summary description for MetaDataCommandBase.
    /// </summary>
    internal abstract partial class MetaDataCommandBase : MetaData
    {
        /// <summary>
        /// Procedure source text scanned by GetParameterDirection; null means no direction can be
        /// derived.
        /// </summary>
        private String _objectDef;

        /// <summary>
        /// Defaults to Flag0.
        /// </summary>
        internal SybaseFlagOptions compatibilityLevel = SybaseFlagOptions.Flag0;

        /// <summary>
        /// The as cast yields null when the internal connection is not a TdsConnection.
        /// </summary>
        protected TdsConnection _Deleted
        {
            get { return this._InternalConnection as TdsConnection; }
        }

        /// <summary>
        /// Wraps the text in single quotes and doubles each embedded quote. Example: O'Hara gives
        /// 'O''Hara'. Null gives the bare word null, which SQL reads as NULL rather than as a
        /// string.
        /// </summary>
        protected static String QuoteString(string s)
        {
            if (s == null)
                return "null";
            StringBuilder buf = new StringBuilder();
            buf.Append('\'');
            int n = s.Length;
            for (int i = 0; i < n; i++)
            {
                char c = s[i];
                buf.Append(c);
                if (c == '\'')
                    buf.Append(c);
            }
            buf.Append('\'');
            return buf.ToString();
        }

        /// <summary>
        /// Quotes like QuoteString but copies % and _ unchanged and reports them through
        /// replacedChars, so the server can match the value as a pattern. Example: a_b gives 'a_b'
        /// with true, and it's gives 'it''s' with false. Null gives null with false.
        /// </summary>
        protected static String QuoteStringWithWildcard(string s, out bool replacedChars)
        {
            replacedChars = false;
            if (s == null)
                return "null";
            StringBuilder buf = new StringBuilder();
            buf.Append('\'');
            int n = s.Length;
            for (int i = 0; i < n; i++)
            {
                char c = s[i];
                buf.Append(c);
                if (c == '%' || c == '_')
                    replacedChars = true;
                else if (c == '\'')
                    buf.Append(c);
            }
            buf.Append('\'');
            return buf.ToString();
        }

        protected String QuoteOrDefault(int index, string defval)
        {
            // The restriction at the index is cast to string, so a non-string restriction value
            // throws InvalidCastException.
            string s = (string)GetRestriction(index);
            if (s != null)
            {
                // An empty restriction becomes '' rather than the default, so only null selects
                // defval, which is returned unquoted.
                return "'" + s.Replace("'", "''") + "'";
            }
            return defval;
        }

        /// <summary>
        /// Parses a string of text and returns the equivalent SybaseDbType value.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns>The actually database type</returns>
        internal static SybaseDbType ParseDbType(String typeName)
        {
            // typeName must not be null, because IndexOf is called on it first.
            SybaseDbType SybDbType;
            // The database returns all Identity column's TypeName as <typename> IDENTITY.  
            // We need to strip out the space and the IDENTITY to return the correct value.
            int end = typeName.IndexOf("IDENTITY", StringComparison.InvariantCultureIgnoreCase);
            // end > 0 assumes one space before IDENTITY. Example: "int IDENTITY" has end 4, so
            // Substring(0, 3) gives "int". A name starting with IDENTITY (end 0) is left as is.
            if (end > 0)
            {
                typeName = typeName.Substring(0, end - 1);
            }

            // for types with "unsigned" prefix we need to special case them as
            // describe them as "unsigned int" etc
            if (typeName.StartsWith("unsigned", StringComparison.InvariantCultureIgnoreCase))
                // we have an unsigned type here 
            {
                // The three unsigned names contain a space and cannot be enum member names, so
                // they are matched explicitly. Any other unsigned name continues to Enum.Parse,
                // fails, and becomes VarChar.
                if(typeName.Equals("unsigned int",StringComparison.InvariantCultureIgnoreCase))
                    return SybaseDbType.UnsignedInt ;
                if(typeName.Equals("unsigned smallint",StringComparison.InvariantCultureIgnoreCase))
                    return SybaseDbType.UnsignedSmallInt;
                if(typeName.Equals("unsigned bigint",StringComparison.InvariantCultureIgnoreCase))
                    return SybaseDbType.UnsignedBigInt;

            }

            try
            {
                // Parsing ignores case, so "varchar" and "VARCHAR" both match. Any name that is
                // not a member raises ArgumentException and falls back to VarChar.
                SybDbType = (SybaseDbType)Enum.Parse(typeof(SybaseDbType), typeName, true);
            }
            catch (ArgumentException)
            {
                SybDbType = SybaseDbType.VarChar;
            }

            return SybDbType;
        }

        /// <summary>
        /// Returs a type which the database types maps to.
        /// </summary>
        /// <param name="type">The actually database type</param>
        internal static Type ToClrType(SybaseDbType type)
        {
            // Types not listed, including any added to SybaseDbType later, map to System.Object.
            // The VarChar fallback from ParseDbType maps to String.
            switch (type)
            {
                case SybaseDbType.Bit:
                    return typeof(System.Boolean);
                case SybaseDbType.Binary:
                case SybaseDbType.Image:
                case SybaseDbType.Timestamp:
                case SybaseDbType.VarBinary:
                    return typeof(System.Byte[]);
                case SybaseDbType.Char:
                case SybaseDbType.NChar:
                case SybaseDbType.NVarChar:
                case SybaseDbType.SysName:
                case SybaseDbType.Text:
                case SybaseDbType.UniChar:
                case SybaseDbType.UniVarChar:
                case SybaseDbType.VarChar:
                case SybaseDbType.UniText:
                    return typeof(System.String);
                case SybaseDbType.Date:
                case SybaseDbType.DateTime:
                case SybaseDbType.SmallDateTime:
                case SybaseDbType.Time:
                    return typeof(System.DateTime);
                case SybaseDbType.Decimal:
                case SybaseDbType.Money:
                case SybaseDbType.Numeric:
                case SybaseDbType.SmallMoney:
                    return typeof(System.Decimal);
                case SybaseDbType.Float:
                    return typeof(System.Double);
                case SybaseDbType.Real:
                    return typeof(System.Single);
                case SybaseDbType.UnsignedBigInt:
                    return typeof(System.UInt64);
                case SybaseDbType.UnsignedInt:
                    return typeof(System.UInt32);
                case SybaseDbType.UnsignedSmallInt:
                    return typeof(System.UInt16);
                case SybaseDbType.BigInt:
                    return typeof(System.Int64);
                case SybaseDbType.Int:
                    return typeof(System.Int32);
                case SybaseDbType.SmallInt:
                    return typeof(System.Int16);
                case SybaseDbType.TinyInt:
                    return typeof(System.Byte);
                default:
                    return typeof(System.Object);
            }
        }

        /// <summary>
        /// Fetches the object definition for the database object.
        /// </summary>
        /// <param name="objectname">The database object name.</param>
        /// <returns>The objects definition.</returns>
        protected String GetProcedureText(String objectname)
        {
            // Every syscomments text row of the object with this name owned by the current user is
            // appended in reader order. An object that is not found gives "", a null name gives
            // null, and a non-fatal failure gives null.
            if (objectname == null)
                return null;
            try
            {
                // The name is inlined through QuoteString, so an embedded quote is doubled.
                String sql = "select a.text from syscomments a, sysobjects b where b.id = a.id " +
                    "and b.uid = user_id() and b.name = " + QuoteString(objectname);
                String res = "";

                using (DbCommand command = this._SybaseConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    // Only the first result set is read, and each row's text is concatenated
                    // without separators.
                    using (DbDataReader rs = command.ExecuteReader(CommandBehavior.SingleResult))
                    {
                        while (rs.Read())
                        {
                            res += rs.GetString(0);
                        }
                    }
                }

                return res;
            }
            catch (Exception e)
            {
                // This calls the base ExceptionFactory.IsNotFatal, not the SybaseExceptionFactory
                // member of that name. Fatal errors are rethrown with their stack intact; others
                // are traced and turned into a null result.
                if (!ExceptionFactory.IsNotFatal(e))
                {
                    throw;
                }

                TraceLogger.TraceSwallowed(e);
                return null;
            }
        }

        /// <summary>
        /// Fetches the object definition for the database object.
        /// </summary>
        /// <param name="objectname">The database object name.</param>
        /// <param name="seq">The number of the object within its group.</param>
        /// <returns>The objects definition.</returns>
        protected String GetProcedureTextByNumber(String objectname, String seq)
        {
            if (objectname == null)
                return null;
            // A null seq means group number 1. A seq that is not an integer under invariant
            // culture returns null without querying. Example: "2" adds a.number = 2.
            if (seq == null)
                seq = "1";
            int number;
            if (!Int32.TryParse(seq, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return null;
            try
            {
                String sql = "select a.text from syscomments a, sysobjects b where b.id = a.id " +
                    "and b.uid = user_id() and b.name = " + QuoteString(objectname) + " and a.number = " + number.ToString(CultureInfo.InvariantCulture);
                String res = "";
                using (DbCommand command = this._SybaseConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    using (DbDataReader rs = command.ExecuteReader(CommandBehavior.SingleResult))
                    {
                        while (rs.Read())
                        {
                            res += rs.GetString(0);
                        }
                    }
                }
                return res;
            }
            catch (Exception e)
            {
                // As in GetProcedureText, fatal errors propagate and others yield null after
                // tracing.
                if (!ExceptionFactory.IsNotFatal(e))
                {
                    throw;
                }

                TraceLogger.TraceSwallowed(e);
                return null;
            }
        }

        /// <summary>
        /// Lookup mode
        /// </summary>
        protected enum LookupMode
        {
            /// <summary>
            /// Standard
            /// </summary>
            Standard,
            /// <summary>
            /// Extended
            /// </summary>
            Extended
        }

        /// <summary>
        /// Parameter info qualifier
        /// </summary>
        protected enum ParameterDirectionKind
        {
            /// <summary>
            /// Input
            /// </summary>
            Input,
            /// <summary>
            /// Output
            /// </summary>
            Output,
            /// <summary>
            /// I/O
            /// </summary>
            InputOutput,
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown
        }

        /// <summary>
        /// Parse output definition and return the parameter direction
        /// </summary>
        /// <param name="parmName">parameter name</param>
        /// <returns>ParameterDirectionKind</returns>
        protected ParameterDirectionKind GetParameterDirection(String parmName)
        {
            if (_objectDef != null)
            {
                int i = _objectDef.IndexOf(parmName);
                if (i != -1)
                {
                    i += parmName.Length;

                    int openParenCount = 0;
                    while (i < _objectDef.Length)
                    {
                        char ch = _objectDef[i];
                        // A block comment is jumped over, so commas, parentheses or keywords
                        // inside it do not end the declaration or mark it as output.
                        if (ch == '/' && _objectDef[i + 1] == '*')
                        {
                            i = _objectDef.IndexOf("*/", i + 2) + 2;
                            continue;
                        }
                        if (ch == '(')
                        {
                            // Parentheses opened inside the declaration, as in numeric(10,2),
                            // raise the count, so the comma between them does not end the scan.
                            ++openParenCount;
                        }
                        else if (ch == 'o' || ch == 'O')
                        {
                            // The bounds checks keep Substring inside the text. CompareTo is
                            // case-sensitive, so only upper-case OUTPUT or OUT matches.
                            if ((i + 6 <= _objectDef.Length && _objectDef.Substring(i, 6).CompareTo("OUTPUT") == 0) ||
                                (i + 3 <= _objectDef.Length && _objectDef.Substring(i, 3).CompareTo("OUT") == 0))
                                return ParameterDirectionKind.Output;
                        }
                        else if (ch == ',' && openParenCount == 0)
                        {
                            break;
                        }
                        else if (ch == ')')
                        {
                            // A ')' with no open parenthesis pending closes the parameter list.
                            // Example: "(@a int)" stops there for @a and gives Input.
                            if (--openParenCount < 0)
                            {
                                break;
                            }
                        }
                        else if (ch == 'a' || ch == 'A')
                        {
                            // "as" followed by a space starts the procedure body, so the
                            // declaration ended without an output keyword.
                            if (_objectDef[i + 1] == 's' || _objectDef[i + 1] == 'S')
                            {
                                if (_objectDef[i + 2] == ' ')
                                {
                                    break;
                                }
                            }
                        }

                        ++i;
                    }

                    // No output keyword was found before the declaration ended.
                    return ParameterDirectionKind.Input;
                }
            }

            // Returned when no definition is held or the name does not occur in it; callers then
            // keep the server's own parameter type.
            return ParameterDirectionKind.Unknown;
        }
    }
}
