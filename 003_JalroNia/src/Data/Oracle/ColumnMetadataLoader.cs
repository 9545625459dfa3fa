/*
 * Builds the column metadata collection for Oracle. A query over ALL_TAB_COLUMNS yields one row
 * per column, with derived length, precision and scale. MapRow then fills four extra type columns
 * from the Oracle type name. AddTableColumns declares thirteen columns, and the first nine follow
 * the query's nine select items in order because MapRow copies source values by position. Prepare
 * puts the three filter values into the SQL and stores it as the text of the command that
 * CreateBinding returns.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class ColumnMetadataLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// The inner select computes the aliases and the outer WHERE filters on them, because a
		/// select-list alias can only be referenced from an enclosing query. DATA_LENGTH falls back
		/// to CHAR_COL_DECL_LENGTH for character types and to 2147483647 (Int32.MaxValue) for LOB,
		/// BFILE and LONG types. A NUMBER column with no declared precision gets precision 38 and
		/// scale 127 through NVL, while a DATE column gets 0 for both. Names starting with BIN$ are
		/// Oracle recycle-bin entries for dropped tables.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " OWNER TABLE_SCHEMA, " +
			                            " TABLE_NAME, " +
			                            " COLUMN_NAME, " +
			                            " COLUMN_ID ORDINAL_POSITION, " +
			                            " DECODE(NULLABLE, 'N', 0, 1) IS_NULLABLE, " +
																	" DATA_TYPE, " +
																	" DECODE(DATA_TYPE, 'BFILE', 2147483647"
			                            + ", 'BLOB', 2147483647"
			                            + ", 'CHAR', CHAR_COL_DECL_LENGTH, 'CLOB', 2147483647"
			                            + ", 'LONG', 2147483647"
			                            + ", 'LONG RAW', 2147483647"
			                            + ", 'NCHAR', CHAR_COL_DECL_LENGTH," +
			                              "'NCLOB', 2147483647," +
			                              "'NVARCHAR2', CHAR_COL_DECL_LENGTH, " +
			                              " 'VARCHAR', CHAR_COL_DECL_LENGTH," +
			                              " 'VARCHAR2', CHAR_COL_DECL_LENGTH," +
																		" DATA_LENGTH) DATA_LENGTH, " +
			                            " DECODE(" +
			                            " DATA_TYPE, " +
			                            " 'BINARY_DOUBLE', 15, " +
			                            " 'BINARY_FLOAT', 7, " +
			                            " 'FLOAT', 38, " +
			                            " 'NUMBER', NVL(DATA_PRECISION, 38)," +
																	" 0) NUMERIC_PRECISION, " +
			                            " DECODE(DATA_TYPE, 'NUMBER', NVL(DATA_SCALE, 127), 'FLOAT', 127, 0) NUMERIC_SCALE" +
																	" FROM ALL_TAB_COLUMNS " +
																	" WHERE " +
			                              " TABLE_NAME NOT LIKE 'BIN$%') " +
																	" COLUMNS " +
																	"WHERE " +
			                            " TABLE_SCHEMA = {0} AND " +
			                            " TABLE_NAME = {1} AND " +
			                            " COLUMN_NAME = {2} " +
			                            "ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";

		/// <summary>
		/// Order matters here. The first nine columns line up with TABLE_SCHEMA through
		/// NUMERIC_SCALE in Query. The last four have no source column and are filled in MapRow.
		/// </summary>
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Table, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.OrdinalPosition, typeof(int));
			Table.Columns.Add(MetadataColumns.IsNullable, typeof(bool));
			Table.Columns.Add(MetadataColumns.TypeName, typeof(string));
			Table.Columns.Add(MetadataColumns.DataLength, typeof(int));
			Table.Columns.Add(MetadataColumns.NumericPrecision, typeof(int));
			Table.Columns.Add(MetadataColumns.NumericScale, typeof(int));
			Table.Columns.Add(MetadataColumns.SimpleTypeName, typeof(string));
			Table.Columns.Add(MetadataColumns.ProviderDbType, typeof(int));
			Table.Columns.Add(MetadataColumns.ProviderType, typeof(int));
			Table.Columns.Add(MetadataColumns.NetType, typeof(string));
		}

		/// <summary>
		/// Each QuoteOrDefault index matches the placeholder it feeds, and the returned text is
		/// inserted into the SQL as is, so it must be a complete SQL expression. Any literal brace
		/// added to Query would have to be doubled for string.Format.
		/// </summary>
		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);
			string column = QuoteOrDefault(2, ColumnNames.Column);

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, column);
		}

		/// <summary>
		/// Copies one reader row into the target row by position. At the DATA_TYPE slot it derives
		/// the four extra type columns from the normalized type name.
		/// </summary>
		protected override void MapRow(object[] sourceValues, object[] targetValues, CommandFactory commandFactory)
		{
			int count = sourceValues.Length;
			// Looked up each time MapRow runs; DATA_TYPE is the only source column that is not
			// copied unchanged.
			int typeIndex = Reader.GetOrdinal("DATA_TYPE");
			bool anyTimestampWTZValues = false;
			for (int i = 0; i < count; ++i)
			{
				if (i != typeIndex)
					targetValues[i] = sourceValues[i];
				else
				{
					string originalType = (string) sourceValues[typeIndex];
					// The normalized name replaces the raw DATA_TYPE value in TypeName, is also
					// stored in SimpleTypeName, and drives the OracleDbType lookup below.
					string type = OracleSchemaCollectionBase.NormalizeTypeName(originalType);
					targetValues[i] = type;
					OracleDbType oracleDbType = OracleTypeInfo.GetDbType(type);
					OracleTypeInfo cls = OracleTypeInfo.FromDbType(oracleDbType);
					// NetType holds the string form of whatever GetClrType returns for the
					// provider type.
					string dbType = OracleSchemaCollectionBase.GetClrType(oracleDbType).ToString();
					targetValues[Table.Columns.IndexOf(MetadataColumns.SimpleTypeName)] = type;
					targetValues[Table.Columns.IndexOf(MetadataColumns.ProviderDbType)] = oracleDbType;
					targetValues[Table.Columns.IndexOf(MetadataColumns.ProviderType)] = cls.GetProviderType();
					targetValues[Table.Columns.IndexOf(MetadataColumns.NetType)] = dbType;
					if (oracleDbType == OracleDbType.TimestampWithTZ)
						anyTimestampWTZValues = true;
				}
			}
			// This runs after the loop because DATA_LENGTH comes right after DATA_TYPE in the
			// source row, so setting it inside the branch would be overwritten by the next copy. A
			// TimestampWithTZ column therefore reports length 50 regardless of the dictionary
			// value.
			if (anyTimestampWTZValues)
				targetValues[Table.Columns.IndexOf(MetadataColumns.DataLength)] = 50;
		}
	}
}
