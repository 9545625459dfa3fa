/*
 * Generates INSERT, UPDATE and DELETE commands for a DB2DataAdapter from its SELECT command
 * through the framework's DbCommandBuilder, supplying the DB2-specific pieces that the base class
 * calls back for. Identifiers are quoted with double quotes and qualified with "."; the catalog
 * and separator settings accept only these fixed values. Placeholders are "?" or "@Pn", depending
 * on the ParameterMode of the select command's connection, and in marker mode the generated
 * commands switch to positional binding. Parameter types come from the schema table's
 * ProviderType, or from its DataType when that is null. The builder hooks the adapter's
 * RowUpdating event when attached and unhooks it when detached or disposed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Globalization;

using Database.Common;
using CommonExceptionFactory = Database.Common.ExceptionFactory;

namespace JalroNia.DB2
{
/// <summary>
/// Builds SQL that parameterizes all the parameters for inserting, updating,
/// and deleting its SELECT command's resultset, and then
/// manages creating, allocating, and filling them.
/// </summary>
/// <include file='CommandBuilder.xdoc' path='//class[@name="DB2CommandBuilder"]/main/*' />
/// <threadsafety static="true" instance="false"/>
/// <overloads>
/// </overloads>
public sealed class DB2CommandBuilder: DbCommandBuilder
{
    internal const string CommandBuilderRevision = "$Revision:   1.19.4.0  $";

    // ---- Instance fields ----------------------------------------
    private bool allowUpdatesWithoutPk;
    /// <summary>
    /// Last schema table fetched through GetSchemaTable.
    /// </summary>
    private DataTable schemaTable = null;
    /// <summary>
    /// Handler hooked onto the adapter's RowUpdating event, kept so that the same instance can
    /// later be removed.
    /// </summary>
    private DB2RowUpdatingEventHandler del;
    private DB2RowUpdatedEventHandler   del2;

    // ---- Instance methods ---------------------------------------

    // Copy the values of return value parameters into the updated row.
    private void populateRowConstraints(IDataParameterCollection parameters,
                                        DB2RowUpdatedEventArgs args)
    {
        DataRow               row               = args.Row;
        DataTableMapping      tableMapping      = args.TableMapping;
        MissingMappingAction  mappingAction     =
            (MissingMappingAction.Passthrough ==
             DataAdapter.MissingMappingAction) ?
            MissingMappingAction.Passthrough :
            MissingMappingAction.Error;

        int count = parameters.Count;
        for(int i = 0; i < count; i++)
        {
            IDataParameter param = (IDataParameter)parameters[i];
            if(ParameterDirection.ReturnValue == param.Direction)
            {
                DataColumnMapping columnMapping      = null;
                DataColumn        dataColumn    = null;

                columnMapping = tableMapping.GetColumnMappingBySchemaAction(
                    param.SourceColumn, mappingAction);
                if(null != columnMapping)
                {
                    dataColumn = columnMapping.GetDataColumnBySchemaAction(
                        row.Table, null, MissingSchemaAction.Error);
                    if(null != dataColumn)
                    {
                        row[dataColumn] = param.Value;
                    }
                }
            }
        }
    }

    // A raiser for the RowUpdating event
    private void RowUpdatingHandler(object sender,
                                    DB2RowUpdatingEventArgs args)
    {
        // Forwards to the base class's RowUpdatingHandler, which builds any missing command for
        // the row being updated.
        RowUpdatingHandler(args);
    }

    // Assign the provider type into the DB2DbType property of a parameter.
    // When the schema table has no provider type, the type is derived
    // from the DataType column.
    protected override void ApplyParameterInfo(
        DbParameter p,
        DataRow row,
        StatementType statementType,
        bool whereClause)
    {
        // Called for each column that the base turns into a parameter; statementType and
        // whereClause do not affect the type chosen.
        DB2Parameter parameter = p as DB2Parameter;

        object obj_type = row["ProviderType", DataRowVersion.Default];

        // When ProviderType is DBNull, the column's .NET type is mapped instead. For example, a
        // DataType of typeof(string) goes through DB2MetaType.GetMetaTypeForObject with a second
        // argument of 0.
        if(obj_type is DBNull)
        {
            obj_type = row["DataType", DataRowVersion.Default];

            Type type = (Type) obj_type;

            parameter.DB2DbType = DB2MetaType.GetMetaTypeForObject(type, 0).DB2DbType;
        }
        else
        {
            // Otherwise the schema table already holds the provider type as a DB2DbType value,
            // which is cast and assigned directly.
            DB2DbType dbtype = (DB2DbType) obj_type;

            parameter.DB2DbType = dbtype;
        }
    }

    /// <summary>
    /// This method releases all resources that are used by this object.
    /// </summary>
    /// <param name="disposing">
    /// Set to <c>true</c>to release both managed and unmanaged resources;
    /// <c>false</c> to release only unmanaged resources when called from
    /// finalization, where the object is invalid.
    /// </param>
    /// <remarks>
    /// Disposes the DB2CommandBuilder object. The DataAdapter property
    /// will release its reference to the DB2CommandBuilder.
    /// </remarks>
    protected override void Dispose(bool disposing)
    {
        // The handler is removed from the adapter's RowUpdating only on explicit disposal, so that
        // the adapter no longer references this builder.
        if(disposing)
        {
            if(null != this.del)
            {
                DataAdapter.RowUpdating   -= this.del;
            }
        }
        // The base Dispose runs whether or not disposing is set.
        base.Dispose(disposing);
    }

    // Get a replaced name of the parameter's name.
    protected override string GetParameterName(string parameterName)
    {
        // At present, we believe that the original name is good enough to
        // to be a parameter's symbolic name here.
        return parameterName;
    }

    // Create a symbolic name for a parameter from its ordinal.
    protected override string GetParameterName(int parameterOrdinal)
    {
        // Ordinal 3 gives "P3"; GetParameterPlaceholder builds named placeholders from this.
        return "P" + parameterOrdinal.ToString(
            CultureInfo.CurrentCulture);
    }

    // Form a placeholder from its parameterOrdinal. When the connection
    // uses parameter markers, placeholders are positional and unnamed:
    //
    //   "UPDATE TAB1 SET COL1 = ?"
    //
    // otherwise they are named parameters.
    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
        // Requires DataAdapter, its SelectCommand and that command's Connection to be set. Ordinal
        // 3 gives "?" in marker mode and "@P3" otherwise.
        if(ParameterMarkerMode.Marker == DataAdapter.SelectCommand.Connection.ParameterMode)
        {
            return "?";   // marker used for positioned parameter
        }
        else
        {
            return "@" + GetParameterName(parameterOrdinal); // named parameter
        }
    }

    // The builder's commands bind their "?" placeholders (GetParameterPlaceholder, when the
    // connection uses markers) by position.
    protected override DbCommand InitializeCommand(DbCommand command)
    {
        DB2Command db2Command = (DB2Command) base.InitializeCommand(command);
        if(ParameterMarkerMode.Marker == DataAdapter.SelectCommand.Connection.ParameterMode)
        {
            db2Command.ParameterMode = ParameterMarkerMode.Positional;
        }
        return db2Command;
    }

    // Retrieves a schema table for the command argument and keeps it.
    protected override DataTable GetSchemaTable(DbCommand srcCommand)
    {
        // The base reads the source command's result schema; its rows are what ApplyParameterInfo
        // later reads ProviderType and DataType from.
        this.schemaTable = base.GetSchemaTable(srcCommand);
        return this.schemaTable;
    }

    /// <summary>
    /// The base class calls this when its adapter changes: with the adapter it still holds, to
    /// unhook it, and with the new one before storing it, to hook it. So a match with
    /// base.DataAdapter means detach, and anything else means attach a fresh handler. Only a
    /// DB2DataAdapter is accepted, because the cast throws for other adapter types.
    /// </summary>
    protected override void SetRowUpdatingHandler(DbDataAdapter dbAdapter)
    {
        DB2DataAdapter inner_adapter = (DB2DataAdapter) dbAdapter;
        if(null != inner_adapter)
        {
            if((object)inner_adapter == (object)base.DataAdapter)
            {
                inner_adapter.RowUpdating -= this.del;
                this.del = null;
            }
            else
            {
                this.del  = new DB2RowUpdatingEventHandler(this.RowUpdatingHandler);
                inner_adapter.RowUpdating += this.del;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to allow updates even if
    /// you don't have primary key information.
    /// </summary>
    /// <remarks>
    /// By default, the .NET Data Provider for DB2 builds updating SQL
    /// statements based on whether a table under interest has a primary
    /// key defined. There are situations, however, that you don't have
    /// a primary key even if it is there. For these cases, you want to
    /// specify true for this property to allow updates regardless of
    /// whether it has a primary key defined.</remarks>
    public bool AllowUpdateWithoutKey
    {
        get { return this.allowUpdatesWithoutPk; }
        set { this.allowUpdatesWithoutPk = value; }
    }

    /// <summary>
    /// Always <code>CatalogLocation.Start</code>
    /// </summary>
    public override CatalogLocation CatalogLocation
    {
        set
        {
            // Setting Start again is a no-op; any other location throws NotSupported.
            if (value != CatalogLocation.Start)
            {
                throw CommonExceptionFactory.CreateNotSupported();
            }
        }
        get
        {
            return CatalogLocation.Start;
        }
    }

    /// <summary>Always ".".</summary>
    public override string CatalogSeparator
    {
        set
        {
            // Only "." is accepted, and accepting it changes nothing because the getter always
            // returns ".".
            if (value != ".")
            {
                throw CommonExceptionFactory.CreateNotSupported();
            }
        }
        get
        {
            return ".";
        }
    }

    /// <include file='CommandBuilder.xdoc' path='//property[@name="DataAdapter"]/main/*' />
    public DB2DataAdapter DataAdapter
    {
        get
        {
            // Returns null if the base holds an adapter of another type.
            return base.DataAdapter as DB2DataAdapter;
        }
        set
        {
            DB2DataAdapter oldAdapter = (DB2DataAdapter) base.DataAdapter;
            // On a real change, both handlers are removed from the old adapter before the base
            // stores the new one, and the base then hooks the new adapter through
            // SetRowUpdatingHandler. Setting the same adapter again does nothing.
            if ((object)oldAdapter != (object)value)
            {
                if (null != oldAdapter)
                {
                    oldAdapter.RowUpdating -= this.del;
                    this.del = null;

                    oldAdapter.RowUpdated  -= this.del2;
                    this.del2 = null;
                }

                base.DataAdapter = value;
            }
        }
    }

    /// <summary>Always ".".</summary>
    public override string SchemaSeparator
    {
        set
        {
            // Same rule as CatalogSeparator: only "." is accepted and nothing changes.
            if (value != ".")
            {
                throw CommonExceptionFactory.CreateNotSupported();
            }
        }
        get
        {
            return ".";
        }
    }

    /// <include file='CommandBuilder.xdoc' path='//method[@name="DB2CommandBilder.ctors"]/main/*' />
    /// <overloads></overloads>
    public DB2CommandBuilder()
    {
        // Suppresses the finalizer inherited from Component, so builders are never queued for
        // finalization and Dispose(false) does not run from a finalizer.
        GC.SuppressFinalize(this);

        // A double quote is the only non-empty value that the QuotePrefix and QuoteSuffix setters
        // accept.
        this.QuotePrefix = "\"";
        this.QuoteSuffix = "\"";
    }

    /// <include file='CommandBuilder.xdoc' path='//method[@name="DB2CommandBilder.ctors"]/overload[@name="class:DB2CommandBuilder3"]/*' />
    /// <overloads></overloads>
    public DB2CommandBuilder(DB2DataAdapter adapter) : this()
    {
        // Goes through the DataAdapter setter so the base stores the adapter and hooks its
        // RowUpdating event.
        this.DataAdapter = adapter;
    }

    /// <summary>
    /// Retrieves parameter information from the stored procedure specified
    /// in the <code>DB2Command</code> and populates the Parameters collection
    /// of the specified <code>DB2Command</code> object.
    /// </summary>
    /// <param name="command">The <code>DB2Command</code> referencing the
    /// stored procedure from which the parameter information is to be
    /// derived.
    /// <br>&nbsp;</br>
    /// <seealso cref="DB2Command.CommandText"/>
    /// <seealso cref="DB2Command.CommandType"/>
    /// <seealso cref="DB2Command.Connection"/>
    /// </param>
    /// <exception cref="InvalidOperationException">
    /// The connection of the command is not open.
    /// </exception>
    public static void DeriveParameters(DB2Command command)
    {
        if (command == null)
        {
            throw CommonExceptionFactory.CreateArgumentNull();
        }

        // A command without a connection, or with a closed one, is rejected before anything is
        // changed.
        if (command.Connection == null ||
            command.Connection.State != ConnectionState.Open)
        {
            throw CommonExceptionFactory.CreateConnectionRequiredForDeriveParams();
        }

        // Existing parameters are discarded first, so the collection ends up holding only the
        // derived ones.
        command.parameterCollection.Clear();
        command.DeriveProcedureParameters();
    }

    /// <summary>
    /// Returns an automatically generated DB2Command object that is used
    /// to perform deletions at the data source.
    /// </summary>
    /// <returns>
    /// The automatically generated DB2Command object required to perform
    /// deletions.
    /// </returns>
    public DB2Command GetDeleteCommand()
    {
        // The base builds the command from the adapter's SELECT schema through the overrides here;
        // InitializeCommand has already cast it to DB2Command.
        return (DB2Command) base.GetDeleteCommand();
    }

    /// <summary>
    /// Returns an automatically generated DB2Command object that is used
    /// to perform insertions at the data source.
    /// </summary>
    /// <returns>
    /// The automatically generated DB2Command object required to perform
    /// insertions.
    /// </returns>
    public DB2Command GetInsertCommand()
    {
        // Built the same way as the delete command, with values bound through the placeholders
        // from GetParameterPlaceholder.
        return (DB2Command) base.GetInsertCommand();
    }

    /// <summary>
    /// Returns an automatically generated DB2Command object that is used to
    /// perform updates at the data source.
    /// </summary>
    /// <returns>
    /// The automatically generated DB2Command object required to perform
    /// updates.
    /// </returns>
    public DB2Command GetUpdateCommand()
    {
        // Built the same way; whether a key is needed is set by AllowUpdateWithoutKey.
        return (DB2Command) base.GetUpdateCommand();
    }

    /// <summary>
    /// Gets or sets the beginning character or characters to use when specifying
    /// database objects (for example, tables or columns) whose names contain
    /// characters such as spaces or reserved tokens.
    /// </summary>
    /// <remarks>
    /// The DB2 quote character is the double quote, ("). The dot, (.),
    /// also receives special treatment. This character separates the
    /// different portions of a schema-qualified name. Thus a table named
    /// <c>SCHEMANAME.TABLENAME.COLUMNNAME</c> will be interpreted as having
    /// a schema name of <c>SCHEMANAME</c>, a table name of <c>TABLENAME</c>,
    /// and a column named <c>COLUMNNAME</c>.
    /// </remarks>
    public override string QuotePrefix
    {
        get
        {
            return base.QuotePrefix;
        }
        set
        {
            // Null is stored as an empty string; apart from that, only a double quote or an empty
            // string is allowed, and anything else throws NotSupported.
            if (value == null)
            {
                base.QuotePrefix = String.Empty;
            }
            else if ("\"" != value && String.Empty != value)
            {
                throw CommonExceptionFactory.CreateNotSupported();
            }
            else
            {
                base.QuotePrefix = value;
            }
        }
    }

    /// <include file='CommandBuilder.xdoc' path='//property[@name="QuoteSuffix"]/main/*' />
    public override string QuoteSuffix
    {
        get
        {
            return base.QuoteSuffix;
        }
        set
        {
            // Same rule as QuotePrefix: null becomes empty, and only a double quote or empty is
            // accepted.
            if (value == null)
            {
                base.QuoteSuffix = String.Empty;
            }
            else if ("\"" != value && String.Empty != value)
            {
                throw CommonExceptionFactory.CreateNotSupported();
            }
            else
            {
                base.QuoteSuffix = value;
            }
        }
    }

    /// <remarks>
    /// Puts quotes around the identifier and doubles the quotes embedded
    /// in it. If unquotedIdentifier is "", the result is "\"\"".
    /// </remarks>
    public override string QuoteIdentifier(string unquotedIdentifier)
    {
        if(unquotedIdentifier == null)
        {
            throw CommonExceptionFactory.CreateArgumentNull();
        }

        // Always uses double quotes, whatever QuotePrefix and QuoteSuffix hold; for example, A"B
        // becomes "A""B".
        StringBuilder builder = new StringBuilder();
        builder.Append("\"");
        builder.Append(unquotedIdentifier.Replace("\"", "\"\""));
        builder.Append("\"");

        return builder.ToString();
    }

    /// <summary>
    /// Given a quoted identifier, it returns the correct, unquoted form
    /// of that identifier.
    /// </summary>
    /// <param name="quotedIdentifier">
    /// The identifier that will have its embedded quotes removed.
    /// </param>
    /// <returns>
    /// The unquoted identifier, with embedded quotes properly unescaped.
    /// </returns>
    /// <include file='CommandBuilder.xdoc' path='//method[@name="UnquoteIdentifier"]/main/*' />
    public override string UnquoteIdentifier(string quotedIdentifier)
    {
        if (quotedIdentifier == null)
        {
            throw CommonExceptionFactory.CreateArgumentNull();
        }
        // Needs at least the two delimiters, so a lone " throws while "" unquotes to an empty
        // string. For example, "A""B" gives A"B.
        if (quotedIdentifier.Length < 2 ||
              quotedIdentifier[0] != '"' ||
              quotedIdentifier[quotedIdentifier.Length - 1] != '"')
        {
            throw CommonExceptionFactory.CreateNotSupported();
        }

        // Strip the delimiters
        return quotedIdentifier
            .Substring(1, quotedIdentifier.Length - 2)
            .Replace("\"\"", "\"");
    }
}
} // namespace JalroNia.DB2
