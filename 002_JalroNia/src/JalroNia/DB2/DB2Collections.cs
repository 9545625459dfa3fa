/*
 * Five DB2 metadata collections (columns, foreign keys, indexes, primary keys and procedures) each
 * describe a result table and the catalog query that fills it. For each one, AddSchemaTableColumns
 * defines the result columns once. CommandText builds a SELECT over SYSCAT catalog views, hands it
 * to the inherited BuildWithSelect, BuildWhereClause and BuildOrderBy helpers, and closes it with
 * FOR READ ONLY WITH UR. MapRowValues then adjusts each fetched row after the base mapping has
 * filled it. In every query the select list follows the same order as the result columns, so a
 * positional index in MapRowValues names the same field in both.
 */
namespace JalroNia.DB2
{
	using System;
	using System.Data.Common;

	using MiviTra.Common;

	// -- Columns
	internal class DB2ColumnsCollection : DB2MetaDataCollection {

		internal DB2ColumnsCollection() {
		}

		#region Protected Overrides

		/// <summary>
		/// Adds the columns only while the table has none, so a second call leaves the schema as it
		/// is instead of adding columns with duplicate names. The order mirrors the select list of
		/// CommandText, and MapRowValues relies on it: 14 to 16 are the type columns and 17 is the
		/// DB2 type name.
		/// </summary>
		protected override void AddSchemaTableColumns() {
			if ( SchemaTable.Columns.Count == 0 ) {
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ColumnName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.OrdinalPosition, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ColumnHasDefault, typeof( bool ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ColumnDefault, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.IsNullable, typeof( bool ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.CharacterMaximumLength, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.CharacterOctetLength, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.NumericPrecision, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.NumericPrecisionRadix, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.NumericScale, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.DatetimePrecision, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.CharacterSetName, typeof( string ) );
				// Typed as object, so the column accepts whatever GetCLRType returns for the row.
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.DataType, typeof( object ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ProviderGenericType, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ProviderDefinedType, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.NativeDataType, typeof( string ) );
			}
		}

		/// <summary>
		/// Runs the base mapping first, then rebuilds the type columns from the catalog type name.
		/// The name at index 17 is resolved by GetRealNativeTypeName and stored back at 17. From
		/// its DB2DbType come the CLR type at 14, the generic type code at 15 and the provider type
		/// code at 16. The query returns NULL or 0 for 14 to 16, so without this step those columns
		/// carry no type information.
		/// </summary>
		protected override void MapRowValues(
			object[] readerValues,
			object[] mappedValues,
			CommonCollectionQuery query ) {

			// Must come first, because the lines below read and overwrite the values this call
			// places in mappedValues.
			base.MapRowValues( readerValues, mappedValues, query );

			// Determine the type of the column.

			String	dataType = ( String ) mappedValues[ 17 ];
			object	numericScale = mappedValues[ 13 ];
			dataType = GetRealNativeTypeName( dataType, numericScale );
			// One resolved DB2DbType feeds all three type columns, so DATA_TYPE,
			// PROVIDER_GENERIC_TYPE and PROVIDER_DEFINED_TYPE are derived from the same value for
			// each row.
			DB2DbType	challengerDbType = GetNativeDbType ( dataType );

			// TABLE_SCHEMA
			if ( mappedValues[ 0 ] != null && mappedValues[ 0 ] is string ) {
				// Strips surrounding blanks from the schema name; the type test skips DBNull and
				// any value that is not a string.
				mappedValues[ 0 ] = (( string ) mappedValues[ 0 ]).Trim() ;
			}

			// DATA_TYPE
			mappedValues[ 14 ] = GetCLRType ( challengerDbType ) ;

			// PROVIDER_GENERIC_TYPE
			mappedValues[ 15 ] = ( Int32 ) GetGenericDbType ( challengerDbType );

			// PROVIDER_DEFINED_TYPE
			mappedValues[ 16 ] = ( Int32 ) challengerDbType;

			// NATIVE_DATA_TYPE
			mappedValues[ 17 ] = dataType;
		}

		#endregion

		#region Protected Overridables

		/// <summary>
		/// Builds a UNION of two catalog queries. The first lists the columns of tables and views;
		/// the second lists the columns of aliases by joining each alias to its base table while
		/// reporting the alias's own schema and name. Both halves keep a row only when the current
		/// SQLID holds database administration authority, or when SELECT, plain or grantable, was
		/// granted on the table to that user or to PUBLIC. For aliases, that grant is checked on
		/// the base table. UNION also removes rows repeated across the two halves.
		/// </summary>
		protected override string CommandText {
			get {

				// COLNO + 1 turns the catalog's zero-based column number into a one-based ordinal.
				// NUMERIC_PRECISION uses fixed digit counts for the binary number types and
				// LENGTH, the declared precision, for DECIMAL. A DECIMAL(9,2) column gives
				// precision 9 and scale 2, while an INTEGER column gives 10 and 0. Character types
				// report LENGTH as their maximum length, TIMESTAMP reports 6 as its fractional
				// precision, and the code page is returned as five-character text.
				string commandText =
				"SELECT DISTINCT "
				+ "  C.TABSCHEMA AS \"TABLE_SCHEMA\", "
				+ "  C.TABNAME AS \"TABLE_NAME\", "
				+ "  C.COLNAME AS \"COLUMN_NAME\", "
				+ "  C.COLNO + 1 AS \"ORDINAL_POSITION\", "
				+ "  CAST ( "
				+ "   CASE  "
				+ "    WHEN C.DEFAULT IS NULL THEN 0  "
				+ "    ELSE 1 "
				+ "   END "
				+ "  AS INTEGER ) AS \"COLUMN_HASDEFAULT\", "
				+ "  C.DEFAULT AS \"COLUMN_DEFAULT\", "
				+ "  CAST ( "
				+ "   CASE C.NULLS "
				+ "    WHEN 'Y' THEN 1 "
				+ "    ELSE 0 "
				+ "   END "
				+ "  AS SMALLINT) AS \"IS_NULLABLE\","
				+ "CASE "
				+ "  WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') THEN LENGTH "
				+ "  ELSE 0 "
				+ "END AS \"CHARACTER_MAXIMUM_LENGTH\", "
				+ "CAST ( "
				+ "  CASE "
				+ "   WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND C.CODEPAGE != 0 THEN LENGTH * 1 "
				+ "   WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND C.CODEPAGE  = 0 THEN LENGTH "
				+ "   ELSE 0 "
				+ "  END "
				+ "  AS INTEGER ) AS \"CHARACTER_OCTET_LENGTH\", "
				+ "  CAST ( "
				+ "   CASE  "
				+ "    WHEN C.TYPENAME = 'SMALLINT' THEN 5 "
				+ "    WHEN C.TYPENAME = 'INTEGER' THEN 10 "
				+ "    WHEN C.TYPENAME = 'BIGINT' THEN 19 "
				+ "    WHEN C.TYPENAME = 'DOUBLE' THEN 15 "
				+ "    WHEN C.TYPENAME = 'REAL' THEN 7 "
				+ "    WHEN C.TYPENAME = 'DECIMAL' THEN LENGTH "
				+ "    ELSE 0 "
				+ "   END "
				+ "  AS INTEGER ) AS \"NUMERIC_PRECISION\", "
				+ "  CAST ( 10  AS INTEGER ) AS \"NUMERIC_PRECISION_RADIX\", "
				+ "  CAST ( "
				+ "   CASE  "
				+ "    WHEN C.TYPENAME ='DECIMAL' THEN SCALE "
				+ "    ELSE 0 "
				+ "   END "
				+ "  AS INTEGER ) AS \"NUMERIC_SCALE\", "
				+ "  CAST ( "
				+ "   CASE "
				+ "    WHEN C.TYPENAME ='TIMESTAMP' THEN  "
				+ "    6 "
				+ "    ELSE 0 "
				+ "   END "
				+ "  AS INTEGER ) AS \"DATETIME_PRECISION\", "
				+ "  CAST ( C.CODEPAGE AS CHAR(5) ) AS \"CHARACTER_SET_NAME\", "
				+ "  CAST ( NULL AS INTEGER ) AS \"DATA_TYPE\", "
				+ "  CAST ( 0 AS INTEGER ) AS \"PROVIDER_GENERIC_TYPE\", "
				+ "  CAST ( 0 AS INTEGER ) AS \"PROVIDER_DEFINED_TYPE\", "
				+ "  C.TYPENAME AS \"NATIVE_DATA_TYPE\" "
				+ "FROM "
				+ "  SYSCAT.COLUMNS C JOIN "
				+ "  SYSCAT.TABLES T ON "
				+ "  C.TABSCHEMA = T.TABSCHEMA "
				+ "  AND  C.TABNAME   = T.TABNAME JOIN "
				+ "  SYSCAT.TABAUTH TA ON "
				+ "  TA.TABSCHEMA = T.TABSCHEMA "
				+ "  AND TA.TABNAME = T.TABNAME "
				+ "WHERE "
				+ "  (EXISTS ( "
				+ "   SELECT * "
				+ "   FROM SYSCAT.DBAUTH DB "
				+ "   WHERE  "
				+ "     DB.GRANTEE = CURRENT SQLID "
				+ "     AND DB.GRANTEETYPE = 'U' "
				+ "     AND DB.DBADMAUTH = 'Y') "
				+ "   OR ( "
				+ "     ( "
				+ "       ( TA.GRANTEE = CURRENT SQLID "
				+ "         AND TA.GRANTEETYPE = 'U' ) "
				+ "         OR  ( TA.GRANTEE = 'PUBLIC' ) ) "
				+ "     AND TA.SELECTAUTH IN ('Y', 'G') "
				+ "   ) "
				+ "  ) "
				+ "  AND T.TYPE IN ('T', 'V') ";

				//first WHERE condition:SYSCAT.DBAUTH.DBADMAUTH: Database administration authority. Whether this authorization name has administrative privileges. Valid values are:
				// Y 	Yes
				// N 	No

				//second WHERE condition:SYSCAT.TABAUTH.SELECTAUTH: SELECT privilege: Y to yes, N to no, or G to grantable. Empty if this row pertains to a nickname

				//TYPE: Table type: one of the following:
				//	S 	Materialized query table
				//	T 	Table
				//	V 	View
				//	W 	Typed view

				commandText = commandText
					+ "UNION "
					+ "SELECT DISTINCT "
					+ "  T.TABSCHEMA AS \"TABLE_SCHEMA\", "
					+ "  T.TABNAME AS \"TABLE_NAME\", "
					+ "  C.COLNAME AS \"COLUMN_NAME\", "
					+ "  C.COLNO + 1 AS \"ORDINAL_POSITION\", "
					+ "  CAST ( "
					+ "   CASE  "
					+ "    WHEN C.DEFAULT IS NULL THEN 0  "
					+ "    ELSE 1 "
					+ "   END "
					+ "  AS INTEGER ) AS \"COLUMN_HASDEFAULT\", "
					+ "  C.DEFAULT AS \"COLUMN_DEFAULT\", "
					+ "  CAST ( "
					+ "   CASE C.NULLS "
					+ "    WHEN 'Y' THEN 1 "
					+ "    ELSE 0 "
					+ "   END "
					+ "  AS SMALLINT) AS \"IS_NULLABLE\","
					+ "CASE "
					+ "  WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') THEN LENGTH "
					+ "  ELSE 0 "
					+ "END AS \"CHARACTER_MAXIMUM_LENGTH\", "
					+ "CAST ( "
					+ "  CASE "
					+ "   WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND C.CODEPAGE != 0 THEN LENGTH * 1 "
					+ "   WHEN C.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND C.CODEPAGE  = 0 THEN LENGTH "
					+ "   ELSE 0 "
					+ "  END "
					+ "  AS INTEGER ) AS \"CHARACTER_OCTET_LENGTH\", "
					+ "  CAST ( "
					+ "   CASE  "
					+ "    WHEN C.TYPENAME ='SMALLINT' THEN  "
					+ "    5 "
					+ "    WHEN C.TYPENAME ='INTEGER' THEN  "
					+ "    10 "
					+ "    WHEN C.TYPENAME ='BIGINT' THEN  "
					+ "    19 "
					+ "    WHEN C.TYPENAME ='DOUBLE' THEN  "
					+ "    15 "
					+ "    WHEN C.TYPENAME ='REAL' THEN  "
					+ "    7 "
					+ "    WHEN C.TYPENAME ='DECIMAL' THEN  "
					+ "    LENGTH "
					+ "    ELSE 0 "
					+ "   END "
					+ "  AS INTEGER ) AS \"NUMERIC_PRECISION\", "
					+ "  CAST ( 10  AS INTEGER ) AS \"NUMERIC_PRECISION_RADIX\", "
					+ "  CAST ( "
					+ "   CASE  "
					+ "    WHEN C.TYPENAME ='DECIMAL' THEN SCALE "
					+ "    ELSE 0 "
					+ "   END "
					+ "  AS INTEGER ) AS \"NUMERIC_SCALE\", "
					+ "  CAST ( "
					+ "   CASE "
					+ "    WHEN C.TYPENAME ='TIMESTAMP' THEN  "
					+ "    6 "
					+ "    ELSE 0 "
					+ "   END "
					+ "  AS INTEGER ) AS \"DATETIME_PRECISION\", "
					+ "  CAST ( C.CODEPAGE AS CHAR(5) ) AS \"CHARACTER_SET_NAME\", "
					+ "  CAST ( NULL AS INTEGER ) AS \"DATA_TYPE\", "
					+ "  CAST ( 0 AS INTEGER ) AS \"PROVIDER_GENERIC_TYPE\", "
					+ "  CAST ( 0 AS INTEGER ) AS \"PROVIDER_DEFINED_TYPE\", "
					+ "  C.TYPENAME AS \"NATIVE_DATA_TYPE\" "
					+ "FROM "
					+ "  SYSCAT.COLUMNS C JOIN "
					+ "  SYSCAT.TABLES T ON "
					+ "  C.TABSCHEMA = T.BASE_TABSCHEMA "
					+ "  AND C.TABNAME = T.BASE_TABNAME JOIN "
					+ "  SYSCAT.TABAUTH TA ON "
					+ "  TA.TABSCHEMA = T.BASE_TABSCHEMA "
					+ "  AND TA.TABNAME = T.BASE_TABNAME "
					+ "WHERE "
					+ "  (EXISTS ( "
					+ "   SELECT * "
					+ "   FROM SYSCAT.DBAUTH DB "
					+ "   WHERE  "
					+ "     DB.GRANTEE = CURRENT SQLID "
					+ "     AND DB.GRANTEETYPE = 'U' "
					+ "     AND DB.DBADMAUTH = 'Y') "
					+ "   OR ( "
					+ "     ( "
					+ "       ( TA.GRANTEE = CURRENT SQLID "
					+ "         AND TA.GRANTEETYPE = 'U' ) "
					+ "         OR ( TA.GRANTEE = 'PUBLIC' ) ) "
					+ "     AND TA.SELECTAUTH IN ('Y', 'G') "
					+ "   ) "
					+ "  ) "
					+ "  AND T.TYPE = 'A' ";
				//TYPE: Table type: one of the following:
				//	A 	Alias

				commandText = BuildWithSelect( commandText );

				commandText += BuildWhereClause();

				// 0, 1 and 3 are the select-list positions of TABLE_SCHEMA, TABLE_NAME and
				// ORDINAL_POSITION.
				commandText += BuildOrderBy( 0, 1, 3 );

				// Closes the statement with a read-only cursor and uncommitted-read isolation. It
				// comes last, after the ORDER BY text, so the catalog is read without waiting on
				// locks held by other transactions.
				commandText += "FOR READ ONLY WITH UR";

				return commandText;
			}
		}

		#endregion
	}

	// -- ForeignKeys
	internal class DB2ForeignKeysCollection : DB2MetaDataCollection {

		internal DB2ForeignKeysCollection() {
		}

		#region Protected Overrides

		protected override void AddSchemaTableColumns() {
			if ( SchemaTable.Columns.Count == 0 ) {
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PkTableSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PkTableName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PkColumnName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FkTableSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FkTableName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FkColumnName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Ordinal, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.UpdateRule, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.DeleteRule, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PkName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FkName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Deferrability, typeof( string ) );
			}
		}

		/// <summary>
		/// After the base mapping, trims the two schema values: the referenced table's schema at
		/// index 0 and the referencing table's at index 3. Names, ordinals and rule texts pass
		/// through unchanged.
		/// </summary>
		protected override void MapRowValues(
			object[] readerValues,
			object[] mappedValues,
			CommonCollectionQuery query ) {

			base.MapRowValues( readerValues, mappedValues, query );

			// PK_TABLE_SCHEMA
			if ( mappedValues[ 0 ] != null && mappedValues[ 0 ] is string ) {
				mappedValues[ 0 ] = (( string ) mappedValues[ 0 ]).Trim() ;
			}

			// FK_TABLE_SCHEMA
			if ( mappedValues[ 3 ] != null && mappedValues[ 3 ] is string ) {
				mappedValues[ 3 ] = (( string ) mappedValues[ 3 ]).Trim() ;
			}
		}

		#endregion

		#region Protected Overridables

		/// <summary>
		/// Pairs each foreign key column with the parent key column at the same position.
		/// SYSCAT.REFERENCES supplies the constraint, F holds its own columns and P holds the
		/// columns of the referenced key named by REFKEYNAME. The join on equal COLSEQ lines them
		/// up, so a foreign key (A, B) referencing a key (X, Y) yields two rows: A with X at
		/// ordinal 1 and B with Y at ordinal 2.
		/// </summary>
		protected override string CommandText {
			get {

				// UPDATE_RULE and DEFERRABILITY are the same constant text on every row.
				// DELETE_RULE maps the catalog codes A and R to NO ACTION, C to CASCADE and N to
				// SET NULL; any other code falls through the CASE and yields NULL.
				string commandText =
					"SELECT DISTINCT "
					+ "R.REFTABSCHEMA AS  \"PK_TABLE_SCHEMA\", " //Owner of the referenced table
					+ "R.REFTABNAME   AS  \"PK_TABLE_NAME\", " //Name of the referenced table
					+ "P.COLNAME      AS  \"PK_COLUMN_NAME\", " //Column name in the parent key

					+ "R.TABSCHEMA    AS  \"FK_TABLE_SCHEMA\", " //Owner of the table

					+ "R.TABNAME      AS  \"FK_TABLE_NAME\", " //Name of the table

					+ "F.COLNAME      AS  \"FK_COLUMN_NAME\", " //Column name in the foreign key

					+ "F.COLSEQ       AS  \"ORDINAL\", " //Sequence number of column within the foreign key

					+ "CAST "
					+ "('NO ACTION' "
					+ "AS VARCHAR(18)) AS \"UPDATE_RULE\", "//Action applied to the foreign key when the SQL operation is update

					+ "CAST( "
					+ "  CASE "
					+ "    WHEN  R.DELETERULE = 'A' " //Action applied to the foreign key when the SQL operation is delete
					+ "      OR  R.DELETERULE = 'R' "
					+ "     THEN 'NO ACTION' "
					+ "    WHEN  R.DELETERULE = 'C' THEN 'CASCADE' "
					+ "    WHEN  R.DELETERULE = 'N' THEN 'SET NULL' "
					+ "   END "
					+ "AS VARCHAR(18) ) AS \"DELETE_RULE\", "

					+ "P.CONSTNAME    AS  \"PK_NAME\", " //PK name
					+ "F.CONSTNAME    AS  \"FK_NAME\", " //FK name

					+ "CAST ('NOT DEFERRABLE' AS VARCHAR(18)) AS \"DEFERRABILITY\" "
					+ "FROM SYSCAT.REFERENCES R INNER JOIN SYSCAT.KEYCOLUSE F "
					+ " ON"
					+ "  R.TABSCHEMA   = F.TABSCHEMA"
					+ "  AND R.TABNAME     = F.TABNAME"
					+ "  AND R.CONSTNAME   = F.CONSTNAME "
					+ "INNER JOIN SYSCAT.KEYCOLUSE P "
					+ " ON"
					+ "  R.REFTABSCHEMA = P.TABSCHEMA"
					+ "  AND R.REFTABNAME   = P.TABNAME"
					+ "  AND R.REFKEYNAME   = P.CONSTNAME"
					+ "  AND F.COLSEQ       = P.COLSEQ ";

				commandText = BuildWithSelect( commandText );

				commandText += BuildWhereClause();

				// 0 and 1 are the select-list positions of PK_TABLE_SCHEMA and PK_TABLE_NAME.
				commandText += BuildOrderBy( 0, 1 );

				commandText += "FOR READ ONLY WITH UR";

				return commandText;
			}
		}

		#endregion

	}

	// -- Indexes
	internal class DB2IndexesCollection : DB2MetaDataCollection {

		internal DB2IndexesCollection() {
		}

		#region Protected Overrides

		protected override void AddSchemaTableColumns() {
			if ( SchemaTable.Columns.Count == 0 ) {
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.IndexSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.IndexName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PrimaryKey, typeof( bool ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Unique, typeof( bool ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Clustered, typeof( bool ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Type, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FillFactor, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.InitialSize, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Nulls, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.NullCollation, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.OrdinalPosition, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ColumnName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Collation, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Cardinality, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Pages, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.FilterCondition, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Integrated, typeof( bool ) );
			}
		}

		/// <summary>
		/// Trims the table schema at index 0 and the index schema at index 2; every other value
		/// keeps what the base mapping produced.
		/// </summary>
		protected override void MapRowValues(
			object[] readerValues,
			object[] mappedValues,
			CommonCollectionQuery query ) {

			base.MapRowValues( readerValues, mappedValues, query );

			// TABLE_SCHEMA
			if ( mappedValues[ 0 ] != null && mappedValues[ 0 ] is string ) {
				mappedValues[ 0 ] = (( string ) mappedValues[ 0 ]).Trim() ;
			}

			// INDEX_SCHEMA
			if ( mappedValues[ 2 ] != null && mappedValues[ 2 ] is string ) {
				mappedValues[ 2 ] = (( string ) mappedValues[ 2 ]).Trim() ;
			}
		}

		#endregion

		#region Protected Overridables

		/// <summary>
		/// Joins each index to its key columns, so an index over three columns yields three rows,
		/// with ORDINAL_POSITION taken from COLSEQ. PRIMARY_KEY is 1 only for UNIQUERULE P, and
		/// UNIQUE is 1 for P or U. CLUSTERED and INTEGRATED are both derived from INDEXTYPE CLUS,
		/// so the two always hold the same value. TYPE is the constant OTHER, and fill factor,
		/// initial size, null handling, cardinality, pages and filter condition are NULL on every
		/// row. COLLATION maps COLORDER A and D to ASC and DESC, and gives NULL for any other code.
		/// </summary>
		protected override string CommandText {
			get {

				string commandText =
					"SELECT DISTINCT "
					+ "I.TABSCHEMA                  AS  \"TABLE_SCHEMA\", "
					+ "I.TABNAME                    AS  \"TABLE_NAME\", "
					+ "I.INDSCHEMA                  AS  \"INDEX_SCHEMA\", "
					+ "I.INDNAME                    AS  \"INDEX_NAME\", "
					+ "CAST( CASE WHEN I.UNIQUERULE = 'P' THEN 1 ELSE 0 END AS SMALLINT) AS \"PRIMARY_KEY\", "
					+ "CAST( CASE WHEN I.UNIQUERULE = 'P' OR I.UNIQUERULE = 'U' THEN 1 ELSE 0 END AS SMALLINT) AS \"UNIQUE\", "
					+ "CAST( CASE WHEN I.INDEXTYPE = 'CLUS' THEN 1 ELSE  0 END AS SMALLINT ) AS  \"CLUSTERED\", "
					+ "CAST('OTHER' AS VARCHAR(8) ) AS  \"TYPE\", "
					+ "CAST( NULL AS INTEGER)       AS  \"FILL_FACTOR\", "
					+ "CAST( NULL AS INTEGER)       AS  \"INITIAL_SIZE\", "
					+ "CAST( NULL AS VARCHAR(16))   AS  \"NULLS\", "
					+ "CAST( NULL AS VARCHAR(8) )   AS  \"NULL_COLLATION\", "

					+ "CAST( IC.COLSEQ AS INTEGER)  AS  \"ORDINAL_POSITION\", "
					+ "IC.COLNAME                   AS  \"COLUMN_NAME\", "
					+ "CAST( "
					+ "  CASE "
					+ "    WHEN IC.COLORDER = 'A' THEN 'ASC' "
					+ "    WHEN IC.COLORDER = 'D' THEN 'DESC' "
					+ "    ELSE  NULL "
					+ "  END AS VARCHAR(8) )         AS  \"COLLATION\", "
					+ "CAST( NULL AS INTEGER)       AS  \"CARDINALITY\", "
					+ "CAST( NULL AS INTEGER)       AS  \"PAGES\", "
					+ "CAST( NULL AS VARCHAR(8) )   AS  \"FILTER_CONDITION\", "
					+ "CAST( "
					+ "    CASE "
					+ "      WHEN I.INDEXTYPE = 'CLUS' THEN 1 "
					+ "      ELSE  0 "
					+ "    END "
					+ "  AS SMALLINT ) AS  \"INTEGRATED\" "
					+ "FROM SYSCAT.INDEXES I "
					+ "  INNER JOIN SYSCAT.INDEXCOLUSE IC "
					+ "  ON "
					+ "  I.INDSCHEMA   = IC.INDSCHEMA "
					+ "  AND I.INDNAME     = IC.INDNAME ";

				commandText = BuildWithSelect( commandText );

				commandText += BuildWhereClause();

				// 5, 7, 2, 3 and 12 are the select-list positions of UNIQUE, TYPE, INDEX_SCHEMA,
				// INDEX_NAME and ORDINAL_POSITION.
				commandText += BuildOrderBy( 5, 7, 2, 3, 12 );

                commandText += "FOR READ ONLY WITH UR";



				return commandText;
			}
		}

		#endregion

	}

	// -- PrimaryKeys
	internal class DB2PrimaryKeysCollection : DB2MetaDataCollection {

		internal DB2PrimaryKeysCollection() {
		}

		#region Protected Overrides

		protected override void AddSchemaTableColumns() {
			if ( SchemaTable.Columns.Count == 0 ) {
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableSchema, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.TableName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.ColumnName, typeof( string ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.Ordinal, typeof( int ) );
				SchemaTable.Columns.Add( CommonMetaDataColumnNames.PkName, typeof( string ) );
			}
		}

		/// <summary>
		/// Only the table schema at index 0 is trimmed; the constraint name at index 4 is left as
		/// fetched.
		/// </summary>
		protected override void MapRowValues(
			object[] readerValues,
			object[] mappedValues,
			CommonCollectionQuery query ) {

			base.MapRowValues( readerValues, mappedValues, query );

			// TABLE_SCHEMA
			if ( mappedValues[ 0 ] != null && mappedValues[ 0 ] is string ) {
				mappedValues[ 0 ] = (( string ) mappedValues[ 0 ]).Trim() ;
			}
		}

		#endregion

		#region Protected Overridables

		/// <summary>
		/// The schema and table name join the indexes to the key columns, and only columns of the
		/// table's primary key constraint are kept; the UNIQUERULE = 'P' filter restricts the
		/// result to tables that have a primary key index. DISTINCT then
		/// folds the rows repeated by each index of such a table.
		/// </summary>
		protected override string CommandText {
			get {

				// The inner query carries its own WHERE clause before the inherited helpers add
				// their text. A table whose primary key is (ID, CODE) yields two rows, ORDINAL 1
				// for ID and 2 for CODE, both with the constraint name as PK_NAME.
				string commandText =
					"SELECT DISTINCT "
					+ "I.TABSCHEMA   AS  \"TABLE_SCHEMA\", "
					+ "I.TABNAME     AS  \"TABLE_NAME\", "
					+ "P.COLNAME     AS  \"COLUMN_NAME\", "
					+ "P.COLSEQ      AS  \"ORDINAL\", "
					+ "P.CONSTNAME   AS  \"PK_NAME\" "
					+ "FROM SYSCAT.INDEXES I "
					+ "INNER JOIN SYSCAT.KEYCOLUSE P "
					+ "  ON "
					+ "  I.TABSCHEMA    = P.TABSCHEMA "
					+ "  AND I.TABNAME      = P.TABNAME "
					+ "WHERE  "
					+ "  I.UNIQUERULE = 'P' "
					+ "  AND EXISTS ( SELECT * FROM SYSCAT.TABCONST TC "
					+ "    WHERE TC.TABSCHEMA = P.TABSCHEMA AND TC.TABNAME = P.TABNAME "
					+ "    AND TC.CONSTNAME = P.CONSTNAME AND TC.TYPE = 'P' ) ";

				commandText = BuildWithSelect( commandText );

				commandText += BuildWhereClause();

				// 0 and 1 are the select-list positions of TABLE_SCHEMA and TABLE_NAME.
				commandText += BuildOrderBy( 0, 1 );

				commandText += "FOR READ ONLY WITH UR ";

				return commandText;
			}
		}

		#endregion

	}

    // -- Procedures
    internal class DB2ProceduresCollection : DB2MetaDataCollection
    {
        internal DB2ProceduresCollection()
        {
        }

        #region Protected Overrides

        protected override void AddSchemaTableColumns()
        {
            if ( SchemaTable.Columns.Count == 0 )
            {
                SchemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
                SchemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
                SchemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureType, typeof(string));
                SchemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureDefinition, typeof(string));
                SchemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
            }
        }

        /// <summary>
        /// Trims only the schema at index 0; the definition text and the remarks are passed on as
        /// fetched.
        /// </summary>
        protected override void MapRowValues(
			object[] readerValues,
			object[] mappedValues,
			CommonCollectionQuery query
			) 
		{
            base.MapRowValues(readerValues, mappedValues, query);

            // PROCEDURE_SCHEMA
            if (mappedValues[0] != null && mappedValues[0] is string) 
            {
                mappedValues[0] = ((string)mappedValues[0]).Trim();
            }
        }

        #endregion

        #region Protected Overridables

        /// <summary>
        /// Lists procedures and functions in one result through UNION ALL, labelling each row
        /// PROCEDURE or FUNCTION in PROCEDURE_TYPE. UNION ALL keeps every row, so a procedure and a
        /// function with the same schema and name both appear. PROCEDURE_DEFINITION holds the
        /// catalog text only for routines whose LANGUAGE is SQL and is NULL for all others.
        /// </summary>
        protected override string CommandText
        {
            get
            {
                string commandText =
                    "SELECT " +
                    "   P.PROCSCHEMA   AS \"PROCEDURE_SCHEMA\", " +
                    "   P.PROCNAME     AS \"PROCEDURE_NAME\", " +
                    "   CAST('PROCEDURE' as VARCHAR(18) ) AS \"PROCEDURE_TYPE\", " +
                    "   CAST( " +
                    "      CASE " +
                    "        WHEN  P.LANGUAGE = 'SQL' " +
                    "           THEN P.TEXT " +
                    "        ELSE " +
                    "           NULL ";

				// The definition is cast to LONG VARCHAR when ServerIsOldUDB is set and to
				// CLOB(1M) otherwise. The same flag is tested again for the function half, so both
				// halves of the UNION ALL give the column the same type.
				if ( Session.Communication.ServerIsOldUDB ) 
				{
					commandText += "     END AS LONG VARCHAR ) AS \"PROCEDURE_DEFINITION\", ";
				} 
				else 
				{
					// CLOB(1M) sizes the definition column at one megabyte, 1,048,576 bytes.
					commandText += "     END AS CLOB(1M) ) AS \"PROCEDURE_DEFINITION\", ";
				}

				commandText += 
                    "   P.REMARKS               AS \"DESCRIPTION\" " +
                    "FROM SYSCAT.PROCEDURES P " +
                    "UNION ALL " +
                    "SELECT " +
                    "   F.FUNCSCHEMA      AS \"PROCEDURE_SCHEMA\", " +
                    "   F.FUNCNAME        AS \"PROCEDURE_NAME\", " +
                    "   CAST('FUNCTION' AS VARCHAR(18) ) AS \"PROCEDURE_TYPE\", " +
                    "   CAST( " +
                    "      CASE " +
                    "        WHEN  F.LANGUAGE = 'SQL' " +
                    "           THEN F.BODY " +
                    "        ELSE " +
                    "           NULL ";

				if ( Session.Communication.ServerIsOldUDB ) 
				{
					commandText += "     END AS LONG VARCHAR ) AS \"PROCEDURE_DEFINITION\", ";
				} 
				else 
				{
					commandText += "     END AS CLOB(1M) ) AS \"PROCEDURE_DEFINITION\", ";
				}

				commandText +=
                    "     F.REMARKS         AS \"DESCRIPTION\" " +
                    "FROM SYSCAT.FUNCTIONS F ";

                // Unlike the other collections, this call passes false as BuildWithSelect's second
                // argument, and the query itself has no DISTINCT.
                commandText = BuildWithSelect(commandText, false );

                commandText += BuildWhereClause();

                // 0 and 1 are the select-list positions of PROCEDURE_SCHEMA and PROCEDURE_NAME.
                commandText += BuildOrderBy(0, 1);

                commandText += "FOR READ ONLY WITH UR";

                return commandText;
            }
        }

        #endregion
    }
}
