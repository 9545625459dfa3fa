using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	#region Server Parameters Determination
	internal abstract class SchemaCommandBase : SchemaTableBuilder
	{
		internal const string Revision = "$Revision:   1.17.3.0  $";

		/// <summary>
		/// Returns null when options is not a SQLServerSession.
		/// </summary>
		protected SQLServerSession Session
		{
			get
			{
				return options as SQLServerSession;
			}
		}

		/// <summary>
		/// A null value becomes the bare keyword null, unquoted. Single quotes are doubled. When
		/// escapeWildcards is set, % and _ are bracketed so LIKE treats them literally. Example:
		/// a_b'c with escaping gives 'a[_]b''c'.
		/// </summary>
		protected static string QuoteLiteral(string value, bool escapeWildcards)
		{
			if (value == null)
				return "null";

			string escaped = "";
			for (int length = value.Length, i = 0; i < length; i++)
			{
				char c = value[i];
				if (escapeWildcards && (c == '%' || c == '_'))
				{
					escaped = escaped + "[" + c + "]";
					continue;
				}
				if (c == '\'')
					escaped += "''";
				else
					escaped += c;
			}
			return "'" + escaped + "'";
		}

		/// <summary>
		/// Restrictions get quote doubling but no wildcard bracketing. The default is returned
		/// verbatim, so callers must pass ready-to-use SQL text.
		/// </summary>
		protected string QuoteOrDefault(int index, string defaultValue)
		{
			string restriction = GetRestriction(index);
			if (restriction != null)
				return "'" + restriction.Replace("'", "''") + "'";
			return defaultValue;
		}

		/// <summary>
		/// Types not listed, including UniqueIdentifier, map to object.
		/// </summary>
		internal static Type GetClrType(SQLServerDbType dbType)
		{
			switch (dbType)
			{
				case SQLServerDbType.Bit:
					return typeof(bool);
				case SQLServerDbType.Binary:
				case SQLServerDbType.Image:
				case SQLServerDbType.Timestamp:
				case SQLServerDbType.VarBinary:
				case SQLServerDbType.VarBinaryMax:
					return typeof(byte[]);
				case SQLServerDbType.Char:
				case SQLServerDbType.NChar:
				case SQLServerDbType.NText:
				case SQLServerDbType.NVarChar:
				case SQLServerDbType.Text:
				case SQLServerDbType.VarChar:
				case SQLServerDbType.VarCharMax:
				case SQLServerDbType.NVarCharMax:
				case SQLServerDbType.Xml:
					return typeof(string);
				case SQLServerDbType.DateTime:
				case SQLServerDbType.SmallDateTime:
					return typeof(DateTime);
				case SQLServerDbType.Decimal:
				case SQLServerDbType.Money:
				case SQLServerDbType.Numeric:
				case SQLServerDbType.SmallMoney:
					return typeof(decimal);
				case SQLServerDbType.Float:
					return typeof(double);
				case SQLServerDbType.Real:
					return typeof(float);
				case SQLServerDbType.BigInt:
					return typeof(long);
				case SQLServerDbType.Int:
					return typeof(int);
				case SQLServerDbType.SmallInt:
					return typeof(short);
				case SQLServerDbType.TinyInt:
					return typeof(byte);
				default:
					return typeof(object);
			}
		}

		/// <summary>
		/// NVarCharMax and Xml use 1073741823 bytes, which is int.MaxValue / 2 rounded down
		/// (2147483647 / 2), matching two-byte characters. Their column size is int.MaxValue. Other
		/// types leave both values unchanged.
		/// </summary>
		protected static void ApplyMaxLengths(SQLServerDbType dbType, ref object columnSize, ref object octetLength)
		{
			switch (dbType)
			{
				case SQLServerDbType.VarCharMax:
				case SQLServerDbType.VarBinaryMax:
					columnSize = int.MaxValue;
					octetLength = int.MaxValue;
					return;
				case SQLServerDbType.NVarCharMax:
				case SQLServerDbType.Xml:
					columnSize = int.MaxValue;
					octetLength = 1073741823;
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Types not listed keep the size passed in. Fixed-width types get their storage size in
		/// bytes, for example 8 for BigInt and 16 for UniqueIdentifier. Decimal and Numeric always
		/// report 17, regardless of precision.
		/// </summary>
		protected static object GetSizeForType(SQLServerDbType dbType, object size)
		{
			switch (dbType)
			{
				case SQLServerDbType.VarCharMax:
				case SQLServerDbType.VarBinaryMax:
					size = int.MaxValue;
					break;
				case SQLServerDbType.NVarCharMax:
				case SQLServerDbType.Xml:
					size = 1073741823;
					break;
				case SQLServerDbType.Decimal:
				case SQLServerDbType.Numeric:
					size = 17;
					break;
				case SQLServerDbType.Float:
					size = 8;
					break;
				case SQLServerDbType.Real:
					size = 4;
					break;
				case SQLServerDbType.BigInt:
					size = 8;
					break;
				case SQLServerDbType.Int:
					size = 4;
					break;
				case SQLServerDbType.SmallInt:
					size = 2;
					break;
				case SQLServerDbType.TinyInt:
					size = 1;
					break;
				case SQLServerDbType.Bit:
					size = 1;
					break;
				case SQLServerDbType.DateTime:
					size = 8;
					break;
				case SQLServerDbType.SmallDateTime:
					size = 4;
					break;
				case SQLServerDbType.Money:
					size = 8;
					break;
				case SQLServerDbType.SmallMoney:
					size = 4;
					break;
				case SQLServerDbType.Timestamp:
					size = 8;
					break;
				case SQLServerDbType.UniqueIdentifier:
					size = 16;
					break;
			}
			return size;
		}

		/// <summary>
		/// Direction codes 4 and 5 both report RETURNVALUE. Any other code gives UNKNOWN.
		/// </summary>
		protected string GetDirectionName(short direction)
		{
			switch (direction)
			{
				case 1:
					return "INPUT";
				case 2:
					return "INPUTOUTPUT";
				case 4:
				case 5:
					return "RETURNVALUE";
				default:
					return "UNKNOWN";
			}
		}
	}

	internal sealed class TablePrivilegesCommand : SchemaCommandBase
	{
		/// <summary>
		/// The placeholders are filled with already quoted SQL text. The third argument is passed
		/// as a literal NULL.
		/// </summary>
		private const string SP_TABLE_PRIVILEGES_STMT = "sp_table_privileges {0}, {1}, NULL";
	}

	internal sealed class ProcedureParamsCommand : SchemaCommandBase
	{
		/// <summary>
		/// Arguments are passed by name, so the order of the placeholders does not have to follow
		/// the procedure's parameter order.
		/// </summary>
		private const string SYS_PROCEDURE_PARAMETERS_STMT = "sp_procedure_params_managed @procedure_name={0}, @procedure_schema={1}, @parameter_name={2}";
		/// <summary>
		/// These are column ordinals in the procedure's result set, not in the schema table. They
		/// are not sequential and must match the server's result layout.
		/// </summary>
		private const int PORDER__SPECIFIC_NAME = 0;
		private const int PORDER__SPECIFIC_CATALOG = 1;
		private const int PORDER__SPECIFIC_SCHEMA = 2;
		private const int PORDER__PROCEDURE = 3;
		private const int PORDER__DATATYPE = 4;
		private const int PORDER__SPECIFIC_NAME_2 = 5;
		private const int PORDER__PARAMETER_MODE = 8;
		private const int PORDER__PARAMETER_NAME = 10;
		private const int PORDER__IS_RESULT = 11;

		private const int PORDER__BASE_DATETIME_PRECISION = 15;
		private const int PORDER__CHARACTER_MAXIMUM_LENGTH = 12;
		private const int PORDER__NUMERIC_PRECISION = 13;

		/// <summary>
		/// The order of these Add calls fixes the column order of the returned schema table.
		/// Consumers reading by position depend on it.
		/// </summary>
		protected override void AddColumnSet()
		{
			DataTable schemaTable = table;
			schemaTable.Columns.Add(ColumnNames.SpecificCatalog, typeof(string));
			schemaTable.Columns.Add(ColumnNames.SpecificSchema, typeof(string));
			schemaTable.Columns.Add(ColumnNames.SpecificName, typeof(string));
			schemaTable.Columns.Add(ColumnNames.ParameterMode, typeof(string));
			schemaTable.Columns.Add(ColumnNames.OrdinalPosition, typeof(int));
			schemaTable.Columns.Add(ColumnNames.ParameterName, typeof(string));
			schemaTable.Columns.Add(ColumnNames.IsResult, typeof(bool));
			schemaTable.Columns.Add(ColumnNames.CharacterMaximumLength, typeof(int));
			schemaTable.Columns.Add(ColumnNames.NumericPrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.NumericScale, typeof(int));
			schemaTable.Columns.Add(ColumnNames.DateTimePrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.NativeDataType, typeof(int));
			schemaTable.Columns.Add(ColumnNames.ParameterDefault, typeof(object));
			schemaTable.Columns.Add(ColumnNames.MinimumRequiredDataType, typeof(int));
			schemaTable.Columns.Add(ColumnNames.BaseDateTimePrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.SpecificName2, typeof(string));
		}
	}

	internal sealed class ProcedureColumnsCommand : SchemaCommandBase
	{
		private const string SP_SPROC_COLUMNS_STMT =
			"sp_sproc_columns {0}, {1}, NULL, {2}";

		/// <summary>
		/// Ordinals refer to the result of sp_sproc_columns, whose layout differs from
		/// sp_procedure_params_managed. The two sets must not be mixed.
		/// </summary>
		private const int PORDER__SPECIFIC_NAME = 0;
		private const int PORDER__SPECIFIC_CATALOG = 1;
		private const int PORDER__SPECIFIC_SCHEMA = 2;
		private const int PORDER__PROCEDURE = 3;
		private const int PORDER__DATATYPE = 4;
		private const int PORDER__BUFLEN = 17;
		private const int PORDER__COLUMN_TYPE = 6;
		private const int PORDER__IS_RESULT = 7;

		private const int PORDER__CHARACTER_OCTET_LENGTH = 18;
		private const int PORDER__PRECISION = 16;
		private const int PORDER__SCALE = 9;

		/// <summary>
		/// Same layout as the parameter command minus CharacterMaximumLength, so positions after
		/// IsResult shift by one between the two tables.
		/// </summary>
		protected override void AddColumnSet()
		{
			DataTable schemaTable = table;
			schemaTable.Columns.Add(ColumnNames.SpecificCatalog, typeof(string));
			schemaTable.Columns.Add(ColumnNames.SpecificSchema, typeof(string));
			schemaTable.Columns.Add(ColumnNames.SpecificName, typeof(string));
			schemaTable.Columns.Add(ColumnNames.ParameterMode, typeof(string));
			schemaTable.Columns.Add(ColumnNames.OrdinalPosition, typeof(int));
			schemaTable.Columns.Add(ColumnNames.ParameterName, typeof(string));
			schemaTable.Columns.Add(ColumnNames.IsResult, typeof(bool));
			schemaTable.Columns.Add(ColumnNames.NumericPrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.NumericScale, typeof(int));
			schemaTable.Columns.Add(ColumnNames.DateTimePrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.NativeDataType, typeof(int));
			schemaTable.Columns.Add(ColumnNames.ParameterDefault, typeof(object));
			schemaTable.Columns.Add(ColumnNames.MinimumRequiredDataType, typeof(int));
			schemaTable.Columns.Add(ColumnNames.BaseDateTimePrecision, typeof(int));
			schemaTable.Columns.Add(ColumnNames.SpecificName2, typeof(string));
		}
	}
	#endregion
}
