using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Fills a DataSet from the server and sends its changes back through the insert, update and
	/// delete commands (which an <see cref="OracleCommandBuilder"/> can make): row by row, or with
	/// UpdateBatchSize above 1 in batches (OracleBatchCommand).
	/// </summary>
	[DefaultEvent("RowUpdated")]
	public sealed class OracleDataAdapter : DbDataAdapter, ICloneable
	{
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		private int m_updateBatchSize = 1;
		private OracleBatchCommand m_batch;

		public OracleDataAdapter()
		{
		}

		public OracleDataAdapter(OracleCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
		{
			SelectCommand = new OracleCommand(selectCommandText, selectConnection);
		}

		public OracleDataAdapter(string selectCommandText, string selectConnectionString)
			: this(selectCommandText, new OracleConnection(selectConnectionString))
		{
		}

		private OracleDataAdapter(OracleDataAdapter from) : base(from)
		{
		}

		public new OracleCommand SelectCommand
		{
			get { return (OracleCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new OracleCommand InsertCommand
		{
			get { return (OracleCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}

		public new OracleCommand UpdateCommand
		{
			get { return (OracleCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}

		public new OracleCommand DeleteCommand
		{
			get { return (OracleCommand)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}

		public event OracleRowUpdatedEventHandler RowUpdated
		{
			add { Events.AddHandler(EventRowUpdated, value); }
			remove { Events.RemoveHandler(EventRowUpdated, value); }
		}

		public event OracleRowUpdatingEventHandler RowUpdating
		{
			add { Events.AddHandler(EventRowUpdating, value); }
			remove { Events.RemoveHandler(EventRowUpdating, value); }
		}

		/// <summary>
		/// Rows sent in one request when Update runs; 0 sends them all at once.
		/// </summary>
		public override int UpdateBatchSize
		{
			get { return m_updateBatchSize; }
			set
			{
				if (value < 0)
					throw CEM.CreateArgumentOutOfRangeWithMessage("UpdateBatchSize");
				m_updateBatchSize = value;
			}
		}

		protected override void InitializeBatching()
		{
			m_batch = new OracleBatchCommand(SelectCommand);
		}

		protected override int AddToBatch(IDbCommand command)
		{
			return m_batch.AddCommand((OracleCommand)command);
		}

		protected override int ExecuteBatch()
		{
			return m_batch.Execute();
		}

		protected override void ClearBatch()
		{
			m_batch.Clear();
		}

		protected override void TerminateBatching()
		{
			if (m_batch != null)
			{
				m_batch.Dispose();
				m_batch = null;
			}
		}

		protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
		{
			return m_batch.GetRecordsAffected(commandIdentifier, out recordsAffected, out error);
		}

		protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
		{
			return m_batch.GetParameter(commandIdentifier, parameterIndex);
		}

		object ICloneable.Clone()
		{
			return new OracleDataAdapter(this);
		}

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new OracleRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new OracleRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			OracleRowUpdatedEventHandler handler = (OracleRowUpdatedEventHandler)Events[EventRowUpdated];
			if (handler != null && value is OracleRowUpdatedEventArgs)
				handler(this, (OracleRowUpdatedEventArgs)value);
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			OracleRowUpdatingEventHandler handler = (OracleRowUpdatingEventHandler)Events[EventRowUpdating];
			if (handler != null && value is OracleRowUpdatingEventArgs)
				handler(this, (OracleRowUpdatingEventArgs)value);
		}
	}
}
