using System;
using System.Data;
using System.Data.Common;

using MiviTra.Common;

namespace JalroNia.Oracle
{
    // this is the implementation class for the OracleCommandBuilder class
    internal class OracleCommandBuilderImpl : CommonCommandBuilderImpl
    {
        internal const String footprint = "$Revision:   1.5  $";

        //create a new builder
        internal OracleCommandBuilderImpl()
        {
        }

        //create a new builder and assign it to the passed-in adapter.
        //then add the event handlers
        internal OracleCommandBuilderImpl(OracleDataAdapter adapter)
        {
            this.m_adapter = adapter;
            addEventHandlers();
        }
        internal new OracleDataAdapter DataAdapter
        {
            get {return (OracleDataAdapter)m_adapter;}
            set {base.DataAdapter = value;}
        }


        //create named parameters with source column mapping for manipulating 
        //SQL DML written for the DataSource (when managed by the DataAdapter)
        protected override IDbDataParameter createParameter(int paramNumber, DataRow schemaRow, DataRowVersion version)
        {
            OracleParameter parameter;
            OracleDbType dbType;

            // Parameters are named by position, e.g. number 3 gives "P3".
            string name = "P" + paramNumber;
            dbType = getProviderType(schemaRow);
            // ColumnSize is cast straight to int, so a null or non-int schema value throws here.
            int size = (int) schemaRow["ColumnSize"];
            String baseColumnName;
            baseColumnName = schemaRow["BaseColumnName"].ToString();
            //Skipping NumericPrecision and NumericScale in the constructor
            parameter = new OracleParameter(name, dbType, size, baseColumnName);
            parameter.SourceVersion = version;
            return parameter;
        }


        /// <summary>
        ///  register our EventHandler delegates
        /// </summary>
        protected override void addEventHandlers()
        {
            if (this.DataAdapter == null)
                return;

            //Code added to handle parameter output
            this.DataAdapter.RowUpdating += new OracleRowUpdatingEventHandler(OnRowUpdating);
            this.DataAdapter.RowUpdated += new OracleRowUpdatedEventHandler(OnRowUpdated);
            // The adapter keeps a reference to this builder so the static handlers below can find
            // it from the sender.
            this.DataAdapter.CommandBuilder = this;
        }
        

        //put back original handlers
        protected override void removeEventHandlers()
        {
            if (this.DataAdapter == null)
                return;

            // The reference is cleared before the handlers are removed; the handlers read it from
            // the adapter and would fail once it is null.
            this.DataAdapter.CommandBuilder = null;

            //Code added to handle parameter output
            this.DataAdapter.RowUpdating -= new OracleRowUpdatingEventHandler(OnRowUpdating);
            this.DataAdapter.RowUpdated -= new OracleRowUpdatedEventHandler(OnRowUpdated);
        }

        internal static void OnRowUpdating(object sender, OracleRowUpdatingEventArgs args)
        {
            if (null == args)
                throw CEM.CreateExceptionByType(typeof(ArgumentNullException));

            OracleDataAdapter adapter = (OracleDataAdapter) sender;
            // The sender must be an OracleDataAdapter whose CommandBuilder is set, otherwise this
            // call throws.
            OracleCommandBuilderImpl builder = adapter.CommandBuilder;
            builder.updateRow(args);
        }

        internal static void OnRowUpdated(object sender, OracleRowUpdatedEventArgs args)
        {
            if (null == args)
                throw CEM.CreateExceptionByType(typeof(ArgumentNullException));

            OracleDataAdapter adapter = (OracleDataAdapter) sender;
            OracleCommandBuilderImpl builder = adapter.CommandBuilder;
            builder.updatedRow(args);
        }

        /// <summary>
        /// Loop over parameters and add them to the DataRow
        /// </summary>
        /// <param name="args"></param>
        private void updatedRow(OracleRowUpdatedEventArgs args)
        {
            //If this is an insert, get the output parameters
            if (args.StatementType != StatementType.Insert)
                return;

            try
            {
                if (args.Status == UpdateStatus.Continue && args.Command != null)
                {
                    IDbCommand cmd;
                    cmd = m_insertCommand;

                    //If not for our command do nothing
                    if (!(object.ReferenceEquals(cmd, args.Command)))
                        return;
                
                    //Get Paramater Collection
                    IDataParameterCollection ParmsC = cmd.Parameters;


                    //By default Missing Parameter Action Behave the same as
                    //SqlClient
                    parameterOutput(ParmsC, args);
                }
            }
            catch (Exception e)
            {
                args.Status = UpdateStatus.ErrorsOccurred;
                args.Errors = e;
            }
        }

        /// <summary>
        /// Iterated parameters and wlll output the values as needed
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="args"></param>
        private void parameterOutput(IDataParameterCollection parameters, OracleRowUpdatedEventArgs args)
        {
            //Setup
            DataRow row = args.Row;
            DataTableMapping tableMapping = args.TableMapping;
            // Only passthrough is carried over; every other mapping action is treated as an error.
            MissingMappingAction mappingAction = 
                ((IDataAdapter)m_adapter).MissingMappingAction == MissingMappingAction.Passthrough ? MissingMappingAction.Passthrough : MissingMappingAction.Error;

            //For each Parameter
            int PC_Count = parameters.Count;

            for(int i = 0; i < PC_Count; i++)
            {
                IDataParameter Param = (IDataParameter) parameters[i];

                //Check to see if the return value is of interest
                //We only need to take out Identitiy Columns
                if ( ParameterDirection.ReturnValue == Param.Direction )
                {
                    DataColumnMapping columnMapping = null;
                    DataColumn dataColumn = null;


                    //Find the Column over which to iterate - Allows us
                    //renaming capabilities
                    columnMapping = tableMapping.GetColumnMappingBySchemaAction(
                         Param.SourceColumn, mappingAction);

                    if(columnMapping != null)
                    {
                        //We have a Column - Now get a related dataset column
                        //We don't want to modify the schema
                        dataColumn = columnMapping.GetDataColumnBySchemaAction(
                            row.Table, null, MissingSchemaAction.Ignore);

                        if ( dataColumn != null )
                            row[dataColumn] = Param.Value;    
                    }
                }
            }
        }

        //Updated for Orace Data Types
        //      See 3.2.7 of Command Builder Spec
        protected override bool isColumnSearchable(DataRow row)
        {
            OracleDbType providerType = getProviderType(row);
            switch (providerType)
            {
                // Large object and long types are excluded from searchable columns, so they are
                // never used in WHERE clauses of generated commands.
                case OracleDbType.Bfile:
                case OracleDbType.Blob:
                case OracleDbType.Clob:
                case OracleDbType.Long:
                case OracleDbType.LongRaw:
                case OracleDbType.NClob:
                    return false;
                default:
                    break;
            }

            return true;
        }

        //Ok - We then get the Common Implementation and add a Statement
        //to change the returned ROWID into a provider specific parameter
        protected override void generateInsertCommand(bool closeConnection)
        {
            base.generateInsertCommand(closeConnection);

            foreach (DataRow row in m_schemaInfo.Rows) 
            {

                // One rowid return parameter is added at most, on the first identity column found,
                // to receive the inserted row's rowid.
                if (isColumnIdentity(row))
                {
                    OracleParameter parameter;
                    parameter = new OracleParameter("RTN", OracleDbType.RowId);
                    // Source column ROWID lets parameterOutput write the returned rowid into the
                    // row's ROWID column.
                    parameter.SourceColumn = "ROWID";
                    parameter.Direction = ParameterDirection.ReturnValue;
                    m_insertCommand.Parameters.Add(parameter);
                    break;
                }
            }
        }


        //Helper method to get the ProviderType of a SchemaRow
        private static OracleDbType getProviderType(DataRow row)
        {
            return (OracleDbType)row["ProviderType"];
        }


    }
}
