/*
 * Builds the UPDATE and DELETE SQL that a DB2DataAdapter runs for changed rows, using the schema
 * of the adapter's select command. Attaching to an adapter subscribes to its RowUpdating and
 * RowUpdated events and stores this builder in the adapter's CommandBuilder; the static
 * RowUpdating handler reads that property back to call updateRow. Each generation first rejects
 * stored-procedure and batch selects and gathers schema information. CommonCommandBuilderImpl then
 * writes the statement, consulting the overrides here to pick WHERE columns, type the parameters
 * and match NULL original values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using MiviTra.Common;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	/// <summary>
	/// Generates update and delete commands for a DB2 data adapter.
	/// </summary>
	internal class DB2CommandBuilderImpl : CommonCommandBuilderImpl
	{
		internal const string footprint = "$Revision:   1.4  $";

		internal DB2CommandBuilderImpl() {}

		/// <summary>
		/// Event wiring happens at construction, so a builder made with an adapter is active at
		/// once.
		/// </summary>
		internal DB2CommandBuilderImpl(DB2DataAdapter adapter) 
		{
			m_adapter = adapter;
			addEventHandlers();
		}

		internal new DB2DataAdapter DataAdapter
		{
			get
			{
				return (DB2DataAdapter)m_adapter;
			}
			set
			{
				base.DataAdapter = value;
			}
		}

		/// <summary>
		/// Parameters are named P plus their position, for example P3, sized from the schema's
		/// ColumnSize and bound to BaseColumnName, so the value comes from that column in the given
		/// row version.
		/// </summary>
		protected override IDbDataParameter createParameter(int paramNumber, DataRow schemaRow, DataRowVersion version) 
		{
			DB2Parameter param;
			DB2DbType providerType;
			String parameterName = "P" + paramNumber;
			
			providerType = getProviderType(schemaRow);
			String sourceColumn;
			int size = (int)schemaRow["ColumnSize"];
			sourceColumn = schemaRow["BaseColumnName"].ToString(); 
			param = new DB2Parameter(parameterName, providerType, size, sourceColumn);
		
			param.SourceVersion = version;

			return param;
		}

		protected override void addEventHandlers()
		{
			if (null == DataAdapter)
				return;

			DataAdapter.RowUpdating += new DB2RowUpdatingEventHandler(OnRowUpdating);
			DataAdapter.RowUpdated += new DB2RowUpdatedEventHandler(OnRowUpdated);
			DataAdapter.CommandBuilder = this;
		}

		/// <summary>
		/// CommandBuilder is cleared before unsubscribing; the new delegate instances still remove
		/// the earlier ones because delegates compare equal by target and method.
		/// </summary>
		protected override void removeEventHandlers() 
		{
			if (null == DataAdapter)
				return;

			DataAdapter.CommandBuilder = null;
			DataAdapter.RowUpdating -= new DB2RowUpdatingEventHandler(OnRowUpdating);
			DataAdapter.RowUpdated -= new DB2RowUpdatedEventHandler(OnRowUpdated);
		}

		//
		// Catch the RowUpdating event, get the command builder, and call the method to update the row.
		//
		internal static void OnRowUpdating(object sender, DB2RowUpdatingEventArgs args) 
		{
            // The sender must be a DB2DataAdapter whose CommandBuilder was set by
            // addEventHandlers, otherwise the cast or the call fails.
            if (null == args)
                throw CEM.CreateExceptionByType(typeof(System.ArgumentNullException));

			DB2DataAdapter da = (DB2DataAdapter)sender;
			DB2CommandBuilderImpl cb = da.CommandBuilder;
			cb.updateRow(args);
		}

		//
		// After the command is executed and any rows are updated, this event is fired.
		//
		internal static void OnRowUpdated(object sender, DB2RowUpdatedEventArgs args) 
		{
		}

		protected override bool isColumnSearchable(DataRow row)
		{
			// Lob and long types return false, which keeps them out of the WHERE clause through
			// useColumnInWhereClause.
			switch(getProviderType(row))
			{
				case DB2DbType.Blob:
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
				case DB2DbType.LongVarBinary:
				case DB2DbType.LongVarChar:
				case DB2DbType.LongVarGraphic:
					return false;
			}

			return true;
		} 

		protected override bool isColumnNullable(DataRow row) 
		{
			// A row with no AllowDBNull value is treated as nullable.
			DataColumn column = m_schemaInfo.Columns["AllowDBNull"];
			if (!row.IsNull(column))
				return (bool)row[column];
			return true;
		}

		protected override void generateUpdateCommand(RowUpdatingEventArgs args, bool closeConnection)
		{
			// preGenerateCommand must run first because it gathers the schema that the base
			// generation reads.
			preGenerateCommand(args, closeConnection);
			base.generateUpdateCommand(args, closeConnection);
			postGenerateCommand();
		}
		
		protected override void generateDeleteCommand(RowUpdatingEventArgs args, bool closeConnection)
		{
			preGenerateCommand(args, closeConnection);
			base.generateDeleteCommand(args, closeConnection);
			postGenerateCommand();
		}

		private static DB2DbType getProviderType(DataRow row) 
		{
			// ProviderType must hold a boxed int; unboxing any other numeric type throws
			// InvalidCastException.
			return (DB2DbType)((int)row["ProviderType"]);
		}

		//
		// Returns TRUE if the column is searchable, not some type of expression,
		// and is not a version column.
		//							 
		protected override bool useColumnInWhereClause(DataRow row, bool isDelete)
		{
			if (isColumnExpression(row))
				return false;
			if (!isColumnSearchable(row))
				return false;
			if (isColumnRowVersion(row))
				return false;

			return true;
		}

		//
		// Returns true if a key or identity column appears in the select list or if updates are allowed 
		// without a key.
		//
		protected override bool verifySelectListIsUnique()
		{
			// When updates without a key are allowed, the select list is accepted; otherwise a
			// single key or identity column anywhere in the schema is enough.
			if (m_allowUpdateWithoutKey)
				return true;

			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if (isColumnKey(row))
					return true;
				if (isColumnIdentity(row))
					return true;
			}

			return false;
		}

        protected override void buildNullExpression(RowUpdatingEventArgs args, ref int paramNumber, DataRow schemaRow, IDbCommand command, StringBuilder sql)
        {
            DB2Connection connection = (DB2Connection)m_adapter.SelectCommand.Connection;
            String parameterName = "P" + paramNumber;
            // The post-increment gives this parameter the current number and advances the caller's
            // counter by one.
            IDbDataParameter parameter = createParameter(paramNumber++, schemaRow, DataRowVersion.Original);
            command.Parameters.Add(parameter);
            DB2DbType providerType = (DB2DbType)schemaRow["ProviderType"];
            sql.Append("(");
            appendObjectName(sql, parameter.SourceColumn);
            sql.Append(" IS NULL AND CAST(? AS ");
            sql.Append(DRDAUtil.DB2DbType2SQLTypeName(providerType));
            // For example, a VarChar of ColumnSize 20 appends (20) and a Decimal of precision 10
            // and scale 2 appends (10,2); unlisted types get no length, giving text like (<column>
            // IS NULL AND CAST(? AS <type>(20)) IS NULL) OR ( with the last parenthesis left open.
            switch (providerType)
            {
                case DB2DbType.Binary:
                case DB2DbType.Blob:
                case DB2DbType.Char:
                case DB2DbType.DbClob:
                case DB2DbType.Graphic:
                case DB2DbType.LongVarBinary:
                case DB2DbType.LongVarChar:
                case DB2DbType.LongVarGraphic:
                case DB2DbType.VarBinary:
                case DB2DbType.VarChar:
                case DB2DbType.VarGraphic:
                    sql.Append("(" + schemaRow["ColumnSize"].ToString() + ")");
                    break;
                case DB2DbType.Decimal:
                    sql.Append("(" + schemaRow["NumericPrecision"].ToString() + "," + schemaRow["NumericScale"].ToString() + ")");
                    break;
            }
            sql.Append(") IS NULL) OR (");
        }

		private void preGenerateCommand(RowUpdatingEventArgs args, bool closeConnection)
		{
			// A stored-procedure select is rejected before any schema is gathered; the batch check
			// comes after schema gathering.
			if (m_adapter.SelectCommand.CommandType == 
				CommandType.StoredProcedure)
				throw DB2Exception.create(DB2ExceptionReason.CMD_SP_CANNOT_BE_GENERATED);

			gatherSchemaInfo(closeConnection);

			if (((DB2Command)m_adapter.SelectCommand).CommandImpl.isBatchSelect)
				throw DB2Exception.create(DB2ExceptionReason.CMD_BATCH_CANNOT_BE_GENERATED);

			DB2Connection connection = (DB2Connection)m_adapter.SelectCommand.Connection;

			// Turns on null matching in the base generation for every command built here.
			m_useNullExpression = true;
		}

		private void postGenerateCommand()
		{
			DB2Connection connection = (DB2Connection)m_adapter.SelectCommand.Connection;
		}
	}
}
