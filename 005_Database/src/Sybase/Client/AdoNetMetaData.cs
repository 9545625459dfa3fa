/*
 * Each class turns one ADO.NET schema collection request into a call to a catalog stored procedure
 * and shapes that procedure's result rows into a metadata DataTable. DefineColumns declares the
 * output columns. PrepareCommand reads the caller's restrictions through GetRestriction, inlines
 * them as quoted literals (or NULL when absent) and stores the command text in holder.Command.
 * FilterRow then decides whether a result row, given as an object array, is kept, and FillRow
 * copies or converts its values into the output row. Some classes also save state in
 * PrepareCommand that FilterRow later reads: whether a name contained a pattern character, and the
 * raw name to compare against.
 */
using System;
using System.Security;
using System.Data;

namespace Sybase.Client
{
	using Database.Common;
	using MiviTra.Common;

	/// <summary>
	/// Summary description for TablesMetaData.
	/// </summary>
	internal sealed class TablesMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the view name and {1} the owner; the qualifier is NULL and the type argument is
		/// fixed to a double-quoted list holding 'VIEW'.
		/// </summary>
		private const string ProcedureStatement = "sp_tables {0}, {1}, NULL, \"'VIEW'\"";
		private const string JdbcMetadataStatement = "sp_jdbc_tables {0}, {1}, NULL, \"'VIEW'\"";

		/// <summary>
		/// Set by PrepareCommand when the view restriction contains % or _, and read by FilterRow,
		/// so PrepareCommand must run before any row is filtered.
		/// </summary>
		private bool _boolRestricted;
		/// <summary>
		/// Set by PrepareCommand when the owner restriction contains % or _; it makes FilterRow
		/// compare result column 1 with _strUname.
		/// </summary>
		private bool _strRestricted;
		/// <summary>
		/// Raw owner restriction as the caller gave it, without quoting; it may be null.
		/// </summary>
		private String _strUname;
		/// <summary>
		/// Raw view restriction, used only when _boolRestricted is true.
		/// </summary>
		private String _tableVname;

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
		}

		/// <summary>
		/// Restrictions: catalog, owner, view. A name with a wildcard character is matched by
		/// the server as a pattern, so the rows are also compared with it exactly.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			bool ownerWild, viewWild;
			// Restriction 1 is the owner and 2 the view. A null restriction becomes the unquoted
			// word null, so the procedure receives SQL NULL for that argument.
			string owner = QuoteStringWithWildcard((string)GetRestriction(1), out ownerWild);
			string view = QuoteStringWithWildcard((string)GetRestriction(2), out viewWild);
			this._strRestricted = ownerWild;
			this._strUname = (string)GetRestriction(1);
			this._boolRestricted = viewWild;
			this._tableVname = (string)GetRestriction(2);
			// The view goes first and the owner second. Example: restrictions (null, "dbo", "v%")
			// give sp_tables 'v%', 'dbo', NULL, "'VIEW'".
			holder.Command = CreateCommand(String.Format(ProcedureStatement, view, owner));
		}

		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			// Rows are compared only when the restriction had a pattern character. The comparison
			// is an exact, case-insensitive match with the raw text. Example: owner "d_o" keeps a
			// row whose owner is "D_O", but drops a row whose owner is "dbo".
			if (this._strRestricted)
			{
				if (String.Compare((String)values[1], _strUname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			if (this._boolRestricted)
			{
				if (String.Compare((String)values[2], _tableVname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Summary description for TablePrivilegesMetaData.
	/// </summary>
	internal sealed class TablePrivilegesMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the table name and {1} the owner; the qualifier is passed as NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_table_privileges {0}, {1}, NULL";

		/// <summary>
		/// The procedure's columns in order: qualifier, owner, table, grantor, grantee, privilege,
		/// is_grantable.
		/// </summary>
		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Grantor, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Grantee, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PrivilegeType, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.IsGrantable, typeof(String));
		}

		/// <summary>
		/// Restrictions: catalog, owner, table.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			// Restriction 2 (table) fills {0} and restriction 1 (owner) fills {1}. QuoteOrDefault
			// doubles embedded quotes, so O'Hara becomes 'O''Hara', and it substitutes the bare
			// word NULL when a restriction is absent.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, QuoteOrDefault(2, "NULL"), QuoteOrDefault(1, "NULL")));
		}
	}

	/// <summary>
	/// Summary description for ProcedureColumnsMetaData.
	/// </summary>
	internal sealed class ProcedureColumnsMetaData : MetaDataCommandBase
	{
#pragma warning disable 1591
		/// <summary>
		/// {0} is the procedure name, {1} the owner and {2} the parameter name; the qualifier is
		/// NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_sproc_columns {0}, {1}, NULL, {2}";
        /// <summary>
        /// These are positions in the sp_sproc_columns row as FillRow reads them. Some are used
        /// under other names: MaxQualifierIndex (14) supplies the ordinal position and
        /// MaxTableIndex (11) the nullability flag, while other positions are written as literals.
        /// </summary>
        private const int MinQualifierIndex = 0;
        private const int MinSchemaIndex = 1;
        private const int MinTableIndex = 2;
        private const int MinColumnIndex = 3;
        private const int MaxQualifierIndex = 14;
        private const int MaxSchemaIndex = 4;
		private const int MaxTableIndex = 11;
        private const int SqlTypeIndex = 6;
		private const int TypeNameIndex = 7;
		private const int IdentityIndex = 9;
		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ParameterName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ParameterType, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(System.Boolean));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(System.Object));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(String));
		}

		/// <summary>
		/// Restrictions: catalog, owner, procedure, parameter. A named procedure's text is read
		/// first, so that its parameters' directions can be taken from it.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			if (GetRestriction(2) != null)
				ReadObjectDefinition((string)GetRestriction(2));
			// Restriction 2 is the procedure, 1 the owner and 3 the parameter. With only the
			// procedure "p" given, the call is sp_sproc_columns 'p', NULL, NULL, NULL.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, QuoteOrDefault(2, "NULL"), QuoteOrDefault(1, "NULL"), QuoteOrDefault(3, "NULL")));
		}

		/// <summary>
		/// From the sp_sproc_columns row: the procedure (without its group number), the parameter,
		/// its position, kind (column_type: 1 in, 2 in/out, 4 out, 5 return) and type.
		/// </summary>
		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			// The collection is cached because every assignment below looks up its column index by
			// name.
			DataColumnCollection columns = this._MetaDataTable.Columns;
			string procedure = (string)values[MinTableIndex];
			// A procedure in a group is reported as name;number. For example, "myproc;1" has ';'
			// at index 6, so the name written is "myproc". Without ';', IndexOf gives -1 and the
			// whole name is kept.
			int group = procedure.IndexOf(';');
			row[columns.IndexOf(CommonMetaDataColumnNames.ProcedureCatalog)] = values[MinQualifierIndex];
			row[columns.IndexOf(CommonMetaDataColumnNames.ProcedureSchema)] = values[MinSchemaIndex];
			row[columns.IndexOf(CommonMetaDataColumnNames.ProcedureName)] = group < 0 ? procedure : procedure.Substring(0, group);
			row[columns.IndexOf(CommonMetaDataColumnNames.ParameterName)] = values[MinColumnIndex];
			// Convert.ToInt32 needs a non-null value here; a DBNull would make it throw
			// InvalidCastException.
			row[columns.IndexOf(CommonMetaDataColumnNames.OrdinalPosition)] = Convert.ToInt32(values[MaxQualifierIndex]);
			// From the procedure's text where it was read, otherwise from the column type.
			int kind = Convert.ToInt32(values[4]);
			// GetParameterDirection returns only Input, Output or Unknown. Input forces kind 1 and
			// Output forces kind 4. Unknown, which is returned when no definition text is held or
			// the name is not found in it, leaves the column's value in place, so INOUT can only
			// come from the column.
			switch (GetParameterDirection((string)values[MinColumnIndex]))
			{
				case ParameterDirectionKind.Input: kind = 1; break;
				case ParameterDirectionKind.Output: kind = 4; break;
			}
			// Mapping: 2 gives INOUT and 4 gives OUT. Any other value, including 1 and the return
			// kind 5, gives IN.
			switch (kind)
			{
				case 2: row[columns.IndexOf(CommonMetaDataColumnNames.ParameterType)] = "INOUT"; break;
				case 4: row[columns.IndexOf(CommonMetaDataColumnNames.ParameterType)] = "OUT"; break;
				default: row[columns.IndexOf(CommonMetaDataColumnNames.ParameterType)] = "IN"; break;
			}
			// Any non-zero value means nullable. A DBNull here would make Convert.ToInt32 throw.
			row[columns.IndexOf(CommonMetaDataColumnNames.IsNullable)] = Convert.ToInt32(values[MaxTableIndex]) != 0;
			string typeName = (string)values[6];
			// ParseDbType strips an IDENTITY suffix and falls back to VarChar for names that are
			// not enum members. That fallback also decides the CLR and generic types written
			// below.
			SybaseDbType type = ParseDbType(typeName);
			// Precision, radix and scale are written only when the server supplied them; otherwise
			// their slots are left untouched.
			if (!(values[7] is DBNull))
				row[columns.IndexOf(CommonMetaDataColumnNames.NumericPrecision)] = Convert.ToInt32(values[7]);
			if (!(values[10] is DBNull))
				row[columns.IndexOf(CommonMetaDataColumnNames.NumericPrecisionRadix)] = Convert.ToInt32(values[10]);
			if (!(values[9] is DBNull))
				row[columns.IndexOf(CommonMetaDataColumnNames.NumericScale)] = Convert.ToInt32(values[9]);
			// The DataType column is typed Object but receives the CLR type's full name as a
			// string, for example "System.Int32" for Int.
			row[columns.IndexOf(CommonMetaDataColumnNames.DataType)] = ToClrType(type).FullName;
			// Two numbers are stored: the generic DbType that BindValue derives from the Sybase
			// type, and the SybaseDbType enum value itself.
			row[columns.IndexOf(CommonMetaDataColumnNames.ProviderGenericType)] = (int)BindValue.FromSybaseType(type).DbType;
			row[columns.IndexOf(CommonMetaDataColumnNames.ProviderDefinedType)] = (int)type;
			row[columns.IndexOf(CommonMetaDataColumnNames.NativeDataType)] = typeName;
		}

		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			// Position 3 holds the parameter name, the same value FillRow writes as ParameterName.
			// A null name compares as non-equal, so that row is kept.
			if (String.Compare((String)values[3], "RETURN_VALUE", StringComparison.InvariantCultureIgnoreCase) == 0)
				// filter out extra RETURN_VALUE column
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Summary description for ProceduresMetaData.
	/// </summary>
	internal sealed class ProceduresMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the procedure name and {1} the owner; the qualifier is NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_stored_procedures {0}, {1}, NULL";
		/// <summary>
		/// True when the procedure restriction contains % or _; FilterRow then compares names
		/// exactly against _procVname.
		/// </summary>
		private bool _boolRestricted;
		/// <summary>
		/// True when the owner restriction contains % or _; FilterRow then compares column 1
		/// against _strUname.
		/// </summary>
		private bool _strRestricted;
		private String _strUname;
		private String _procVname;

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(String));
		}

		/// <summary>
		/// Restrictions: catalog, owner, procedure.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			bool ownerWild, procedureWild;
			string owner = QuoteStringWithWildcard((string)GetRestriction(1), out ownerWild);
			string procedure = QuoteStringWithWildcard((string)GetRestriction(2), out procedureWild);
			this._strRestricted = ownerWild;
			this._strUname = (string)GetRestriction(1);
			this._boolRestricted = procedureWild;
			this._procVname = (string)GetRestriction(2);
			// Example: restrictions (null, "dbo", "get%") give sp_stored_procedures 'get%', 'dbo',
			// NULL.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, procedure, owner));
		}

		/// <summary>
		/// The catalog, owner and the procedure's name without its group number (";1").
		/// </summary>
		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			// Position 2 holds the name with its group suffix. For example, "p;2" is written as
			// "p", and a name without ';' is written whole.
			string name = (string)values[2];
			int group = name.IndexOf(';');
			row[0] = values[0];
			row[1] = values[1];
			row[2] = group < 0 ? name : name.Substring(0, group);
		}
		/// <summary>
		/// Besides the exact comparisons for pattern restrictions, a row is dropped when its base
		/// name equals the previously accepted one, so "p;1" followed by "p;2" yields only "p".
		/// Only adjacent rows are compared.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			if (this._strRestricted)
			{
				if (String.Compare((String)values[1], _strUname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			// The Remove below needs a ';' in the name. Without one, IndexOf gives -1 and Remove
			// throws ArgumentOutOfRangeException.
			String curProcName = (String)values[2];
			curProcName = curProcName.Remove(curProcName.IndexOf(';')); // the procedure name inside the catalog may be terminated with ';1' etc. which we need to ignore
			if (this._boolRestricted)
			{
				if (String.Compare(curProcName, _procVname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}

			// The comparison ignores case, so "P" directly after "p" is also dropped.
			if (String.Compare(curProcName, this.lastProcName, StringComparison.InvariantCultureIgnoreCase) == 0)
				return false;

			this.lastProcName = curProcName;
			return true;
		}

		/// <summary>
		/// Holds the base name of the last accepted row. It starts empty, so the first non-empty
		/// name passes.
		/// </summary>
		private String lastProcName = "";
	}

	/// <summary>
	/// Summary description for PrimaryKeysMetaData.
	/// </summary>
	internal sealed class PrimaryKeysMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the table and {1} the owner; the qualifier is NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_pkeys {0}, {1}, NULL";
		private const string JdbcMetadataStatement = "sp_jdbc_primarykey NULL, {1}, {0}";

		/// <summary>
		/// Restrictions: owner, table.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			// Restriction 1 (table) fills {0} and restriction 0 (owner) fills {1}. Example:
			// ("dbo", "orders") gives sp_pkeys 'orders', 'dbo', NULL.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL")));
		}
		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Ordinal, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(String));
		}

		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableCatalog)] = values[0];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableSchema)] = values[1];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableName)] = values[2];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.ColumnName)] = values[3];
			// The key sequence at position 4 goes through ValueConverter rather than
			// Convert.ToInt32.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Ordinal)] = ValueConverter.ToNullableInt32(values[4]);
			// The key name at position 5 is copied only when IsOptionSet reports Flag2; otherwise
			// the PkName slot is not assigned here.
			if (this.IsOptionSet(SybaseFlagOptions.Flag2))
				row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkName)] = values[5];
		}
	}

	/// <summary>
	/// Summary description for IndexInfoMetaData.
	/// </summary>
	internal class IndexInfoMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// sp_statistics runs between set ANSINULL off and set ANSINULL on within a single command
		/// text. {0} is the table, {1} the owner and {2} the index name; the qualifier is NULL.
		/// </summary>
		private const string ProcedureStatement = "set ANSINULL off execute sp_statistics {0}, {1}, NULL, {2} set ANSINULL on";

		/// <summary>
		/// Restrictions: catalog, owner, table, index.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			// Restriction 2 is the table, 1 the owner and 3 the index. Absent restrictions become
			// the bare word NULL.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, QuoteOrDefault(2, "NULL"), QuoteOrDefault(1, "NULL"), QuoteOrDefault(3, "NULL")));
		}

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.IndexSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.IndexName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Unique, typeof(System.Boolean));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Clustered, typeof(System.Boolean));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Type, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Collation, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Cardinality, typeof(System.Int64));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Pages, typeof(System.Int32));
		}

		/// <summary>
		/// Statistics on index, do NOT accept ones without index.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			// Position 5 is the index name, so a row with DBNull there describes no index.
			if (values[5] == DBNull.Value)
				// there is no index, ignore it.
				return false;
			return true;
		}

		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableCatalog)] = values[0];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableSchema)] = values[1];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.TableName)] = values[2];
			// The index schema is taken from the owner column, the same value as TableSchema.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.IndexSchema)] = values[1];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.IndexName)] = values[5];
			// Position 3 is read as a non-unique flag: 0 gives Unique true and any other number
			// gives false. A DBNull result passes through unchanged.
			Object obj = ValueConverter.ToNullableInt32(values[3]);
			if (obj != DBNull.Value)
			{
				if ((Int32)obj == 0)
				{
					obj = true;
				}
				else
				{
					obj = false;
				}
			}
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Unique)] = obj;
			// Position 6 is the index type code: 2 gives "HASH" and any other number gives
			// "OTHER". Null stays null.
			obj = ValueConverter.ToNullableInt32(values[6]);
			if (obj != DBNull.Value)
			{
				if ((Int32)obj == 2)
				{
					obj = "HASH";
				}
				else
				{
					obj = "OTHER";
				}
			}
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Type)] = obj;
			// The same position 6 is read again for Clustered: 1 gives true and any other number
			// gives false. So a code-1 row is "OTHER" and clustered, while a code-2 row is "HASH"
			// and not clustered.
			obj = ValueConverter.ToNullableInt32(values[6]);
			if (obj != DBNull.Value)
			{
				// type 1 is clustered index
				if ((Int32)obj == 1)
				{
					obj = true;
				}
				else
				{
					obj = false;
				}
			}
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Clustered)] = obj;
			// Position 7 is the column's position within the index and position 8 the column name.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.OrdinalPosition)] = ValueConverter.ToNullableInt32(values[7]);
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.ColumnName)] = values[8];
			// Position 9 holds the sort order. "A" or "a" becomes "ASC" and "D" or "d" becomes
			// "DESC"; any other string, a non-string value or DBNull is stored unchanged.
			obj = values[9];
			if (obj != DBNull.Value)
			{
				string iobj = obj as string;
				if (iobj != null)
				{
					if (StringComparer.InvariantCultureIgnoreCase.Equals(iobj, "A"))
					{
						obj = "ASC";
					}
					else if (StringComparer.InvariantCultureIgnoreCase.Equals(iobj, "D"))
					{
						obj = "DESC";
					}
				}
			}
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Collation)] = obj;
			// Cardinality is widened to Int64 and pages kept as Int32, matching the column types
			// declared in DefineColumns.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Cardinality)] = ValueConverter.ToNullableInt64(values[10]);
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Pages)] = ValueConverter.ToNullableInt32(values[11]);
		}
	}


	/// <summary>
	/// Summary description for ForeignKeysMetaData.
	/// </summary>
	internal class ForeignKeysMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// The arguments are primary-key table, owner and NULL qualifier, followed by foreign-key
		/// table, owner and NULL qualifier.
		/// </summary>
		private const string ProcedureStatement = "sp_fkeys {0}, {1}, NULL, {2}, {3}, NULL";
		private const string JdbcMetadataStatement = "sp_jdbc_fkeys {0}, {1}, NULL, {2}, {3}, NULL";

		/// <summary>
		/// Restrictions: the owner and table of the primary key, the owner and table of the
		/// foreign key.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			// Restrictions 1 and 0 are the primary-key table and owner; 3 and 2 are the
			// foreign-key table and owner. Example: ("dbo", "orders", null, null) gives sp_fkeys
			// 'orders', 'dbo', NULL, NULL, NULL, NULL.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), QuoteOrDefault(3, "NULL"), QuoteOrDefault(2, "NULL")));
		}

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkTableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkTableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkTableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkColumnName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.FkTableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.FkTableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.FkTableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.FkColumnName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.Ordinal, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.UpdateRule, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.DeleteRule, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.FkName, typeof(String));
		}

		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableCatalog)] = values[0];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableSchema)] = values[1];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableName)] = values[2];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkColumnName)] = values[3];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableCatalog)] = values[4];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableSchema)] = values[5];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableName)] = values[6];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkColumnName)] = values[7];
			// Position 8 is the column's sequence within the key. Positions 9 and 10 are the
			// update and delete rules, copied without translation.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Ordinal)] = ValueConverter.ToNullableInt32(values[8]);
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.UpdateRule)] = values[9];
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.DeleteRule)] = values[10];
			// The primary-key name comes from position 12 and the foreign-key name from position
			// 11, in that crossed order. Otherwise both are written as DBNull.
			if (this._use12CatSchema)
			{
				row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkName)] = values[12];
				row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkName)] = values[11];
			}
			else
			{
				row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.PkName)] = DBNull.Value;
				row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.FkName)] = DBNull.Value;
			}
		}

		/// <summary>
		/// Initialized to true and not reassigned in this class, so the name branch above is the
		/// one taken.
		/// </summary>
		private bool _use12CatSchema = true;
	}

	/// <summary>
	/// Summary description for TablesByTypeMetaData.
	/// </summary>
	internal class TablesByTypeMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the table name, {1} the owner and {2} the quoted type list or NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_tables {0}, {1}, NULL, {2}";
		private const string JdbcMetadataStatement = "sp_jdbc_tables {0}, {1}, NULL, {2}";

		private bool _boolRestricted;
		private bool _strRestricted;
		private String _strUname;
		private String _tableVname;

		/// <summary>
		/// Restrictions: owner, table, table type. A name with a wildcard character is
		/// matched by the server as a pattern, so the rows are also compared with it exactly.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			bool ownerWild, tableWild;
			// Here restriction 0 is the owner and 1 the table, unlike TablesMetaData, which reads
			// 1 and 2.
			string owner = QuoteStringWithWildcard((string)GetRestriction(0), out ownerWild);
			string table = QuoteStringWithWildcard((string)GetRestriction(1), out tableWild);
			this._strRestricted = ownerWild;
			this._strUname = (string)GetRestriction(0);
			this._boolRestricted = tableWild;
			this._tableVname = (string)GetRestriction(1);
			string type = (string)GetRestriction(2);
			// The type is wrapped as a double-quoted list with one single-quoted entry. Single
			// quotes are doubled and double quotes removed. Example: TABLE gives "'TABLE'", and
			// A'B gives "'A''B'". A null type passes NULL.
			string types = type == null ? "NULL" : "\"'" + type.Replace("'", "''").Replace("\"", "") + "'\"";
			// Example: ("dbo", "t%", "TABLE") gives sp_tables 't%', 'dbo', NULL, "'TABLE'".
			holder.Command = CreateCommand(String.Format(ProcedureStatement, table, owner, types));
		}

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableType, typeof(String));
		}

		/// <summary>
		/// The comparisons apply only to a pattern restriction and are exact and case-insensitive.
		/// Column 1 is the owner and column 2 the table.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			if (this._strRestricted)
			{
				if (String.Compare((String)values[1], _strUname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			if (this._boolRestricted)
			{
				if (String.Compare((String)values[2], _tableVname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Summary description for SchemaNamesMetaData.
	/// </summary>
	internal class SchemaNamesMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// The call takes no restrictions. It returns one row per object listed, and nothing
		/// removes repeated owners, so an owner can appear once per object.
		/// </summary>
		private const string ProcedureStatement = "sp_tables '', '%', '', null";

		/// <summary>
		/// The owners, listed by sp_tables; the restriction (owner) is applied by FilterRow.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			// The command text is fixed; the owner restriction is applied only while filtering.
			holder.Command = CreateCommand(ProcedureStatement);
		}

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.SchemaName, typeof(String));
		}

		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			// A null restriction keeps every row. Otherwise the owner in column 1 must equal it,
			// ignoring case by ordinal rules rather than the invariant culture used elsewhere in
			// this file.
			if ((String)GetRestriction(0) == null ||
				String.Compare((String)values[1], (String)GetRestriction(0), StringComparison.OrdinalIgnoreCase) == 0)
				return true;
			return false;
		}

		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			// Only the owner at position 1 is kept.
			row[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.SchemaName)] = values[1];
		}
	}


	/// <summary>
	/// Summary description for ColumnsMetaData.
	/// </summary>
	internal class ColumnsMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// {0} is the table name, {1} the owner and {2} the column name; the qualifier is NULL.
		/// </summary>
		private const string ProcedureStatement = "sp_columns {0}, {1}, NULL, {2}";
        /// <summary>
        /// Positions in the sp_columns row. FillRow reads the first five through these names and
        /// the rest by literal index.
        /// </summary>
        private const int MinQualifierIndex = 0;
        private const int MinSchemaIndex = 1;
        private const int MinTableIndex = 2;
        private const int MinColumnIndex = 3;
        private const int MaxColumnIndex = 18;
		private const int CharMaxLengthIdx = 14;
		private const int IdentityIndex			= 19;
        private const int SqlTypeIndex = 5;
		private const int NullableIndex = 17;
		private const int IsNullableIndex = 17;
		private const int TypeNameIndex = 6;
		private const int ColsizeIndex = 8;
		private const int CharOctetLengthIdx = 8;
		private bool _boolRestricted;
		private bool _strRestricted;
		private String _strUname;
		private String _tableVname;

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ColumnDefault, typeof(String));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(System.Boolean));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.DatetimePrecision, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(System.Object));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(String));
		}

		/// <summary>
		/// Restrictions: catalog, owner, table, column. The flags pair with the row columns
		/// FilterRow compares them to: the owner with column 1, the table with column 2.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			bool ownerWild, tableWild;
			string owner = QuoteStringWithWildcard((string)GetRestriction(1), out ownerWild);
			string table = QuoteStringWithWildcard((string)GetRestriction(2), out tableWild);
			// In this class _tableVname receives the owner restriction and _strUname the table
			// restriction. FilterRow reads them in the same crossed way.
			this._strRestricted = ownerWild;
			this._tableVname = (string)GetRestriction(1);
			this._boolRestricted = tableWild;
			this._strUname = (string)GetRestriction(2);
			// Restriction 2 (table) fills {0}, 1 (owner) fills {1} and 3 (column) fills {2}.
			holder.Command = CreateCommand(String.Format(ProcedureStatement, table, owner, QuoteOrDefault(3, "NULL")));
		}

		/// <summary>
		/// From the sp_columns row: qualifier, owner, table and column name, the type name and
		/// its length, precision, radix and scale, nullability, default and position.
		/// </summary>
		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			DataColumnCollection columns = this._MetaDataTable.Columns;
			row[columns.IndexOf(CommonMetaDataColumnNames.TableCatalog)] = values[MinQualifierIndex];
			row[columns.IndexOf(CommonMetaDataColumnNames.TableSchema)] = values[MinSchemaIndex];
			row[columns.IndexOf(CommonMetaDataColumnNames.TableName)] = values[MinTableIndex];
			row[columns.IndexOf(CommonMetaDataColumnNames.ColumnName)] = values[MinColumnIndex];
			// Position 18 is the ordinal position; a DBNull there makes Convert.ToInt32 throw.
			row[columns.IndexOf(CommonMetaDataColumnNames.OrdinalPosition)] = Convert.ToInt32(values[MaxColumnIndex]);
			// Position 14 is copied into ColumnDefault, and position 10 becomes IsNullable, where
			// any non-zero value means true.
			row[columns.IndexOf(CommonMetaDataColumnNames.ColumnDefault)] = values[14];
			row[columns.IndexOf(CommonMetaDataColumnNames.IsNullable)] = Convert.ToInt32(values[10]) != 0;
			string typeName = (string)values[5];
			SybaseDbType type = ParseDbType(typeName);
			Type clrType = ToClrType(type);
			// String-mapped types take position 7 as both maximum and octet length; for example, a
			// varchar of length 30 gives 30 and 30. Other types fill precision from position 6
			// only when it is not null, and radix (9) and scale (8) are read only inside that
			// branch.
			if (clrType == typeof(string))
			{
				row[columns.IndexOf(CommonMetaDataColumnNames.CharacterMaximumLength)] = Convert.ToInt32(values[7]);
				row[columns.IndexOf(CommonMetaDataColumnNames.CharacterOctetLength)] = Convert.ToInt32(values[7]);
			}
			else if (!(values[6] is DBNull))
			{
				row[columns.IndexOf(CommonMetaDataColumnNames.NumericPrecision)] = Convert.ToInt32(values[6]);
				if (!(values[9] is DBNull))
					row[columns.IndexOf(CommonMetaDataColumnNames.NumericPrecisionRadix)] = Convert.ToInt32(values[9]);
				if (!(values[8] is DBNull))
					row[columns.IndexOf(CommonMetaDataColumnNames.NumericScale)] = Convert.ToInt32(values[8]);
			}
			// The DataType column receives the CLR type's full name, for example "System.String"
			// for VarChar.
			row[columns.IndexOf(CommonMetaDataColumnNames.DataType)] = clrType.FullName;
			row[columns.IndexOf(CommonMetaDataColumnNames.ProviderGenericType)] = (int)BindValue.FromSybaseType(type).DbType;
			row[columns.IndexOf(CommonMetaDataColumnNames.ProviderDefinedType)] = (int)type;
			row[columns.IndexOf(CommonMetaDataColumnNames.NativeDataType)] = typeName;
		}

		/// <summary>
		/// Column 1 is compared with _tableVname, which holds the owner, and column 2 with
		/// _strUname, which holds the table. Both comparisons are exact and case-insensitive, and
		/// only happen when the matching restriction had a pattern character.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			if (this._strRestricted)
			{
				if (String.Compare((String)values[1], _tableVname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			if (this._boolRestricted)
			{
				if (String.Compare((String)values[2], _strUname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Summary description for ColumnsSchemaMetaData.
	/// </summary>
	internal class ColumnsSchemaMetaData : MetaDataCommandBase
	{
		/// <summary>
		/// Same sp_columns call as ColumnsMetaData, but with restrictions one position lower and
		/// output columns named from MetaDataNames.
		/// </summary>
		private const string ProcedureStatement = "sp_columns {0}, {1}, NULL, {2}";
		private const int MinQualifierIndex = 0;
		private const int MinSchemaIndex = 1;
		private const int MinTableIndex = 2;
		private const int MinColumnIndex = 3;
		private const int MaxColumnIndex = 18;
		private const int IdentityIndex = 19;
		private const int SqlTypeIndex = 5;
		private const int ColsizeIndex = 7;
		private const int TypeNameIndex = 6;
		private const int ScaleIndex = 8;
		private bool _boolRestricted;
		private bool _strRestricted;
		private String _tableVname;
		private String _strUname;

		protected override void DefineColumns()
		{
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.Ordinal, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.Nullable, typeof(System.Boolean));
			this._MetaDataTable.Columns.Add(MetaDataNames.NativeDataType, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.Length, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.Precision, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.Scale, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.UserDataType, typeof(String));
			this._MetaDataTable.Columns.Add(MetaDataNames.ProviderDataType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.ProviderDbType, typeof(System.Int32));
			this._MetaDataTable.Columns.Add(MetaDataNames.FrameworkDataType, typeof(String));
		}

		/// <summary>
		/// Restrictions: owner, table, column. A name with a wildcard character is matched by the
		/// server as a pattern, so the rows are also compared with it exactly.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder)
		{
			bool ownerWild, tableWild;
			// Restriction 0 is the owner, 1 the table and 2 the column; null restrictions become
			// SQL NULL.
			string owner = QuoteStringWithWildcard((string)GetRestriction(0), out ownerWild);
			string table = QuoteStringWithWildcard((string)GetRestriction(1), out tableWild);
			this._strRestricted = ownerWild;
			this._strUname = (string)GetRestriction(0);
			this._boolRestricted = tableWild;
			this._tableVname = (string)GetRestriction(1);
			holder.Command = CreateCommand(String.Format(ProcedureStatement, table, owner, QuoteOrDefault(2, "NULL")));
		}

		/// <summary>
		/// From the sp_columns row: the names, position, nullability, type (native and user type),
		/// length, precision and scale.
		/// </summary>
		protected override void FillRow(object[] values, object[] row, CommandHolder index)
		{
			DataColumnCollection columns = this._MetaDataTable.Columns;
			row[columns.IndexOf(MetaDataNames.Catalog)] = values[MinQualifierIndex];
			row[columns.IndexOf(MetaDataNames.Schema)] = values[MinSchemaIndex];
			row[columns.IndexOf(MetaDataNames.Table)] = values[MinTableIndex];
			row[columns.IndexOf(MetaDataNames.Name)] = values[MinColumnIndex];
			// The ordinal goes through ValueConverter rather than Convert.ToInt32.
			row[columns.IndexOf(MetaDataNames.Ordinal)] = ValueConverter.ToNullableInt32(values[MaxColumnIndex]);
			// Position 10 is the nullability flag; any non-zero value means true.
			row[columns.IndexOf(MetaDataNames.Nullable)] = Convert.ToInt32(values[10]) != 0;
			string typeName = (string)values[5];
			SybaseDbType type = ParseDbType(typeName);
			row[columns.IndexOf(MetaDataNames.NativeDataType)] = typeName;
			// Both NativeDataType and UserDataType receive the same type name from position 5,
			// including any IDENTITY suffix, because ParseDbType's stripped copy is not written
			// back.
			row[columns.IndexOf(MetaDataNames.UserDataType)] = typeName;
			// Length is read from position 7, precision from 6 and scale from 8.
			row[columns.IndexOf(MetaDataNames.Length)] = ValueConverter.ToNullableInt32(values[ColsizeIndex]);
			row[columns.IndexOf(MetaDataNames.Precision)] = ValueConverter.ToNullableInt32(values[6]);
			row[columns.IndexOf(MetaDataNames.Scale)] = ValueConverter.ToNullableInt32(values[ScaleIndex]);
			// ProviderDataType is the SybaseDbType value, ProviderDbType the generic DbType from
			// BindValue, and FrameworkDataType the CLR type's full name.
			row[columns.IndexOf(MetaDataNames.ProviderDataType)] = (int)type;
			row[columns.IndexOf(MetaDataNames.ProviderDbType)] = (int)BindValue.FromSybaseType(type).DbType;
			row[columns.IndexOf(MetaDataNames.FrameworkDataType)] = ToClrType(type).FullName;
		}

		protected override bool FilterRow(object[] values, CommandHolder index)
		{
			if (this._strRestricted)
			{
				if (String.Compare((String)values[1], _strUname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			if (this._boolRestricted)
			{
				if (String.Compare((String)values[2], _tableVname, StringComparison.InvariantCultureIgnoreCase) != 0)
					return false;
			}
			return true;
		}
	}
}
