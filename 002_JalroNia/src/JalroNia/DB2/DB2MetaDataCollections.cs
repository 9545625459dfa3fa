 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{
    using System;
    using System.Data;
    using System.Text;
    using System.Data.Common;
    using MiviTra.Common;

    /// <summary>
    /// This is the base class for all the DB2 MetaData Collections
    /// </summary>
    internal abstract class DB2MetaDataCollection : CommonMetaDataCollection
    {
        /// <summary>
        /// Maps generic MetaData column ordinals to DB2 MetaData column ordinals
        /// </summary>
        protected int[] m_columnMapping;
        private DataTable m_restrictionTable;
        private int m_whereClauseCount;
        /// <summary>
        /// The name of the catalog that the connection was opened with.
        /// </summary>
        protected string m_catalogName = string.Empty;
        /// <summary>
        /// When true, catalog queries use the SYSIBM schema instead of the session's catalog
        /// schema.
        /// </summary>
        protected bool m_useCSPs = true;
        /// <summary>
        /// Whether the connection user has DBADM privileges
        /// </summary>
        protected int m_hasDBADMPrivs = -1;
        private string m_tableAlias = "";
        /// <summary>
        /// Column names longer than this are cut to this many characters by FixUpColumnName.
        /// </summary>
        private int m_maxColumnLength = 128;
        private ConnectionSession m_connectionSession;

        internal DB2MetaDataCollection()
            : base()
        {
            m_supportsCatalog           = false;
        }

        /// <summary>
        /// The SQL text of the query for this collection
        /// </summary>
        protected abstract string CommandText
        {
            get;
        }

        internal void Initialize(
            string collectionName,
            String[] restrictions,
            DbConnection connection,
            ConnectionSession session,
            DataTable restrictionTable)
        {
            // The connection's session is no CommonSession: it is kept here, and ExecuteQueries
            // takes the schema collection timeout from its options.
            base.Initialize(collectionName,restrictions,connection,null);
            this.m_connectionSession = session;
            // When null, RestrictionTable fetches the table from the connection on first use.
            this.m_restrictionTable = restrictionTable;
        }

        /// <summary>
        /// Get the collection name
        /// </summary>
        protected string CollectionName
        {
            get
            {
                return m_collectionName;
            }
        }

        /// <summary>
        /// Get the array of restrictions
        /// </summary>
        protected String[] Restrictions
        {
            get
            {
                // A null array becomes an empty one, so the restriction loops simply run zero
                // times.
                if (m_restrictions == null)
                {
                    m_restrictions = new string [0];
                }
                return m_restrictions;
            }
        }

        protected ConnectionSession Session
        {
            get
            {
                return m_connectionSession;
            }
        }

        /// <summary>
        /// Get the DB2Connection
        /// </summary>
        protected DB2Connection Connection
        {
            get
            {
                return (DB2Connection) m_connection;
            }
            set
            {
                m_connection = value;
            }
        }

        /// <summary>
        /// This is an array of queries
        /// NOTE: 99.9% of the time, there will only be 1
        /// We have this array for the 0.1% case
        /// </summary>
        protected CommonCollectionQuery[] Queries
        {
            get
            {
                return m_queries;
            }
        }

        /// <summary>
        /// This gets the 0th query
        /// </summary>
        protected CommonCollectionQuery Query
        {
            get
            {
                // Null when no query exists yet; InitializeCommand calls CreateSingleQuery first,
                // so it can use this without a check.
                if (m_queries != null &&
                    m_queries.Length > 0)
                {
                    return m_queries[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Runs each query with the session's schema collection timeout and adds its rows, as
        /// kept (IncludeRow) and mapped (MapRowValues), to the schema table.
        /// </summary>
        protected override void ExecuteQueries()
        {
            if (m_queries == null)
            {
                return;
            }
            foreach (CommonCollectionQuery query in m_queries)
            {
                query.Command.CommandTimeout = Session.ConnectionOptions.GetSchemaCollectionTimeout();
                using (m_dataReader = query.Command.ExecuteReader())
                {
                    object[] readerValues = new object[m_dataReader.FieldCount];
                    object[] mappedValues = new object[m_schemaTable.Columns.Count];
                    while (m_dataReader.Read())
                    {
                        m_dataReader.GetValues(readerValues);
                        if (IncludeRow(readerValues, query))
                        {
                            MapRowValues(readerValues, mappedValues, query);
                            m_schemaTable.Rows.Add(mappedValues);
                        }
                    }
                }
                m_dataReader = null;
            }
        }

        protected override void CreateSchemaTable()
        {
            // Built once, so columns added by the Add*Columns helpers survive later calls.
            if (m_schemaTable == null)
            {
                base.CreateSchemaTable();
            }
        }

        protected DataTable SchemaTable
        {
            get
            {
                if (m_schemaTable == null)
                {
                    CreateSchemaTable();
                }
                return m_schemaTable;
            }
        }

        protected virtual int[] ColumnMapping
        {
            get
            {
                return m_columnMapping;
            }
        }

        protected virtual bool UseCatalogStoredProcedures
        {
            get
            {
                return m_useCSPs;
            }
            set
            {
                m_useCSPs = value;
            }
        }

        protected string CatalogSchema
        {
            get
            {
                if (UseCatalogStoredProcedures)
                {
                    // Catalog stored procedures read from SYSIBM; otherwise the session decides
                    // the schema.
                    return "SYSIBM";
                }
                return Session.ConnectionOptions.CatalogSchema;
            }
        }

        /// <summary>
        /// Get the database name from the connection.
        /// </summary>
        protected String CatalogName
        {
            get
            {
                if (((String)m_catalogName == null) && ((DB2Connection)m_connection != null))
                {
                    m_catalogName = ((DB2Connection)m_connection).Database;
                }
                return m_catalogName;
            }
        }

        /// <summary>
        /// Gets the default restriction value for the specified dimension.
        /// Returning null means that there is no default for this dimension.
        /// </summary>
        /// <param name="i">The dimension for which the default is sought.</param>
        /// <returns>The default string or null if none</returns>
        protected virtual string GetRestrictionDefault(int i)
        {
            return null;
        }

        /// <summary>
        /// Does an individual restriction contain wildcards?
        /// </summary>
        /// <param name="restriction">One of the restrictions.</param>
        /// <returns>True if the restriction contains wildcards.</returns>
        protected bool RestrictionContainsWildcards(string restriction)
        {
            // '%', '_' and '+' all count as wildcards; e.g. "MY_TAB" returns true because of the
            // underscore.
            if (restriction.IndexOf('%') != -1 ||
                restriction.IndexOf('_') != -1 ||
			    restriction.IndexOf('+') != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the default query, creates the initial parameters, and
        /// sets the selection criteria.
        /// </summary>
        internal override void InitializeCommand()
        {
            // Order matters: reading CommandText calls BuildWhereClause, which raises
            // WhereClauseCount, and CreateParameters then adds one parameter set per counted
            // clause. Calling CreateParameters before CommandText would add none.
            CreateSingleQuery();

            //Create the command
            ((DB2Command)Query.Command).ParameterMode = ParameterMarkerMode.Positional;
            Query.ColumnMapping = ColumnMapping;
            Query.Command.CommandText = CommandText;
            Query.Command.CommandType = CommandType;

            // Parameter support:
            CreateParameters(); // hook for providing parameter support.
        }

        protected DataTable RestrictionTable
        {
            get
            {
                if (m_restrictionTable == null)
                {
                    // Fetched lazily when Initialize was given no table; one extra schema call per
                    // collection.
                    m_restrictionTable = Connection.GetSchema("Restrictions");
                }
                return m_restrictionTable;
            }
        }

        protected string GetRestrictionName(int resIndex)
        {
            foreach(DataRow row in RestrictionTable.Rows)
            {
                // RestrictionNumber is 1-based, so index 0 matches number 1. Equals against a
                // boxed int only matches when the column holds Int32 values.
                if (row["CollectionName"].Equals(CollectionName)
                    && row["RestrictionNumber"].Equals(resIndex+1)
                    )
                {
                    return (string)row["RestrictionName"];
                }
            }
            return null;    
        }

        protected virtual string GetRestrictionColumnName(int restrictionIndex)
        {
            // Returning null here means the restriction adds no SQL predicate and no parameter.
            return GetRestrictionName(restrictionIndex);
        }

        protected virtual bool HasRestriction(int resIndex)
        {
            return (GetRestriction(resIndex) != null);
        }

        protected virtual bool NeedsRestrictionParameter(int resIndex)
        {
            // Must use the same test as the loop in BuildWhereClause, so each '?' marker gets
            // exactly one parameter, in restriction index order.
            return (HasRestriction(resIndex) && 
                GetRestrictionColumnName(resIndex) != null);
        }

        protected int WhereClauseCount
        {
            get
            {
                return m_whereClauseCount;
            }
            set
            {
                m_whereClauseCount = value;
            }
        }

        protected string BuildWhereClause()
        {
            // Use the overload with false when the query text already has a WHERE; each predicate
            // is then prefixed with " AND ".
            return BuildWhereClause(true);
        }

        protected virtual string BuildWhereClause(bool needsWhere)
        {
            StringBuilder sbClause = new StringBuilder();
            bool hasctlg = false;
            bool haswhere = false;

            if (needsWhere)
            {
                sbClause.Append(" WHERE ");
            } 
            else
            {
                //This is necessary when using BuildWhereClause(false)            
                haswhere = true;
            }

            if (WantsEmptyTable)
            {
                // caller only wants table with column schema in it.
                hasctlg = true;
                // " 0=1 " returns the columns with no rows. It adds no '?' markers, so
                // WhereClauseCount is not raised and CreateParameters adds nothing.
                if (haswhere)
                {
                    sbClause.Append(" AND ");
                }
                sbClause.Append(" 0=1 ");
            } else
            {
                // Example: restrictions {null, "T1"} with a "ZZ" alias give ` WHERE ZZ."Name"=? `
                // when index 1 maps to "Name", plus one parameter.
                for (int i=0; i<this.Restrictions.Length; i++)
                {
                    // go through the restrictions and append the correct where
                    // clause for each restriction.
                    //			
                    if (HasRestriction(i) && 
                        GetRestrictionColumnName(i) != null)
                    {
                        string res;
                        res = GetRestriction(i);

                        if (haswhere)
                        {
                            sbClause.Append(" AND ");
                        }
                        // The alias is set by BuildWithSelect, so build the select first, or the
                        // predicates lose their prefix.
                        if (TableAlias.Length > 0)
                        {
                            sbClause.Append(
                                TableAlias + ".\"" + FixUpColumnName(
                                    GetRestrictionColumnName(i)) + "\"=? ");
                        } else
                        {
                            sbClause.Append(
                                "\"" + FixUpColumnName(
                                    GetRestrictionColumnName(i)) + "\"=? ");
                        }
                        hasctlg = true;
                        haswhere = true;
                    }
                }
                // This counter is needed for handling multiple where clauses when the data is grouped
                WhereClauseCount = WhereClauseCount + 1;
            }
            if (hasctlg)
            {
                return sbClause.ToString();
            }
            // No predicate was added, so even a leading " WHERE " is dropped and the query is left
            // unfiltered.
            return string.Empty;
        }

        protected virtual bool WantsEmptyTable
        {
            get
            {
                return false;
            }
        }

        private String ScrubTableName(String name)
        {
            // Example: "A.B" becomes "A_B".
            return name.Replace('.', '_');
        }

        protected virtual string BuildWithSelect(string sql)
        {
            return BuildWithSelect(sql, true);
        }

        protected string TableAlias
        {
            get
            {
                return m_tableAlias;
            }
            set
            {
                m_tableAlias = value;
            }
        }

        /// <summary>
        /// This property controls the maximum length of the column.
        /// </summary>
        protected int MaxColumnLength
        {
            get
            {
                return m_maxColumnLength;
            }
            set
            {
                m_maxColumnLength = value;
            }
        }

        protected virtual string FixUpColumnName(string value)
        {
            // Example: with the default 128, a 130-character name keeps its first 128 characters.
            if (value.Length > MaxColumnLength)
            {
                return value.Substring(0, MaxColumnLength);
            }
            return value;
        }

        protected virtual string BuildWithSelect(string sql, bool useDistinct)
        {
            StringBuilder with = new StringBuilder();
            bool first = true;
            String tableName;

            tableName = ScrubTableName(this.CollectionName);

            // Needs the schema table's columns to list them in the outer select.
            AddSchemaTableColumns();

            // assumption of expression of 'SELECT ... FROM (XXX)AS ZZ'
            if (TableAlias.Length == 0)
            {
                // The alias stays set afterwards, so later BuildWhereClause calls prefix
                // restriction columns with "ZZ.".
                TableAlias = "ZZ";
            }
            with.Append("SELECT ");
            if (useDistinct)
            {
                with.Append("DISTINCT ");
            }
            // Example result: SELECT DISTINCT ZZ."Schema", ZZ."Name", ZZ."Type" FROM (inner sql)
            // AS ZZ.
            foreach(DataColumn column in SchemaTable.Columns)
            {
                if (!first)
                {
                    with.Append(", ");
                }
                first = false;
                with.Append(TableAlias + ".\""
                    + FixUpColumnName(column.ColumnName) + "\"");
            }

            // DB2 use the "AS Surrogate" convention. 
            with.Append(" FROM (" + sql +") AS "
                + TableAlias);

            return with.ToString();
        }

        protected virtual string BuildOrderBy(params int[] columnIndexes)
        {
            // Index lookups below read SchemaTable columns, so they must exist first.
            AddSchemaTableColumns();

            string[] columnNames = new string[columnIndexes.Length];

            for(int i = 0; i < columnIndexes.Length; i++)
            {
                // Index is a column ordinal; e.g. BuildOrderBy(0, 1) on the Tables schema gives
                // "Schema" and "Name".
                columnNames[i] = SchemaTable.Columns[columnIndexes[i]].ColumnName;
            }

            return BuildOrderBy(columnNames);
        }

        protected virtual string BuildOrderBy(params string[] columnNames)
        {
            StringBuilder order = new StringBuilder();
            bool first = true;
            bool orderby = false;

            order.Append(" ORDER BY ");

            foreach(string columnName in columnNames)
            {
                // Null names are skipped; if all are null the result is empty, not a bare " ORDER
                // BY ".
                if (columnName != null)
                {
                    if (!first)
                    {
                        order.Append(", ");
                    }
                    first = false;
                    // Each name ends with a space, so text appended after the result needs no
                    // leading space.
                    order.Append("\"" + columnName + "\" ");
                    orderby = true;
                }
            }

            if (orderby)
            {
                return order.ToString();
            }
            return string.Empty;
        }

        protected virtual object TranslateRestrictionValue(int restrictionIndex, String restriction)
        {
            return restriction;
        }

        protected virtual void CreateParameters()
        {
            // Outer loop repeats the parameter set once per WHERE clause built, matching the order
            // of the '?' markers.
            for(int j = 0; j < WhereClauseCount; j++)
            {
                for(int i = 0; i < this.Restrictions.Length; i++)
                {
                    if (NeedsRestrictionParameter(i))
                    {
                        string val = GetRestriction(i);
                        DbParameter parameter;
                        parameter = Query.Command.CreateParameter();
                        // Subclasses can convert the restriction string before it is bound.
                        parameter.Value = TranslateRestrictionValue(i, val);
                        Query.Command.Parameters.Add(parameter);
                    }
                }
            }
        }

        protected virtual CommandType CommandType 
        {
            get
            {
                return CommandType.Text;
            }
        }

        /// <summary>
        /// Checks if the current user connection has DBADM privileges.
        /// The result is cached so that many successive calls are fast.
        /// </summary>
        /// <returns>true if the current connection user has DBADM privileges</returns>
        protected bool HasDBADMPrivileges
        {
            get
            {
                if (m_hasDBADMPrivs == -1)
                {
                    // ExecuteScalar gives null when no row matches. An exception also leaves it
                    // null, so any failure caches as no DBADM.
                    object scalarValue = null;
                    try
                    {
                        DbCommand command;
                        // Runs on the collection's connection; result is cached for the life
                        // of this collection.
                        command = Connection.CreateCommand();
                        command.CommandText = 
                            "SELECT DISTINCT 'DBADM' FROM SYSCAT.DBAUTH DB " +
                            "WHERE DB.GRANTEE = CURRENT SQLID AND " + 
                            "DB.GRANTEETYPE = 'U' AND DB.DBADMAUTH = 'Y'";
                        scalarValue = command.ExecuteScalar();
                    }
                    catch 
                    {
                    }

                    if (scalarValue == null)
                    {
                        m_hasDBADMPrivs = 0;
                    }
                    else
                    {
                        m_hasDBADMPrivs = 1;
                    }
                }
                // Without DBADM, table listings add a grantee and select-privilege filter.
                return (m_hasDBADMPrivs == 1);
            }
        }

        /// <summary>
        /// Resolves a type indicator of 0 from the native type name.
        /// TIMESTAMP and LONG VARCHAR are recognized; any other indicator
        /// is returned unchanged.
        /// </summary>
        /// <returns>The resolved type indicator</returns>
        protected short GetTypeIndicator(short typeIndicator, String typeName)
        {
            // Only 0 is resolved; TIMESTAMP becomes 93 and LONG VARCHAR -1, which
            // GetNativeDbType(short) maps to Timestamp and LongVarChar.
            if (0 == typeIndicator)
            {
                // Trimmed and upper-cased, so " timestamp " also matches; other names keep 0.
                switch(typeName.Trim().ToUpper())
                {
                case "TIMESTAMP":
                    typeIndicator = 93;
                    break;
                case "LONG VARCHAR":
                    typeIndicator = -1;
                    break;
                }
            }
            return typeIndicator;
        }



        /// <summary>
        /// This provides a generic means of translating 'Native' DB2 datatype names to the DB2DBType.
        /// 
        /// NOTE: currently this just compares against the native string ignoring
        /// any extra information contained in the string.  (for example: 'CHAR' may actually be 'CHAR for BIT DATA')
        /// 
        /// This should only need to be updated if DB2 adds a new datatype.
        /// </summary>
        protected DB2DbType GetNativeDbType(string nativeTypeName)
        {
            // Exact, case-sensitive match; pass names through GetRealNativeTypeName first so forms
            // such as "CHARACTER" become the keys used here. Anything else yields Unknown.
            switch (nativeTypeName)
            {
            case "BIGINT":
                return DB2DbType.BigInt;
            case "CHAR () FOR BIT DATA":
                return DB2DbType.Binary;
            case "BLOB":
                return DB2DbType.Blob;
            case "CHAR":
                return DB2DbType.Char;
            case "CLOB":
                return DB2DbType.Clob;
            case "DATALINK":
                return DB2DbType.DataLink;
            case "DATE":
                return DB2DbType.Date;
            case "DBCLOB":
                return DB2DbType.DbClob;
            case "DECIMAL":
                return DB2DbType.Decimal;
            // FLOAT and DOUBLE share one provider type.
            case "FLOAT":
            case "DOUBLE":
                return DB2DbType.Double;
            case "GRAPHIC":
                return DB2DbType.Graphic;
            case "INTEGER":
                return DB2DbType.Integer;
            case "LONG VARCHAR FOR BIT DATA":
                return DB2DbType.LongVarBinary;
            case "LONG VARCHAR":
                return DB2DbType.LongVarChar;
            case "LONG VARGRAPHIC":
                return DB2DbType.LongVarGraphic;
            case "REAL":
                return DB2DbType.Real;
            case "ROWID":
                return DB2DbType.RowID;
            case "SMALLINT":
                return DB2DbType.SmallInt;
            case "TIME":
                return DB2DbType.Time;
            case "TIMESTAMP":
                return DB2DbType.Timestamp;
            case "VARCHAR () FOR BIT DATA":
                return DB2DbType.VarBinary;
            case "VARCHAR":
                return DB2DbType.VarChar;
            case "VARGRAPHIC":
                return DB2DbType.VarGraphic;
            case "XML":
                return DB2DbType.Xml;
            }
            return DB2DbType.Unknown;
        }



        /// <summary>
        /// This is a convenience routine for converting from a TypeIndicator into a DB2DbType
        /// </summary>
        protected DB2DbType GetNativeDbType(short typeIndicator)
        {
            // Several codes share a type (2 and 3, -350 and -10, -8 and -95, -9 and -96); unlisted
            // codes, including 0, yield Unknown.
            switch(typeIndicator)
            {
            case -5:
                return DB2DbType.BigInt;
            case -2:
                return DB2DbType.Binary;
            case -98:
                return DB2DbType.Blob;
            case 1:
                return DB2DbType.Char;
            case -99:
                return DB2DbType.Clob;
            case -400:
                return DB2DbType.DataLink;
            case 91:
                return DB2DbType.Date;
            case -350:
            case -10:
                return DB2DbType.DbClob;
            case 2:
            case 3:
                return DB2DbType.Decimal;
            case 8:
                return DB2DbType.Double;
            case -8:
            case -95:
                return DB2DbType.Graphic;
            case 4:
                return DB2DbType.Integer;
            case -4:
                return DB2DbType.LongVarBinary;
            case -1:
                return DB2DbType.LongVarChar;
            case -97:
                return DB2DbType.LongVarGraphic;
            case 7:
                return DB2DbType.Real;
            case -100:
                return DB2DbType.RowID;
            case 5:
                return DB2DbType.SmallInt;
            case 92:
                return DB2DbType.Time;
            case 93:
                return DB2DbType.Timestamp;
            case -3:
                return DB2DbType.VarBinary;
            case 12:
                return DB2DbType.VarChar;
            case -9:
            case -96:
                return DB2DbType.VarGraphic;
            case -370:
                return DB2DbType.Xml;
            }
            return DB2DbType.Unknown;
        }

        /// <summary>
        /// This is a convenience wrapper function for getting the CLR type for a given
        /// DB2DbType object.
        /// </summary>
        /// <param name="nativeDbType"></param>
        /// <returns></returns>
        protected object GetCLRType(DB2DbType nativeDbType)
        {
            // Currently only ANSI is supported for metadata.
            // for other modes we can not push this automatically
            // to the DB2Connection metainfo methods as it would
            // be impractical to check for each data type
            // which CLR type is appropriate for the mode and
            // really the user should be using the SchemaTable
            // from the reader and not calling the class directly.
            if (nativeDbType == DB2DbType.Unknown)
            {
                return typeof(System.Object);
            }
            else if (nativeDbType == DB2DbType.Xml)
            {
                return DB2MetaType.GetMetaTypeForType(Session.ConnectionOptions.XmlDescribeType).BaseType;
            }
            return DB2MetaType.GetMetaTypeForType(nativeDbType).BaseType;
        }

        /// <summary>
        /// This is a convenience function for getting the Generic DbType object from the
        /// native DB2DbType.
        /// </summary>
        /// <param name="nativeDbType"></param>
        /// <returns></returns>
        protected DbType GetGenericDbType(DB2DbType nativeDbType)
        {
            // Unknown falls back to the default meta type's DbType.
            if (nativeDbType == DB2DbType.Unknown)
            {
                return DB2MetaType.GetDefaultMetaType().DbType;
            }
            return DB2MetaType.GetMetaTypeForType(nativeDbType).DbType;
        }

        /// <summary>
        /// This function is used to translate certain metadata native type names (like META.Name or DATA_TYPES.TYPE_NAME into
        /// the proper native type.  The attached codePage field is used to ensure that DATA_TYPES that are a string type and have a
        /// code page of 0, -1 or 65535 are appropriately labled bit data.
        /// 
        /// code page can be one of System.Int32, System.String, System.Int16 or System.DbNull
        /// </summary>
        /// <param name="name">the string name of the type</param>
        /// <param name="codePage">the code page, or System.DBNull.Value</param>
        /// <returns>A fully qualified name for the native type</returns>
        protected string GetRealNativeTypeName(String name, Object codePage)
        {
            bool isForBitData = false;

            // A missing code page counts as bit data.
            if (null == codePage || System.DBNull.Value == codePage)
            {
                isForBitData = true;
            } 
            else if (codePage is String)
            {
                String cp = ((String)codePage).Trim();
                // A leading "IBM" is stripped only when more follows; e.g. "IBM65535" becomes
                // "65535" and counts as bit data.
                if (cp.Length > 3 && cp.Substring(0, 3).Equals("IBM"))
                {
                    cp = cp.Substring(3);
                }
                if (cp.Equals("-1") || cp.Equals("0") || cp.Equals("65535"))
                {
                    isForBitData = true;
                }
            } 
            else if (codePage is int)
            {
                // Other boxed types, such as long, never mark bit data.
                int cp = (int)codePage;
                if (cp == -1 || cp == 0 || cp == 65535)
                {
                    isForBitData = true;
                }
            }
            else if (codePage is short)
            {
                int cp = (short)codePage;
                if (cp == -1 || cp == 0 || cp == 65535)
                {
                    isForBitData = true;
                }
            }

            // Trimmed first, since catalog names can carry padding; unmatched names come back
            // trimmed but otherwise unchanged.
            name = name.Trim();

            // This strings were seen in the DATA_TYPE.TYPE_NAME, COLUMNS.Type or META."Name" column and aren't really
            // what's needed.  This function translates these odd equivalent strings into more native acceptable forms.
            switch (name)
            {
            // Only CHAR, LONG VARCHAR and VARCHAR gain a bit-data suffix; e.g. ("CHARACTER", 0)
            // becomes "CHAR () FOR BIT DATA", while any other code page gives "CHAR".
            case "CHAR":
            case "CHARACTER":
                name = "CHAR";
                if (isForBitData)
                {
                    name += " () FOR BIT DATA";
                }
                break;
            case "LONGVAR": // CLI *odd* translation of LONG VARCHAR
            case "LONG VARCHAR":
                name = "LONG VARCHAR";
                if (isForBitData)
                {
                    name += " FOR BIT DATA";
                }
                break;
            case "CHARACTER VARYING": // LUW parameter type name mapping
            case "VARCHAR":
                name = "VARCHAR";
                if (isForBitData)
                {
                    name += " () FOR BIT DATA";
                }
                break;
            case "GRAPHIC VARYING":
            case "VARG":
                name = "VARGRAPHIC";
                break;
            case "LONGVARG":
                name = "LONG VARGRAPHIC";
                break;
            case "TIMESTMP": // CLI *odd* version of TIMESTAMP.
                name = "TIMESTAMP";
                break;
            case "CHARACTER LARGE OBJECT": // LUW CLOB parameter type name mapping
                name = "CLOB";
                break;
            case "DOUBLE-BYTE CHARACTER LARGE OBJECT": // LUW DBCLOB parameter type name mapping
                name = "DBCLOB";
                break;
            case "BINARY LARGE OBJECT": // LUW BLOB parameter type name mapping
                name = "BLOB";
                break;
            case "NUMERIC": // LUW DECIMAL mapping
                name = "DECIMAL";
                break;
            case "DOUBLE PRECISION": // LUW DOUBLE mapping
                name = "DOUBLE";
                break;
            // BINARY and BINARY VARYING are always bit data, whatever the code page.
            case "BINARY": // LUW translation
                name = "CHAR () FOR BIT DATA";
                break;
            case "BINARY VARYING":
                name = "VARCHAR () FOR BIT DATA";
                break;
            }
            return name;
        } // end GetRealNativeTypeName

        protected virtual bool IncludeSynonyms 
        {
            get
            {
                return Session.ConnectionOptions.CatalogIncludesSynonyms;
            }
        }
    }

    /// <summary>
    /// This is the subclass for Visual Studio legacy metadata collections
    /// </summary>
    internal abstract class DB2VSMetaDataCollection : DB2MetaDataCollection
    {
        internal DB2VSMetaDataCollection()
            : base()
        {
        }

        // These Add*Column routines are used to initialize the proper schema table
        // columns for operating with Visual Studio.  The schematable is used for
        // generating queries appropriate for the underlying database target.
        protected void AddVSColumnsColumns()
        {
            // ADO.NET Columns schema table 
            if (SchemaTable.Columns.Count == 0)
            {
                // Column order sets the ordinals used by BuildOrderBy index arguments and by
                // MapRowValues.
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string)); // table
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string)); // column name
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal,typeof(int)); // ordinal position
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Nullable,typeof(bool)); // is nullable
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.NativeDataType,typeof(string)); // type
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Length,typeof(int)); // size
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Precision,typeof(int)); // Precision
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Scale,typeof(int)); // Scale
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.UserDataType,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDataType,typeof(int));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDbType,typeof(int));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.FrameworkDataType, typeof(string));
            }
        }

        protected void AddVSTablesColumns()
        {
            // ADO.NET Tables schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type,typeof(string));
            }
        }

        protected void AddVSViewsColumns()
        {
            // ADO.NET Views schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type,typeof(string));
            }
        }

        protected void AddVSUniqueKeysColumns()
        {
            // ADO.NET UniqueKeys schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.IsPrimary,typeof(bool));
            }
        }

        protected void AddVSIndexesColumns()
        {
            // ADO.NET Indexes schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string));
                SchemaTable.Columns.Add("IndexSchema",typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add("IsUnique",typeof(bool));
            }
        }

        /// <summary>
        /// This additional information isn't in the VS 2005 version of the indexes collection, but is here
        /// in case it needs to be reused.  This is the same as the VS2005 IndexColumn collection + the "Index" field
        /// </summary>
        protected void AddVSIndexColumnsColumns()
        {
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Index,typeof(string));        // Index Name
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));        // ColumnName
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal,typeof(int));
                SchemaTable.Columns.Add("IsDescending",typeof(bool));
            }
        }
    
        protected void AddVSProceduresColumns()
        {
            // ADO.NET Procedures schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type,typeof(string));
            }
        }

        protected void AddVSForeignKeysColumns()
        {
            // ADO.NET ForeignKeys schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableSchema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableName,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.PrimaryKeyName,typeof(string));
            }
        }

        protected void AddVSScalarFunctionsColumns()
        {
            // ADO.NET ScalarFunctions schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type,typeof(string));
            }
        }

        protected void AddVSParametersColumns()
        {
            // ADO.NET Parameters schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string)); // PROCSCHEMA
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Procedure, typeof(string)); // PROCNAME
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string)); // PARMNAME
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal, typeof(int)); // ORDINAL position
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Direction, typeof(string)); // Direction (IN, OUT)
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.NativeDataType, typeof(string)); // type name
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Length, typeof(int)); // Length
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Precision, typeof(int)); // Precision
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Scale, typeof(int)); // Scale
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.UserDataType,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDataType,typeof(int));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDbType,typeof(int));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.FrameworkDataType, typeof(string));
            }
        }

        protected void AddVSForeignKeyColumnsColumns()
        {
            // ADO.NET ForeignKeyColumns schema table
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ForeignKey,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name,typeof(string));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal,typeof(int));
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableColumn,typeof(string));
            }
        }

        protected void AddVSTriggersColumns()
        {
            if (SchemaTable.Columns.Count == 0)
            {
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string)); // this is the schema of the base table
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string)); // This is the name of the base table
                SchemaTable.Columns.Add("TriggerSchema", typeof(string)); // This is the schema of the Trigger 
                SchemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string)); // this is the name of the Trigger 
                SchemaTable.Columns.Add("TriggerTime", typeof(string));
				SchemaTable.Columns.Add("TriggerEvent", typeof(string));
				SchemaTable.Columns.Add("Granularity", typeof(string));

            }
        }

        /// <summary>
        /// Removes any extra whitespace from the Schema name
        /// </summary>
        protected override void MapRowValues(
            Object[] readerValues,
            Object[] mappedValues,
            CommonCollectionQuery query)
        {
            // Only ordinal 0 is trimmed; in every VS schema table here, ordinal 0 is Schema.
            base.MapRowValues(readerValues, mappedValues, query);
            if ((mappedValues.Length > 0) &&
                (mappedValues[0] != null) &&
                (mappedValues[0] is String))
            {
                mappedValues[0] = ((String)mappedValues[0]).Trim();
            }
        }
    }

    internal class DB2VSTablesCollection : DB2VSMetaDataCollection
    {
        /// <summary>
        /// Third restriction; it filters on table type, which the query supplies as a constant.
        /// </summary>
        private const int TypeRestrictionIndex = 2;

        internal DB2VSTablesCollection()
            : base()
        {
        }

        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch(restrictionIndex)
            {
                case TypeRestrictionIndex :
                    // No predicate or parameter for the type; WantsEmptyTable handles it instead.
                    return null;
            }
            return base.GetRestrictionColumnName(restrictionIndex);
        }

        protected override void AddSchemaTableColumns()
        {
            AddVSTablesColumns();
        }

        protected override bool WantsEmptyTable
        {
            get
            {
                //Table restriction is not USER type
                if (HasRestriction(TypeRestrictionIndex) && GetRestriction(TypeRestrictionIndex) != "USER")
                {
                    return true;
                }
                return false;
            }
        }

        //----------------------------------------------------------------------
		// This gets the available tables -  
		// Be sure that any logic here matches the results of SYSCAT.TABLES processing
		// including any filter on SUBSTR(TABSCHEMA, 1, 3) != 'SYS' (SQLTables and VS2005)
		// Excluding MQTs
		protected override string CommandText
        {
            get
            {
                // TABAUTH can hold several grant rows per table, so DISTINCT removes the
                // duplicates the join produces.
                string command =
                    "SELECT DISTINCT " +
                    " T.TABSCHEMA as \"Schema\", " +
                    " T.TABNAME as \"Name\", " +
                    " CAST ('USER' AS VARCHAR(18)) AS \"Type\"" +
                    " FROM " +
                    " SYSCAT.TABLES T JOIN " +
                    " SYSCAT.TABAUTH TA ON " +
                    " TA.TABSCHEMA = T.TABSCHEMA " +
                    " AND TA.TABNAME = T.TABNAME" +
                    " WHERE " +
                    " SUBSTR(T.TABSCHEMA, 1, 3) != 'SYS' AND " +
                    " T.TYPE IN ('T')";
                // DBADM users see all matching tables; others only those with select authority
                // granted to them directly or to PUBLIC.
                if (!HasDBADMPrivileges)
                {
                    command +=
                        " AND " +
                        " ((TA.GRANTEE = CURRENT SQLID AND TA.GRANTEETYPE = 'U') OR (TA.GRANTEE = 'PUBLIC'))" +
                        " AND " +
                        " TA.SELECTAUTH IN ('Y', 'G')";
                }
                // Wrapping comes before the WHERE clause so restrictions use the outer column
                // names, such as ZZ."Schema", and the "ZZ" alias.
                command = BuildWithSelect(command);
                command += BuildWhereClause();
                command += BuildOrderBy(0, 1);
                // Needs the trailing space from BuildOrderBy. WITH UR reads the catalog at
                // uncommitted-read isolation.
                command += "FOR READ ONLY WITH UR";
                return command;
            }
        }
    }
}
