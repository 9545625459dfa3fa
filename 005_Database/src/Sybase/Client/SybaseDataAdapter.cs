using System;
using System.Data;
using System.Data.Common;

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
