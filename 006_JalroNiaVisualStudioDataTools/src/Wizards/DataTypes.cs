/*
 * Builds the list of column datatypes that a wizard offers for one of four database providers,
 * chosen by the exact provider name string. The two-argument GetDataTypes passes a null connection
 * to the three-argument form. That form switches on the provider name and fills a fresh list of
 * DataType entries, each with a description from Resources and, for some, a starting precision,
 * scale, length, display name or SQL format. It then appends an Unknown entry unless the wizard
 * state is Create. The method keeps no state between calls, and nothing has to be called before
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JalroNia.VisualStudio.DataTools.Wizards {
    /// <summary>
    /// Database schema datatypes
    /// </summary>
    internal class DataTypes {
        /// <summary>
        /// The private constructor stops code outside the class from creating instances, so callers
        /// reach the datatype lists only through the static GetDataTypes overloads.
        /// </summary>
        private DataTypes() {
        }

        private static Hashtable dataTypeListCache = new Hashtable();

        /// <summary>
        /// Get the valid database schema datatypes
        /// </summary>
        /// <param name="providerName">Name of the ADO.Net provider to return valid datatypes for</param>
        /// <param name="state">The state of the return list.</param>
        /// <returns>List of the valid datatypes</returns>
        internal static List<DataType> GetDataTypes(
                                                    string providerName,
                                                    WizardState state) {
            // Passing null for the connection gives the same list as passing a real one, because
            // the three-argument overload picks its entries from providerName and state alone.
            return GetDataTypes(providerName, state, null);
        }

        /// <summary>
        /// Get the valid database schema datatypes
        /// </summary>
        /// <param name="providerName">Name of the ADO.Net provider to return valid datatypes for</param>
        /// <param name="state">The state of the return list.</param>
        /// <param name="dataConnection">The data connection</param>
        /// <returns>List of the valid datatypes</returns>
        internal static List<DataType> GetDataTypes(string providerName,
                                                    WizardState state,
                                                    Microsoft.VisualStudio.Data.DataConnection dataConnection) {
            // Each call builds a new list, so a caller may add to or reorder the result without
            // affecting any other caller. The list stays empty unless providerName matches one of
            // the case labels below. The comparison is exact and case-sensitive.
            List<DataType> dataTypeList = new List<DataType>();
            // One variable is reused for every entry, but each entry comes from its own new
            // DataType call. Setting a property after a reassignment therefore changes only the
            // latest entry, never one already added.
            DataType dataType;

            // SQL Server datatypes
            switch (providerName) {
                // SQL Server yields 23 entries in the order they are added here. A caller showing
                // the list gets that order unless it sorts the list itself.
                case "Microsoft SQL Server":
                    // A fresh list replaces the one created at the declaration, so each case
                    // starts from an empty list.
                    dataTypeList = new List<DataType>();
                    dataType = new DataType("BigInt");
                    dataType.Description = Resources.SQL_Bigint;
                    dataTypeList.Add(dataType);
                    // Binary is the only SQL Server entry whose QuotesNotRequired is set here.
                    // Every other entry in this case keeps whatever value DataType gives it on
                    // construction.
                    dataType = new DataType("Binary", true);
                    dataType.Description = Resources.SQL_Binary;
                    dataType.QuotesNotRequired = true;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Bit");
                    dataType.Description = Resources.SQL_Bit;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Char", true);
                    dataType.Description = Resources.SQL_Char;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("DateTime");
                    dataType.Description = Resources.SQL_Datetime;
                    dataTypeList.Add(dataType);
                    // Precision 5 and Scale 0 are assigned after construction as the starting
                    // size. Read as SQL decimal(5,0), that means whole numbers of up to five
                    // digits, from -99999 to 99999.
                    dataType = new DataType("Decimal", false, true, true);
                    dataType.Precision = 5;
                    dataType.Scale = 0;
                    dataType.Description = Resources.SQL_Decimal;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Float");
                    dataType.Description = Resources.SQL_Float;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Image");
                    dataType.Description = Resources.SQL_Image;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Int");
                    dataType.Description = Resources.SQL_Int;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Money");
                    dataType.Description = Resources.SQL_Money;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NChar", true);
                    dataType.Description = Resources.SQL_Nchar;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NText");
                    dataType.Description = Resources.SQL_Ntext;
                    dataTypeList.Add(dataType);
                    // Numeric repeats the Decimal setup, so both start at precision 5 and scale 0.
                    dataType = new DataType("Numeric", false, true, true);
                    dataType.Precision = 5;
                    dataType.Scale = 0;
                    dataType.Description = Resources.SQL_Numeric;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NVarChar", true);
                    dataType.Description = Resources.SQL_Nvarchar;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Real");
                    dataType.Description = Resources.SQL_Real;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallDateTime");
                    dataType.Description = Resources.SQL_Smalldatetime;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallInt");
                    dataType.Description = Resources.SQL_Smallint;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallMoney");
                    dataType.Description = Resources.SQL_Smallmoney;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Text");
                    dataType.Description = Resources.SQL_Text;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("TimeStamp");
                    // TimeStamp is the only entry in any provider list with DefaultNotRequired
                    // set.
                    dataType.DefaultNotRequired = true;
                    dataType.Description = Resources.SQL_Timestamp;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("TinyInt");
                    dataType.Description = Resources.SQL_Tinyint;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarBinary", true);
                    dataType.Description = Resources.SQL_Varbinary;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarChar", true);
                    dataType.Description = Resources.SQL_Varchar;
                    dataTypeList.Add(dataType);
                    break;
                // DB2 yields 21 entries. Here QuotesNotRequired is set on six of them: BigInt,
                // Decimal, Double, Integer, Real and SmallInt.
                case "DB2":
                    dataTypeList = new List<DataType>();
                    dataType = new DataType("BigInt");
                    dataType.QuotesNotRequired = true;
                    dataType.Description = Resources.DB2_Bigint;
                    dataTypeList.Add(dataType);
                    // The stored name keeps an empty () while DisplayName shows Binary, and
                    // SqlFormat carries a {0} slot. Taken as a String.Format pattern, an argument
                    // of (16) gives Char (16) For Bit Data.
                    dataType = new DataType("Char () For Bit Data", true);
                    dataType.DisplayName = "Binary";
                    dataType.SqlFormat = "Char {0} For Bit Data";
                    dataType.Description = Resources.DB2_CharForBitData;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Blob", true);
                    dataType.Description = Resources.DB2_Blob;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Char", true);
                    // Char is the only entry in the file given an explicit Length, 254, after
                    // construction.
                    dataType.Length = 254;
                    dataType.Description = Resources.DB2_Char;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Clob", true);
                    dataType.Description = Resources.DB2_Clob;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Date");
                    dataType.Description = Resources.DB2_Date;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("DbClob", true);
                    dataType.Description = Resources.DB2_Dbclob;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Decimal", false, true, true);
                    dataType.QuotesNotRequired = true;
                    dataType.Precision = 5;
                    dataType.Scale = 0;
                    dataType.Description = Resources.DB2_Decimal;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Double");
                    dataType.QuotesNotRequired = true;
                    dataType.Description = Resources.DB2_Double;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Graphic", true);
                    dataType.Description = Resources.DB2_Graphic;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Integer");
                    dataType.QuotesNotRequired = true;
                    dataType.Description = Resources.DB2_Integer;
                    dataTypeList.Add(dataType);
                    // The three Long entries keep their spaced SQL names and get a compact
                    // DisplayName, such as Long Varchar shown as LongVarChar.
                    dataType = new DataType("Long Varchar For Bit Data");
                    dataType.DisplayName = "LongVarBinary";
                    dataType.Description = Resources.DB2_Longvarbinary;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Long Varchar");
                    dataType.DisplayName = "LongVarChar";
                    dataType.Description = Resources.DB2_Longvarchar;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Long VarGraphic");
                    dataType.DisplayName = "LongVarGraphic";
                    dataType.Description = Resources.DB2_Longvargraphic;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Real");
                    dataType.QuotesNotRequired = true;
                    dataType.Description = Resources.DB2_Real;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallInt");
                    dataType.QuotesNotRequired = true;
                    dataType.Description = Resources.DB2_Smalint;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Time");
                    dataType.Description = Resources.DB2_Time;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Timestamp");
                    dataType.Description = Resources.DB2_Timestamp;
                    dataTypeList.Add(dataType);
                    // VarBinary uses the same name-plus-SqlFormat pattern as the Char For Bit Data
                    // entry and also sets LengthMandatoryField. That flag is set on DB2 VarChar,
                    // Oracle Raw and Oracle VarChar2 as well, and on no other entry.
                    dataType = new DataType("VarChar () For Bit Data", true);
                    dataType.DisplayName = "VarBinary";
                    dataType.LengthMandatoryField = true;
                    dataType.SqlFormat = "VarChar {0} For Bit Data";
                    dataType.Description = Resources.DB2_Varbinary;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarChar", true);
                    dataType.LengthMandatoryField = true;
                    dataType.Description = Resources.DB2_Varchar;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarGraphic", true);
                    dataType.Description = Resources.DB2_Vargraphic;
                    dataTypeList.Add(dataType);
                    break;
                // Oracle yields 17 entries, and none of them sets QuotesNotRequired, Length or
                // DisplayName.
                case "Oracle":
                    dataTypeList = new List<DataType>();
                    dataType = new DataType("Bfile");
                    dataType.Description = Resources.Oracle_Bfile;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Blob");
                    dataType.Description = Resources.Oracle_Blob;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Char", true);
                    dataType.Description = Resources.Oracle_Char;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Clob");
                    dataType.Description = Resources.Oracle_Clob;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Date");
                    dataType.Description = Resources.Oracle_Date;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Float");
                    dataType.Description = Resources.Oracle_Float;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Long");
                    dataType.Description = Resources.Oracle_Long;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Long Raw");
                    dataType.Description = Resources.Oracle_Longraw;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NChar", true);
                    dataType.Description = Resources.Oracle_Nchar;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NClob");
                    dataType.Description = Resources.Oracle_Nclob;
                    dataTypeList.Add(dataType);
                    // Number uses the same four-argument form and the same starting size of
                    // Precision 5, Scale 0 as Decimal and Numeric in the other providers.
                    dataType = new DataType("Number", false, true, true);
                    dataType.Description = Resources.Oracle_Number;
                    dataType.Precision = 5;
                    dataType.Scale = 0;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Raw", true);
                    dataType.LengthMandatoryField = true;
                    dataType.Description = Resources.Oracle_Raw;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("RowID");
                    dataType.Description = Resources.Oracle_Rowid;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Timestamp");
                    dataType.Description = Resources.Oracle_Timestamp;
                    dataTypeList.Add(dataType);
                    // The two zone-aware timestamp entries keep their spaced names as they are
                    // and, unlike the DB2 Long entries, get no separate DisplayName.
                    dataType = new DataType("Timestamp With Local Time Zone");
                    dataType.Description = Resources.Oracle_TimestampLocalZone;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Timestamp With Time Zone");
                    dataType.Description = Resources.Oracle_TimestampTimeZone;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarChar2", true);
                    dataType.LengthMandatoryField = true;
                    dataType.Description = Resources.Oracle_Varchar2;
                    dataTypeList.Add(dataType);
                    break;
                // Sybase yields 22 entries. The name must match exactly, so Sybase SQL Server
                // selects this case while sybase sql server matches no case.
                case "Sybase SQL Server":
                    dataTypeList = new List<DataType>();
                    dataType = new DataType("Binary", true);
                    dataType.Description = Resources.Sybase_Binary;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Bit");
                    dataType.Description = Resources.Sybase_Bit;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Char", true);
                    dataType.Description = Resources.Sybase_Char;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Date");
                    dataType.Description = Resources.Sybase_Date;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("DateTime");
                    dataType.Description = Resources.Sybase_Datetime;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Decimal");
                    dataType.Description = Resources.Sybase_Decimal;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Image");
                    dataType.Description = Resources.Sybase_Image;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Int");
                    dataType.Description = Resources.Sybase_Int;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Money");
                    dataType.Description = Resources.Sybase_Money;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("NChar", true);
                    dataType.Description = Resources.Sybase_Nchar;
                    dataTypeList.Add(dataType);
                    // Numeric is the only Sybase entry given a starting precision and scale, again
                    // 5 and 0.
                    dataType = new DataType("Numeric", false, true, true);
                    dataType.Description = Resources.Sybase_Numeric;
                    dataType.Precision = 5;
                    dataType.Scale = 0;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Real");
                    dataType.Description = Resources.Sybase_Real;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallDateTime");
                    dataType.Description = Resources.Sybase_SmallDateTime;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallInt");
                    dataType.Description = Resources.Sybase_Smallint;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SmallMoney");
                    dataType.Description = Resources.Sybase_Smallmoney;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("SysName", true);
                    dataType.Description = Resources.Sybase_Sysname;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Text");
                    dataType.Description = Resources.Sybase_Text;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("Time");
                    dataType.Description = Resources.Sybase_Time;
                    dataTypeList.Add(dataType);
                    // The stored name is lower-case timestamp while DisplayName shows TimeStamp,
                    // so code comparing names must pick the right property. This is also the only
                    // entry in the file with NotNullNotAllowed set.
                    dataType = new DataType("timestamp");
                    dataType.DisplayName = "TimeStamp";
                    dataType.NotNullNotAllowed = true;
                    dataType.Description = Resources.Sybase_Timestamp;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("TinyInt");
                    dataType.Description = Resources.Sybase_Tinyint;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarBinary", true);
                    dataType.Description = Resources.Sybase_Varbinary;
                    dataTypeList.Add(dataType);
                    dataType = new DataType("VarChar", true);
                    dataType.Description = Resources.Sybase_Varchar;
                    dataTypeList.Add(dataType);
                    // There is no default label. An unmatched name, including null (a C# switch on
                    // a null string matches no case label), leaves the empty list from the
                    // declaration. For example, GetDataTypes("MySql", state) reaches the code
                    // below with zero entries.
                    break;
            }


            // The Unknown entry is built on every call but added to the list only when the state
            // is not Create.
            dataType = new DataType("Unknown");
            // The Unknown description comes from Resources in the same way as every provider
            // entry's description.
            dataType.Description = Resources.Unknown_Datatype;
            // A design that is being edited may hold a column whose type is not in the provider
            // list, so Unknown gives that column an entry it can show. With Create, the list is
            // returned as built, and it is empty for an unmatched provider.
            if (state != WizardState.Create) {
                // List.Contains walks the list and compares with DataType's Equals, so DataType,
                // not this method, decides whether an existing entry counts as a match. For an
                // unmatched provider the list is empty, so the check always fails and Unknown is
                // added.
                if (!dataTypeList.Contains(dataType)) {
                    dataTypeList.Add(dataType);
                }
            }

            // Worked results: Oracle with Create returns 17 entries. Oracle with any other state
            // returns those 17 with Unknown appended at the end when no entry is equal to it. An
            // unmatched provider returns an empty list with Create and a list holding Unknown
            // alone in any other state.
            return dataTypeList;
        }
    }
}
