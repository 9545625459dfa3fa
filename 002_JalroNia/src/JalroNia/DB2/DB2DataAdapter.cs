namespace JalroNia.DB2
{
using System;
using System.Data;
using System.Data.Common;

using Database.Common;

/// <summary>Represents a data set of commands and a database connection
/// that are used to fill the data set.</summary>
public sealed class DB2DataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapter
{
	internal const string RevisionTag = "$Revision:   1.14.2.0  $";

	/// <summary>Constructor.</summary>
	public DB2DataAdapter() : base()
	{
		// Behavior prior to 3.0 was to execute commands one by one.  Behavior starting in 3.0 has changed to use DB2 Array binding
		// for bulk commands.  To automatically revert back to the program default UpdateBatchSize = 1, our architecture demands
		// we set this in the constructor as base(DbDataAdapter) already set it to 0;
		m_updateBatchSize = 1;

		// Component declares a finalizer, and suppressing it here means garbage collection never
		// runs Dispose(false) on an adapter that was not disposed.
		System.GC.SuppressFinalize(this);
	}

	/// <summary>Initializes a new instance of the
	/// JalroNia.DB2.DB2DataAdapter class with the specified selectCommand.
	/// </summary>
	/// <param name="selectCommand">An
	/// JalroNia.DB2.DB2Command object that is a SELECT statement.
	/// </param>
	public DB2DataAdapter(DB2Command selectCommand) : this()
	{
		this.SelectCommand	=	selectCommand;
	}

	/// <summary>Initializes a new instance of the
	/// JalroNia.DB2.DB2DataAdapter class with a selectCommandText and
	/// selectConnectionString.</summary>
	/// <param name="selectCommandText">A string that is a SELECT statement.
	/// </param>
	/// <param name="selectConnectionString">The connection string.
	/// </param>
	public DB2DataAdapter(string selectCommandText, string selectConnectionString) : this()
	{
		// The adapter creates this connection itself, and it can be reached only through
		// SelectCommand.
		DB2Connection dA	=	new DB2Connection(selectConnectionString);
		DB2Command dB		=	new DB2Command(selectCommandText, dA);
		this.SelectCommand	=	dB;
	}


	/// <summary>Initializes a new instance of the
	/// JalroNia.DB2.DB2DataAdapter class with a selectCommandText and the
	/// selectConnection object.</summary>
	/// <param name="selectCommandText">A string that is a SELECT statement.
	/// </param>
	/// <param name="selectConnection">The connection.
	/// </param>
	public DB2DataAdapter(string selectCommandText, DB2Connection selectConnection) :this()
	{
		DB2Command db		=	new DB2Command(selectCommandText, selectConnection);
		this.SelectCommand	=	db;
	}


	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.SelectCommand"]/*'/>
	new public DB2Command SelectCommand {
		get {
			// The as cast returns null instead of throwing when the base holds a command of
			// another type.
			return base.SelectCommand as DB2Command;
		}
		set {
 			base.SelectCommand	=	value;
		}
	}
	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.InsertCommand"]/*'/>
	new public DB2Command InsertCommand {
		get {
			return base.InsertCommand as DB2Command;
		}
		set {
			base.InsertCommand	=	value;
		}
	}
	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.UpdateCommand"]/*'/>
	new public DB2Command UpdateCommand {
		get {
			return base.UpdateCommand as DB2Command;
		}
		set {
			base.UpdateCommand	=	value;
		}
	}
	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.DeleteCommand"]/*'/>
	new public DB2Command DeleteCommand {
		get {
			return base.DeleteCommand as DB2Command;
		}
		set {
			base.DeleteCommand	=	value;
		}
	}


	CommandBatch m_batchCommand = null;

	/// <summary>
	/// DbDataAdapter.Update calls this only when UpdateBatchSize is not 1. The first non-null
	/// command is taken, in the fixed order update, insert, delete, select.
	/// </summary>
	protected override void InitializeBatching()
	{
		int retval = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::InitializeBatching", this);
		try {
			// Finds the first IDbCommand we can use to create an IDbDataParameter factory with
			// and therefore initialize from with the proper array and parameter size capability.

			DB2Command db = this.UpdateCommand;
			if (db == null) {
				db	=	this.InsertCommand;
				if (db == null) {
					db	=	this.DeleteCommand;
					if (db == null) {
						db	=	this.SelectCommand;
					}
				}
			}
			m_batchCommand	=	new CommandBatch(db);
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::InitializeBatching", this, null, retval);
		}
	}

	protected override int AddToBatch(IDbCommand command)
	{
		int retval = 0;
		int commandIdentifier = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::AddToBatch", this, command);
		try {
			commandIdentifier	=	m_batchCommand.AddBatchItem((DB2Command) command);
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::AddToBatch", this, commandIdentifier, retval);
		}
		return commandIdentifier;
	}

	protected override int ExecuteBatch()
	{
		int retval = 0;
		int recordsAffected = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::ExecuteBatch", this);
		try {
			recordsAffected	=	m_batchCommand.ExecuteBatch();
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::ExecuteBatch", this, recordsAffected, retval);
		}
		return recordsAffected;
	}

	protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
	{
		return m_batchCommand.GetRecordsAffected(commandIdentifier, out recordsAffected, out error);
	}

	protected override void ClearBatch()
	{
		int retval = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::ClearBatch", this);
		try {
			// m_batchCommand is used without a null check, so InitializeBatching must already have
			// run in the same batch cycle.
			m_batchCommand.Reset();
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::ClearBatch", this, null, retval);
		}
	}

	protected override void TerminateBatching()
	{
		int retval = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::TerminateBatching", this);
		try {
			// The null check and reset let TerminateBatching run more than once, or without a
			// prior InitializeBatching.
			if (m_batchCommand != null) {
				m_batchCommand.Dispose();
				m_batchCommand = null;
			}
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::TerminateBatching", this, null, retval);
		}
	}

	protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
	{
		DbParameter dbp = null;
		int retval = 0;
		if (TraceLogger.Level > 0) retval = TraceLogger.TraceEnter("DataAdapter::GetBatchedParameter", this, commandIdentifier, parameterIndex);
		try {
			dbp	=	m_batchCommand.GetParameter(commandIdentifier, parameterIndex);
		}
		finally {
			if (retval != 0) TraceLogger.TraceExit("DataAdapter::GetBatchedParameter", this, dbp, retval);
		}
		return dbp;
	}

	/// <summary>
	/// A value of 1 turns batching off, and the default constructor sets it again so every
	/// construction path starts unbatched.
	/// </summary>
	int m_updateBatchSize = 1;

	public override int UpdateBatchSize {
		get {
			return m_updateBatchSize;
		}
		set {
			// Under DbDataAdapter rules, zero is accepted and means the largest batch the server
			// can handle. Only negative values are rejected.
			if (value < 0) throw  ExceptionFactory.CreateArgumentOutOfRangeWithMessage("UpdateBatchSize");
			m_updateBatchSize	=	value;
		}
	}

	protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
	{
		return new DB2RowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
	}

	protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
	{
		return new DB2RowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
	}

	protected override void OnRowUpdating(RowUpdatingEventArgs value)
	{
		DB2RowUpdatingEventHandler handler = (DB2RowUpdatingEventHandler)Events[_EVENT_ROWUPDATING];
		// Arguments from CreateRowUpdatingEvent are always DB2RowUpdatingEventArgs, and any other
		// arguments are dropped without raising the event.
		if ((null != handler) && (value is DB2RowUpdatingEventArgs)) {
			handler(this, (DB2RowUpdatingEventArgs)value);
		}
	}

	protected override void OnRowUpdated(RowUpdatedEventArgs value)
	{
		DB2RowUpdatedEventHandler handler = (DB2RowUpdatedEventHandler)Events[_EVENT_ROWUPDATED];
		if ((null != handler) && (value is DB2RowUpdatedEventArgs)) {
			handler(this, (DB2RowUpdatedEventArgs)value);
		}
	}
	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.RowUpdating"]/*'/>
	public event DB2RowUpdatingEventHandler RowUpdating {
		add {
			DB2RowUpdatingEventHandler handler = (DB2RowUpdatingEventHandler)Events[_EVENT_ROWUPDATING];
			// When a command builder subscribes, any handler a builder already attached is removed
			// first, so a second builder does not stack on the first. Other subscribers are kept.
			if ((null != handler) && (value.Target is DB2CommandBuilder)) {
				DB2RowUpdatingEventHandler dB = (DB2RowUpdatingEventHandler)DataUtilities.FindCommandBuilderHandler(handler);
				if( null != dB) {
					Events.RemoveHandler(_EVENT_ROWUPDATING, dB);
				}
			}
			Events.AddHandler(_EVENT_ROWUPDATING, value);
		}
		remove {
			Events.RemoveHandler(_EVENT_ROWUPDATING, value);
		}
	}
	/// <include file='assembly.doc' path='doc/members/member[@name="P:DB2DataAdapter.RowUpdated"]/*'/>
	public event DB2RowUpdatedEventHandler RowUpdated {
		add {
			Events.AddHandler(_EVENT_ROWUPDATED, value);
		}
		remove {
			Events.RemoveHandler(_EVENT_ROWUPDATED, value);
	    }
	}

	/// <summary>
	/// These keys are compared only by identity. Being static, all instances use the same keys into
	/// their own Events lists.
	/// </summary>
	private static readonly object _EVENT_ROWUPDATED = new object();
	private static readonly object _EVENT_ROWUPDATING = new object();

} // class DB2DataAdapter


public class DB2RowUpdatingEventArgs : RowUpdatingEventArgs {

	/// <summary>Constructor.</summary>
	public DB2RowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping)
	{
	}

	new public DB2Command Command {
		get {
			// The direct cast throws InvalidCastException if the arguments hold a command that is
			// not a DB2Command.
			return (DB2Command) base.Command;
		}
		set {
			base.Command = value;
		}
	}
} // class DB2RowUpdatingEventArgs



public class DB2RowUpdatedEventArgs : RowUpdatedEventArgs {

	/// <summary>Constructor.</summary>
	public DB2RowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping)
	{
	}

	/// <summary>
	/// With no setter here, the updated event exposes the command read-only through this type.
	/// </summary>
	new public DB2Command Command {
		get {
			return (DB2Command) base.Command;
		}
	}
} // class DB2RowUpdatedEventArgs

} // namespace JalroNia.DB2
