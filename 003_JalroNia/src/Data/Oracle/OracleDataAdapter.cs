using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Fills a DataSet from the server and sends its changes back, row by row, through the
	/// insert, update and delete commands (which an <see cref="OracleCommandBuilder"/> can make).
	/// </summary>
	[DefaultEvent("RowUpdated")]
	public sealed class OracleDataAdapter : DbDataAdapter, ICloneable
	{
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();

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
