using System;
using System.Data;
using System.Data.Common;
using Database.Common;

namespace Sybase.Client
{
	/// <summary>
	/// Fills DataSets from a SybaseCommand and sends their changes back through the insert, update
	/// and delete commands (SybaseCommandBuilder writes them).
	/// </summary>
	public sealed class SybaseDataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapter
	{
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		private int m_updateBatchSize = 1;
		private BatchCommand m_batch;

		public SybaseDataAdapter()
		{
			GC.SuppressFinalize(this);
		}

		public SybaseDataAdapter(SybaseCommand selectCommand) : this()
		{
			SelectCommand = selectCommand;
		}

		public SybaseDataAdapter(string selectCommandText, string selectConnectionString) : this()
		{
			SelectCommand = new SybaseCommand(selectCommandText, new SybaseConnection(selectConnectionString));
		}

		public SybaseDataAdapter(string selectCommandText, SybaseConnection selectConnection) : this()
		{
			SelectCommand = new SybaseCommand(selectCommandText, selectConnection);
		}

		public new SybaseCommand SelectCommand
		{
			get { return base.SelectCommand as SybaseCommand; }
			set { base.SelectCommand = value; }
		}

		public new SybaseCommand InsertCommand
		{
			get { return base.InsertCommand as SybaseCommand; }
			set { base.InsertCommand = value; }
		}

		public new SybaseCommand UpdateCommand
		{
			get { return base.UpdateCommand as SybaseCommand; }
			set { base.UpdateCommand = value; }
		}

		public new SybaseCommand DeleteCommand
		{
			get { return base.DeleteCommand as SybaseCommand; }
			set { base.DeleteCommand = value; }
		}

		/// <summary>
		/// Rows sent in one request when Update runs; 0 sends them all at once. Above 1 the
		/// commands go together through BatchCommand.
		/// </summary>
		public override int UpdateBatchSize
		{
			get { return m_updateBatchSize; }
			set
			{
				if (value < 0)
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("UpdateBatchSize");
				m_updateBatchSize = value;
			}
		}

		protected override void InitializeBatching()
		{
			m_batch = new BatchCommand(SelectCommand);
		}

		protected override int AddToBatch(IDbCommand command)
		{
			return m_batch.AddCommand((SybaseCommand)command);
		}

		protected override int ExecuteBatch()
		{
			return m_batch.ExecuteAll();
		}

		protected override void ClearBatch()
		{
			m_batch.Reset();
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
			return m_batch.TryGetResult(commandIdentifier, out recordsAffected, out error);
		}

		protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
		{
			return m_batch.GetParameter(commandIdentifier, parameterIndex);
		}

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new SybaseRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new SybaseRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			SybaseRowUpdatingEventHandler handler = (SybaseRowUpdatingEventHandler)Events[EventRowUpdating];
			if (handler != null && value is SybaseRowUpdatingEventArgs)
			{
				handler(this, (SybaseRowUpdatingEventArgs)value);
			}
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			SybaseRowUpdatedEventHandler handler = (SybaseRowUpdatedEventHandler)Events[EventRowUpdated];
			if (handler != null && value is SybaseRowUpdatedEventArgs)
			{
				handler(this, (SybaseRowUpdatedEventArgs)value);
			}
		}

		public event SybaseRowUpdatingEventHandler RowUpdating
		{
			add { Events.AddHandler(EventRowUpdating, value); }
			remove { Events.RemoveHandler(EventRowUpdating, value); }
		}

		public event SybaseRowUpdatedEventHandler RowUpdated
		{
			add { Events.AddHandler(EventRowUpdated, value); }
			remove { Events.RemoveHandler(EventRowUpdated, value); }
		}
	}
}
