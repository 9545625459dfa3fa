using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// Fills data sets from SQLServerCommand readers and sends changed rows back through its
	/// INSERT, UPDATE and DELETE commands (which SQLServerCommandBuilder can make).
	/// </summary>
	[DefaultEvent("RowUpdated")]
	public sealed class SQLServerDataAdapter : DbDataAdapter, ICloneable
	{
		internal const string Footprint = "$Revision:   1.9.5.0  $";

		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		private int updateBatchSize = 1;
		private SQLServerBatchCommand batchCommand;

		public SQLServerDataAdapter()
		{
		}

		public SQLServerDataAdapter(SQLServerCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public SQLServerDataAdapter(string selectCommandText, SQLServerConnection selectConnection)
		{
			SelectCommand = new SQLServerCommand(selectCommandText, selectConnection);
		}

		public SQLServerDataAdapter(string selectCommandText, string selectConnectionString)
			: this(selectCommandText, new SQLServerConnection(selectConnectionString))
		{
		}

		private SQLServerDataAdapter(SQLServerDataAdapter from) : base(from)
		{
		}

		public new SQLServerCommand SelectCommand
		{
			get { return (SQLServerCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new SQLServerCommand InsertCommand
		{
			get { return (SQLServerCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}

		public new SQLServerCommand UpdateCommand
		{
			get { return (SQLServerCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}

		public new SQLServerCommand DeleteCommand
		{
			get { return (SQLServerCommand)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}

		public event SQLServerRowUpdatedEventHandler RowUpdated
		{
			add { Events.AddHandler(EventRowUpdated, value); }
			remove { Events.RemoveHandler(EventRowUpdated, value); }
		}

		public event SQLServerRowUpdatingEventHandler RowUpdating
		{
			add { Events.AddHandler(EventRowUpdating, value); }
			remove { Events.RemoveHandler(EventRowUpdating, value); }
		}

		/// <summary>
		/// Rows sent in one request when Update runs; 0 sends them all at once. Above 1 the
		/// commands go together as one batch (SQLServerBatchCommand).
		/// </summary>
		public override int UpdateBatchSize
		{
			get { return updateBatchSize; }
			set
			{
				if (value < 0)
				{
					throw MiviTra.Common.CEM.CreateArgumentOutOfRangeWithMessage("UpdateBatchSize");
				}
				updateBatchSize = value;
			}
		}

		protected override void InitializeBatching()
		{
			batchCommand = new SQLServerBatchCommand(SelectCommand);
		}

		protected override int AddToBatch(IDbCommand command)
		{
			return batchCommand.AddCommand((SQLServerCommand)command);
		}

		protected override int ExecuteBatch()
		{
			return batchCommand.Execute();
		}

		protected override void ClearBatch()
		{
			batchCommand.Clear();
		}

		protected override void TerminateBatching()
		{
			if (batchCommand != null)
			{
				batchCommand.Dispose();
				batchCommand = null;
			}
		}

		protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
		{
			return batchCommand.GetRecordsAffected(commandIdentifier, out recordsAffected, out error);
		}

		protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
		{
			return batchCommand.GetParameter(commandIdentifier, parameterIndex);
		}

		object ICloneable.Clone()
		{
			return new SQLServerDataAdapter(this);
		}

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new SQLServerRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new SQLServerRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			SQLServerRowUpdatedEventHandler handler = (SQLServerRowUpdatedEventHandler)Events[EventRowUpdated];
			if (handler != null && value is SQLServerRowUpdatedEventArgs)
			{
				handler(this, (SQLServerRowUpdatedEventArgs)value);
			}
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			SQLServerRowUpdatingEventHandler handler = (SQLServerRowUpdatingEventHandler)Events[EventRowUpdating];
			if (handler != null && value is SQLServerRowUpdatingEventArgs)
			{
				handler(this, (SQLServerRowUpdatingEventArgs)value);
			}
		}
	}
}
