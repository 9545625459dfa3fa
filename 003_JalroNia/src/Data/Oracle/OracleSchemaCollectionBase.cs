/*
 * Shared base for the Oracle schema loaders. It reaches the connection context, turns string
 * arguments into quoted SQL literals or AND clauses, and normalizes Oracle type names before
 * mapping them to CLR types. Subclasses such as ColumnsSchemaLoader call QuoteOrDefault and
 * BuildAndCondition while building SQL in Prepare, then NormalizeTypeName and GetClrType while
 * mapping rows. The type-name regex is built once and shared through a static field.
 */
using MiviTra.Common;
using JalroNia.Oracle.Wire;
using System;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JalroNia.Oracle
{
    internal abstract class OracleSchemaCollectionBase : DataTableBuilder
    {
        internal const string RevisionString = "$Revision:   1.35.5.0  $";

        private static Regex parenthesizedNumberRegex;

        /// <summary>
        /// Single-quoted, comma-separated owner names, shaped for a SQL IN list.
        /// </summary>
        protected const string SystemSchemaOwners = "'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER'";

        internal OracleSchemaCollectionBase()
        {
            // Optional columns start switched off for every subclass.
            this.IncludeOptionalColumns = false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected ConnectionContext GetConnection()
        {
            // Uses as, so it returns null when the context is not a ConnectionContext.
            return this.Context as ConnectionContext;
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected static Regex GetParenthesizedNumberRegex()
        {
            // Matches digits in parentheses, such as (6); the regex is built on the first call and
            // reused afterwards.
            if (parenthesizedNumberRegex == null)
                parenthesizedNumberRegex = new Regex("\\([0-9]+\\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return parenthesizedNumberRegex;
        }

        private static string RemoveParenthesizedNumbers(string typeName)
        {
            return GetParenthesizedNumberRegex().Replace(typeName, string.Empty);
        }

        internal static string NormalizeTypeName(string typeName)
        {
            // Example: TIMESTAMP(6) WITH TIME ZONE becomes TIMESTAMP WITH TIME ZONE, while plain
            // TIMESTAMP passes unchanged because of the length check. UNDEFINED, in any letter
            // case, becomes XMLTYPE, and every other name is returned as is.
            if (string.Compare(typeName, 0, "TIMESTAMP", 0, "TIMESTAMP".Length, true, System.Globalization.CultureInfo.InvariantCulture) == 0 && typeName.Length > "TIMESTAMP".Length)
                return OracleSchemaCollectionBase.RemoveParenthesizedNumbers(typeName);
            if (string.Compare(typeName, "UNDEFINED", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                return "XMLTYPE";
            return typeName;
        }

        internal static Type GetClrType(OracleDbType dbType)
        {
            // TimestampWithTZ maps to string rather than DateTime, and any type not listed maps to
            // object.
            switch (dbType)
            {
                case OracleDbType.Bfile:
                case OracleDbType.Blob:
                case OracleDbType.LongRaw:
                case OracleDbType.Raw:
                    return typeof(byte[]);
                case OracleDbType.Char:
                case OracleDbType.Clob:
                case OracleDbType.Long:
                case OracleDbType.NChar:
                case OracleDbType.NClob:
                case OracleDbType.NVarChar:
                case OracleDbType.RowId:
                case OracleDbType.TimestampWithTZ:
                case OracleDbType.VarChar:
                case OracleDbType.XmlType:
                    return typeof(string);
                case OracleDbType.Date:
                case OracleDbType.Timestamp:
                case OracleDbType.TimestampLocal:
                    return typeof(DateTime);
                case OracleDbType.Number:
                    return typeof(decimal);
                case OracleDbType.Float:
                    return typeof(float);
                case OracleDbType.Double:
                    return typeof(double);
                default:
                    return typeof(object);
            }
        }

        protected string QuoteOrDefault(int argumentIndex, string defaultValue)
        {
            // Example: the argument O'Hara becomes 'O''Hara', while a null argument returns
            // defaultValue unchanged.
            string text = this.GetArgument(argumentIndex);
            if (text != null)
                return "'" + text.Replace("'", "''") + "'";
            return defaultValue;
        }

        protected string BuildAndCondition(int argumentIndex, string columnName)
        {
            string empty = string.Empty;
            string text = this.QuoteOrDefault(argumentIndex, columnName);
            // For an ordinary column name, a quoted result never equals columnName. The clause
            // therefore stays empty only when the argument is null; otherwise it reads AND column
            // = 'value'.
            if (text != columnName)
            {
                empty = string.Format(CultureInfo.InvariantCulture, "AND {0} = {1}", new object[]
                {
                    columnName,
                    text
                });
            }
            return empty;
        }
    }
}
