/*
 * Runs SQL text, table names and stored procedures against an Oracle session and exposes the
 * results through the standard DbCommand surface: non-query, scalar and data reader. Each public
 * execute method locks the connection's session, checks preconditions and calls ExecuteCore. If
 * that call fails, it retries once after TryRecoverSession, and discards the session if the retry
 * also fails. ExecuteCore takes a cursor from GetCommand and translates the text into either a
 * procedure call or parsed SQL whose markers are renamed :v0, :v1, and so on. It then executes,
 * copies output parameters back, and either wraps the cursor in a reader or hands it back to the
 * session. After Prepare, the cursor and translation stay in m_cache and m_curCacheEntry between
 * runs until ReleaseStatement or Dispose frees them. ExecuteNonQuery with an array bind count and
 * output parameters goes through ExecuteArrayBind instead, which runs a temporary command once per
 * row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using System.ComponentModel;
using MiviTra.Parser;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	//
	// OracleCommand
	//
	[ DefaultEvent("RecordsAffected") ]
	public sealed class OracleCommand : DbCommand, ICloneable
	{
		//
		// fields
		//
		internal const string RevisionTag = "$Revision:   1.89.1.0  $";
		/// <summary>
		/// Never null: the CommandText setter turns null into an empty string, and
		/// CheckExecutePreconditions rejects empty text.
		/// </summary>
		private string m_cmdText;
		private int m_commandTimeout;
		/// <summary>
		/// Set once a timeout is assigned through the property and copied by the clone constructor.
		/// </summary>
		private bool m_commandTimeoutDirty;
		private CommandType m_commandType;
		/// <summary>
		/// Stored inverted so the default false means visible.
		/// </summary>
		private bool m_designTimeInvisible;
		/// <summary>
		/// Taken from s_objectCount, which is raised atomically on each construction, so the first
		/// command gets 1.
		/// </summary>
		internal readonly int instanceId;
		private static int s_objectCount;
		private UpdateRowSource m_updatedRowSource;
		private OracleTransaction m_transaction;
		private OracleConnection m_connection;
		/// <summary>
		/// When set, ExecuteCore asks AppendRowid to add ROWID to the select list of a single-table
		/// query.
		/// </summary>
		private bool m_addRowid;
		/// <summary>
		/// One status per array-bind row. It stays null unless an array-bind execution has run.
		/// </summary>
		private OracleRowStatus[] m_rowStatus;
		private int m_recordsAffected;
		/// <summary>
		/// Translation of the last run. It is reused only while IsSameCommand matches the text,
		/// type, behavior and AddRowid. Otherwise ExecuteCore rebuilds it.
		/// </summary>
		private OraclePreparedInfo m_curCacheEntry;
		/// <summary>
		/// Passed to the cursor's Execute and to each reader created here.
		/// </summary>
		private int m_rowSetSize;
		private int m_rowSetFetchSize;
		private bool m_bindByName;
		/// <summary>
		/// Zero means an ordinary single execution. A non-zero count makes every input parameter
		/// value an array of that many rows.
		/// </summary>
		private int m_arrayBindCount;
		/// <summary>
		/// Weak, so the command does not keep a reader alive. OpenReader reports it only while it
		/// is alive and not closed.
		/// </summary>
		private WeakReference m_openReader;
		/// <summary>
		/// Cursor owned by a prepared command. Its Connection is the session it came from, which is
		/// checked again on every run.
		/// </summary>
		private OracleCursor m_cache;
		/// <summary>
		/// Set only by Prepare and copied by the clone constructor. Nothing in this class clears
		/// it.
		/// </summary>
		private bool m_prepared;
		private OracleStatementCacheBehavior m_statementCacheBehavior;
		private bool m_useExplicitRefCursorMode;
		/// <summary>
		/// Readonly, so Parameters and DbParameterCollection always return this same instance.
		/// </summary>
		private readonly OracleParameterCollection m_parameterCollection = new OracleParameterCollection();

		//
		// constructors
		//
		public OracleCommand()
		{
			m_commandType = CommandType.Text;
			m_cmdText = String.Empty;
			m_commandTimeout = 30;
			m_updatedRowSource = UpdateRowSource.Both;
			// Interlocked gives concurrently built commands distinct ids.
			instanceId = Interlocked.Increment(ref s_objectCount);
			GC.SuppressFinalize(this);
		}

		public OracleCommand(string commandText) : this()
		{
			// Assigned through the property, so a null text becomes empty.
			CommandText = commandText;
		}

		public OracleCommand(string commandText, OracleConnection connection) : this()
		{
			CommandText = commandText;
			Connection = connection;
		}

		public OracleCommand(string commandText, OracleConnection connection, OracleTransaction transaction) : this()
		{
			CommandText = commandText;
			Connection = connection;
			Transaction = transaction;
		}

		/// <summary>
		/// Used by Clone. Settings, connection, transaction and the prepared flag are copied, but
		/// not m_cache, m_curCacheEntry, m_rowStatus or the open reader. A prepared copy therefore
		/// takes its own cursor from GetCommand on its first run.
		/// </summary>
		internal OracleCommand(OracleCommand source) : this()
		{
			m_cmdText = source.m_cmdText;
			m_commandType = source.m_commandType;
			m_commandTimeout = source.m_commandTimeout;
			m_commandTimeoutDirty = source.m_commandTimeoutDirty;
			m_updatedRowSource = source.m_updatedRowSource;
			m_designTimeInvisible = source.m_designTimeInvisible;
			m_prepared = source.m_prepared;
			m_addRowid = source.m_addRowid;
			m_arrayBindCount = source.m_arrayBindCount;
			m_rowSetSize = source.m_rowSetSize;
			m_rowSetFetchSize = source.m_rowSetFetchSize;
			m_statementCacheBehavior = source.m_statementCacheBehavior;
			m_bindByName = source.m_bindByName;
			m_useExplicitRefCursorMode = source.m_useExplicitRefCursorMode;
			m_connection = source.m_connection;
			m_transaction = source.m_transaction;

			//
			// clone the parameters
			//
			OracleParameterCollection sourceParameters = source.m_parameterCollection;
			if (sourceParameters != null && sourceParameters.Count > 0)
			{
				// Each parameter is cloned, so changing a parameter on the copy does not touch the
				// source's parameter objects.
				foreach (ICloneable param in sourceParameters)
					Parameters.Add(param.Clone());
			}
		}

		[Browsable(false)]
		public bool UseExplicitRefCursorMode
		{
			// Write-only. Its value is read only through RefCursorMode.
			set
			{
				m_useExplicitRefCursorMode = value;
			}
		}

		internal OracleRefCursorMode RefCursorMode
		{
			get
			{
				if (m_useExplicitRefCursorMode)
					return OracleRefCursorMode.Explicit;

				return OracleRefCursorMode.Implicit;
			}
		}

		[ DefaultValue(true), EditorBrowsable(EditorBrowsableState.Never), DesignOnly(true),
		 Browsable(false) ]
		public override bool DesignTimeVisible
		{
			get
			{
				return !m_designTimeInvisible;
			}
				
			set
			{
				m_designTimeInvisible = !value;

				// Makes designers re-read this component's properties after visibility changes.
				TypeDescriptor.Refresh(this);
			}
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return m_updatedRowSource;
			}
					
			set
			{
				// Only the four UpdateRowSource members are accepted. Any other cast integer
				// throws.
				switch (value)
				{
				case UpdateRowSource.None:
				case UpdateRowSource.OutputParameters:
				case UpdateRowSource.FirstReturnedRecord:
				case UpdateRowSource.Both:
					m_updatedRowSource = value;
					break;
				default:
					throw CEM.CreateInvalidUpdateRowSource(value);
				}
			}
		}

		public OracleStatementCacheBehavior StatementCacheBehavior
		{
			get
			{
				return m_statementCacheBehavior;
			}
						
			set
			{
				switch (value)
				{
				// Values outside the three members throw, so a cast integer cannot be stored.
				case OracleStatementCacheBehavior.Implicit:
				case OracleStatementCacheBehavior.Cache:
				case OracleStatementCacheBehavior.DoNotCache:
					m_statementCacheBehavior = value;
					break;
				default:
					throw CEM.CreateArgumentOutOfRangeWithMessage("CommandCache");
				}
			}
		}

		public override string CommandText
		{
			get
			{
				return m_cmdText;
			}
						
			set
			{
				// Null and empty text are treated alike, and both are rejected at execution time.
				if (value == null)
					m_cmdText = String.Empty;
				else
					m_cmdText = value;
			}
		}

		public bool AddRowid
		{
			get
			{
				return m_addRowid;
			}
					
			set
			{
				m_addRowid = value;
			}
		}

		public bool BindByName
		{
			get
			{
				return m_bindByName;
			}
					
			set
			{
				m_bindByName = value;
			}
		}

		public int ArrayBindCount
		{
			get
			{
				return m_arrayBindCount;
			}
					
			set
			{
				m_arrayBindCount = value;
			}
		}

		public OracleRowStatus[] ArrayBindStatus
		{
			get
			{
				// The same array ExecuteCore or ExecuteArrayBind filled on the last run, not a
				// copy. It is null until an array-bind execution.
				return m_rowStatus;
			}
		}

		public override int CommandTimeout
		{
			get
			{
				// The connection string has no command timeout of its own to fall back on.
				return m_commandTimeout;
			}
					
			set
			{
				// Negative values throw. Zero is stored as is and passed on as each cursor's
				// Timeout.
				if (value < 0)
					throw CEM.CreateArgument();

				m_commandTimeout = value;
				m_commandTimeoutDirty = true;
			}
		}

		public override CommandType CommandType
		{
			get
			{
				return m_commandType;
			}
					
			set
			{
				switch (value)
				{
				case CommandType.Text:
				// TableDirect is accepted here and turned into "select * from" text inside
				// ExecuteCore.
				case CommandType.TableDirect:
				case CommandType.StoredProcedure:
					m_commandType = value;
					break;
				default:
					throw CEM.CreateInvalidCommandType(value);
				}
			}
		}

		public new OracleParameterCollection Parameters
		{
			get
			{
				return m_parameterCollection;
			}
		}

		public new OracleConnection Connection
		{
			get
			{
				return m_connection;
			}
					
			set
			{
				m_connection = value;
			}
		}

		public new OracleTransaction Transaction
		{
			get
			{
				return m_transaction;
			}
					
			set
			{
				m_transaction = value;
			}
		}

		public int RowSetSize
		{
			get
			{
				return m_rowSetSize;
			}
					
			set
			{
				m_rowSetSize = value;
			}
		}

		public int RowSetFetchSize
		{
			get
			{
				return m_rowSetFetchSize;
			}
					
			set
			{
				// Bounds are inclusive, so 0 and 32767 are both accepted.
				if (value < 0 || value > 32767) // VARRAY_MAX
					throw CEM.CreateArgumentOutOfRangeWithMessage("RowSetFetchSize");

				m_rowSetFetchSize = value;
			}
		}

		//
		// public methods
		//
		public override void Cancel()
		{
			//
			// init trace parameters
			//
            int transaction = 0;
			if (CommonTrace.EnableTrace > 0)
				transaction = CommonTrace.writeEnter("Command::Cancel", this);

			//
			// attempt cancel
			//
			try
			{
				// With no open connection, Cancel does nothing.
				if (m_connection != null && m_connection.State == ConnectionState.Open)
				{
					OracleDataReader openReader = OpenReader;

					if (openReader != null)
					{
						// The reader gets the first chance to stop. If it clears the flag within
						// the one-second wait, the request was honored and the session is never
						// asked.
						openReader.UserRequestCancel = true;

						// Wait for 1 second to see if the first cancel request has been
						// honored...
						System.Threading.Thread.Sleep(1000);

						if (!openReader.UserRequestCancel)
							return;

						// The flag is cleared before asking the session, so a successful
						// server-side cancel does not leave a stale request on the reader.
						openReader.UserRequestCancel = false;
					}

					// If the session cannot cancel, the flag is set again on whatever reader is
					// open by then.
					if (!Session.CancelExecute())
					{
						openReader = OpenReader;
						if (openReader != null)
							openReader.UserRequestCancel = true;
					}
				}
			}
			catch (Exception e)
			{
				// Cancel never throws. Failures are only traced.
				CommonTrace.TraceExceptionWithoutRethrow(e);
			}
			finally
			{
				//
				// trace cancel exit
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::Cancel", this, null, transaction);
			}
		}

		public override int ExecuteNonQuery()
		{
			//
			// init trace parameters
			//
			int transaction = 0;
			bool lockTaken = false;
			OracleSession session = null;

			if (CommonTrace.EnableTrace > 0)
			{
				transaction = CommonTrace.writeEnter("Command::ExecuteNonQuery", this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw CEM.CreateBadConnection();

				// The session may be null. The lock is taken only when it exists, and lockTaken
				// makes finally release only a lock that was taken.
				session = m_connection.Session;

				if (session != null)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				// Checked under the lock, so another thread on the same session cannot open a
				// reader between the check and the execution.
				CheckExecutePreconditions(session);

				//
				// execute array bind
				//
				if (m_arrayBindCount != 0 && HasOutputParameters())
				{
					m_recordsAffected = ExecuteArrayBind();
				}
				else
				{
					try
					{
						//
						// execute DML and return rows affected
						//
						ExecuteCore(CommandBehavior.Default, OracleExecuteMode.NonQuery);
					}
					catch (OracleException e)
					{
						// Exactly one retry follows a recoverable error. If the retry fails, the
						// session is discarded and the retry's exception propagates.
						if (m_connection.TryRecoverSession(e))
						{
							try
							{
								ExecuteCore(CommandBehavior.Default, OracleExecuteMode.NonQuery);
							}
							catch (OracleException e2)
							{
								m_connection.DiscardBrokenSession(e2);
								throw;
							}
						}
						else
							throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(session);

				//
				// trace results and exit
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::ExecuteNonQuery", this, m_recordsAffected, transaction);
			}

			// Filled by ExecuteCore or ExecuteArrayBind.
			return m_recordsAffected;
		}

		public override object ExecuteScalar()
		{
			//
			// init trace parameters
			//
			object result = null;
			bool lockTaken = false;
			OracleSession session = null;
            int transaction = 0;

			if (CommonTrace.EnableTrace > 0)
			{
				transaction = CommonTrace.writeEnter("Command::ExecuteScalar", this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw CEM.CreateBadConnection();

				session = m_connection.Session;

				if (session != null)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				CheckExecutePreconditions(session);

				//
				// execute the scalar query and get the first row first column
				//
				try
				{
					// SingleRow behavior. The result stays null when the statement returns no
					// columns or no row.
					result = ExecuteCore(CommandBehavior.SingleRow, OracleExecuteMode.Scalar);
				}
				catch (OracleException e)
				{
					if (m_connection.TryRecoverSession(e))
					{
						try
						{
							result = ExecuteCore(CommandBehavior.SingleRow, OracleExecuteMode.Scalar);
						}
						catch (OracleException e2)
						{
							m_connection.DiscardBrokenSession(e2);
							throw;
						}
					}
					else
						throw;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(session);

				//
				// trace results and exit
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::ExecuteScalar", this, result, transaction);
			}

			return result;
		}

		public override void Prepare()
		{
			//
			// init trace parameters
			//
			int transaction = 0;
			bool lockTaken = false;
			OracleSession session = null;
			if (CommonTrace.EnableTrace > 0)
			{
				transaction = CommonTrace.writeEnter("Command::Prepare", this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw CEM.CreateBadConnection();

				session = m_connection.Session;
				if (session != null)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				CheckExecutePreconditions(session);

				//
				// mark as prepared
				//
				m_prepared = true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(session);

				//
				// trace function exit
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::Prepare", this, null, transaction);
			}
		}

		public OracleParameter CreateParameter()
		{
			return new OracleParameter();
		}

		public new OracleDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new OracleDataReader ExecuteReader(CommandBehavior behavior)
		{
			//
			// init trace parameters
			//
			OracleDataReader retReader = null;
			bool lockTaken = false;
			OracleSession session = null;
            int transaction = 0;

			if (CommonTrace.EnableTrace > 0)
			{
				transaction = CommonTrace.writeEnter("Command::ExecuteReader", this, new object[] { "CommandBehavior." + behavior });
			}
			
			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw CEM.CreateBadConnection();

				session = m_connection.Session;

				if (session != null)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				CheckExecutePreconditions(session);

				//
				// execute the query and get a reader
				//
				try
				{
					// A returned reader keeps the cursor and is registered as OpenReader inside
					// ExecuteCore. Further executions on this command fail until it closes.
					retReader = (OracleDataReader)ExecuteCore(behavior, OracleExecuteMode.Reader);
				}
				catch (OracleException e)
				{
					if (m_connection.TryRecoverSession(e))
					{
						try
						{
							retReader = (OracleDataReader)ExecuteCore(behavior, OracleExecuteMode.Reader);
						}
						catch (OracleException e2)
						{
							m_connection.DiscardBrokenSession(e2);
							throw;
						}
					}
					else
						throw;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(session);

				//
				// trace results and exit
				//
				if (transaction != 0)
				{
					CommonTrace.writeExit("Command::ExecuteReader", this, retReader, transaction);
					CommonTrace.WriteReader(retReader);
				}
			}

			return retReader;
		}

		//
		// ICloneable
		//
		object ICloneable.Clone()
		{
			//
			// init trace parameters
			//
			OracleCommand retCmd = null;
            int transaction = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				transaction = CommonTrace.writeEnter("Command::Clone", this);
			}

			try
			{
				//
				// clone the command
				//
				retCmd = new OracleCommand(this);
			}
			finally
			{
				//
				// trace results
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::Clone", this, retCmd, transaction);
			}

			return retCmd;
		}

		//
		// DbCommand methods
		// 
		protected override DbParameter CreateDbParameter()
		{
			return new OracleParameter();
		}

		protected override DbConnection DbConnection
		{
			set
			{
				// The cast throws InvalidCastException for a connection of another provider. Null
				// passes through.
				m_connection = (OracleConnection)value;
			}
					
			get
			{
				return m_connection;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				return m_parameterCollection;
			}
		}

		protected override DbTransaction DbTransaction
		{
			set
			{
				m_transaction = (OracleTransaction)value;
			}
					
			get
			{
				return m_transaction;
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}
			
		//
		// OracleCommand Dispose
		//
		protected override void Dispose(bool disposing)
		{
			// Only the prepared command's own cursor is released, under the session lock.
			if (disposing && m_cache != null)
			{
				// Locks the session the cached cursor came from, which may differ from the
				// connection's current session.
				OracleSession session = m_cache.Connection;
				lock (session)
				{
					ReleaseStatement(true, false);
				}
			}

			base.Dispose(disposing);
		}

		internal void DeriveParameters()
		{
			//
			// init trace parameters
			//
			OracleSession session = null;
			int transaction = 0;

			if (CommonTrace.EnableTrace > 0)
				transaction = CommonTrace.writeEnter("Command::DeriveParameters", this);

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null || m_connection.State != ConnectionState.Open)
					throw CEM.CreateConnectionRequiredForDeriveParams();

				session = m_connection.Session;
				lock (session)
				{
					//
					// get procedure params and fill in
					//
					OracleCursor cursor = session.GetCursor();
					// The cursor takes the command's timeout, like every cursor taken in this
					// class.
					cursor.Timeout = CommandTimeout;
					try
					{
						// Fills this command's Parameters from the procedure named by the command.
						new OracleSPInfo(session, cursor).generateUserParameters(this);
					}
					catch (OracleException e)
					{
						// A server error discards the session before the exception is rethrown.
						m_connection.DiscardBrokenSession(e);
						throw;
					}
					finally
					{
						// The cursor goes back only while the connection is still open, since
						// DiscardBrokenSession may have closed it.
						if (m_connection.State == ConnectionState.Open)
							session.ReleaseCursor(cursor);
					}
				}
			}
			finally
			{
				//
				// trace function exit
				//
				if (transaction != 0)
					CommonTrace.writeExit("Command::DeriveParameters", this, null, transaction);
			}
		}

		//
		// internal methods
		//
		internal OracleSession Session
		{
			get
			{
				// Dereferences m_connection without a check. Callers in this class reach it only
				// after m_connection is known to be non-null.
				return m_connection.Session;
			}
		}

		internal bool BindByNameInternal
		{
			get
			{
				// A connection in NativeByName mode forces binding by name whatever BindByName
				// says.
				if (m_connection.ParameterMode == CommonParameterMode.NativeByName)
					return true;

				return m_bindByName;
			}
		}

		internal SQLDialect ParserDialect
		{
			get
			{
				return SQLDialect.Oracle;
			}
		}

		internal OracleDataReader OpenReader
		{
			get
			{
				if (m_openReader != null && m_openReader.IsAlive)
				{
					OracleDataReader reader = (OracleDataReader)m_openReader.Target;
					// A closed reader counts as no reader, so CheckExecutePreconditions lets the
					// command run again.
					if (!reader.IsClosed)
						return reader;
				}
				return null;
			}

			set
			{
				// Null clears the reference. Anything else is held weakly.
				if (value == null)
					m_openReader = null;
				else
					m_openReader = new WeakReference(value);
			}
		}

		/// <summary>
		/// Hands the prepared command's cursor back to its session (unregister) and forgets it;
		/// keepOpen leaves the server cursor as it is.
		/// </summary>
		internal void ReleaseStatement(bool unregister, bool keepOpen)
		{
			// Both fields are cleared before the cursor is released. The command stops referring
			// to the cursor even when keepOpen leaves it untouched.
			if (m_cache != null)
			{
				OracleCursor oldCache = m_cache;
				m_cache = null;
				m_curCacheEntry = null;

				if (!keepOpen)
					oldCache.Connection.ReleaseCursor(oldCache);
			}
		}

		/// <summary>
		/// The cursor to run on: a prepared command keeps its own cursor on its session, any
		/// other command takes one from the session and gives it back after the call (or when
		/// its reader closes).
		/// </summary>
		private OracleCursor GetCommand(OracleSession session)
		{
			OracleCursor retCommand;

			if (m_prepared)
			{
				// If the connection now uses another session, the old cursor is released before
				// one is taken from the new session.
				if (m_cache != null && m_cache.Connection != session)
					ReleaseStatement(true, false);
				if (m_cache == null)
					m_cache = session.GetCursor();
				retCommand = m_cache;
			}
			else
			{
				// Without Prepare the translation is dropped on every run, so ExecuteCore always
				// rebuilds it.
				m_curCacheEntry = null;
				retCommand = session.GetCursor();
			}

			// Set on every run, so a changed CommandTimeout applies to a cursor that has been
			// kept.
			retCommand.Timeout = CommandTimeout;
			return retCommand;
		}

		/// <summary>
		/// Shared execution path for reader, scalar and non-query. The first run translates the
		/// command (procedure call or parsed SQL with its markers renamed :v0, :v1, ...) and keeps
		/// the translation in m_curCacheEntry; a prepared command that runs again reuses it and
		/// only binds the values again. The cursor is handed back here unless a reader was
		/// returned, because the reader then owns it.
		/// </summary>
		private object ExecuteCore(CommandBehavior commandBehavior, OracleExecuteMode coreType)
		{
			OracleSession session = m_connection.Session;
			OracleInternalParameterCollection bindParams = null;
			OracleCursor cachedCommand = null;
			object ret = null;
			OracleRefCursorInfo[] refCursors = null;
			OracleParameter returnParameter = null;
			CommandType commandType = CommandType;
			BaseSQL parser = null;
			int cursorCount = 0;

			// Reset first, so an exception leaves zero affected rows rather than the previous
			// run's count.
			m_recordsAffected = 0;
			m_rowStatus = null;

			if (m_arrayBindCount != 0)
			{
				// Every row starts as Failed and becomes OK only after the whole execution
				// succeeds. On a server error, FillRowStatus overwrites the rows in between.
				m_rowStatus = new OracleRowStatus[m_arrayBindCount];
				for (int rowIndex = 0; rowIndex < m_arrayBindCount; rowIndex++)
					m_rowStatus[rowIndex] = OracleRowStatus.Failed;
			}

			try
			{
				cachedCommand = GetCommand(session);

				// Any change to the text, type, behavior or AddRowid since the last run forces a
				// new translation.
				if (m_curCacheEntry != null && !m_curCacheEntry.IsSameCommand(m_cmdText, m_commandType, commandBehavior, m_addRowid))
					m_curCacheEntry = null;

				bool cacheMiss = m_curCacheEntry == null;
				if (cacheMiss)
				{
					m_curCacheEntry = new OraclePreparedInfo();
					m_curCacheEntry.CommandText = m_cmdText;
					m_curCacheEntry.CommandType = m_commandType;
					m_curCacheEntry.CommandBehavior = commandBehavior;
					m_curCacheEntry.AddRowid = m_addRowid;

					string sqlStmt = m_cmdText.Trim();

					// A procedure name written in brace-call syntax is parsed as text instead.
					if (commandType == CommandType.StoredProcedure && !sqlStmt.StartsWith("{"))
					{
						// A plain procedure name goes straight to the procedure parser. No SQL
						// parsing happens.
						m_curCacheEntry.ProcedureParser = new OracleProcedureParser(sqlStmt, cachedCommand);
					}
					else
					{
						if (commandType == CommandType.TableDirect)
						{
							// TableDirect treats the command text as a table name, for example
							// "EMP" becomes "select * from EMP".
							sqlStmt = "select * from " + sqlStmt;
							commandType = CommandType.Text;
						}

						OracleEscapeTranslator translator = new OracleEscapeTranslator();
						translator.Command = this;
						// KeyInfo and AddRowid need the full parse with table information, so
						// AppendRowid can find a single source table.
						int processLevel = BaseSQL.PROCESS_PARAMS | BaseSQL.PROCESS_ESCAPES;
						if ((commandBehavior & CommandBehavior.KeyInfo) != 0 || m_addRowid)
							processLevel |= BaseSQL.PROCESS_FULL | BaseSQL.PROCESS_TABLES;
						parser = new BaseSQL(sqlStmt, processLevel, '"', false, translator, ParserDialect);

						// Text the parser classifies as a call is handled like a stored procedure,
						// using the parser's formatted text.
						if (parser.getType() == BaseSQL.SQL_DML_CALL)
						{
							m_curCacheEntry.ProcedureParser = new OracleProcedureParser(parser.getFormatted(), cachedCommand);
							commandType = CommandType.StoredProcedure;
						}
					}
					// Stays null on the procedure path, where ProcedureParser is used instead.
					m_curCacheEntry.Parser = parser;
				}
				else
				{
					parser = m_curCacheEntry.Parser;
				}

				string nativeSql;
				if (m_curCacheEntry.ProcedureParser != null)
				{
					// The call is built again on every run, since it follows the parameters given.
					OracleProcedureBuilder builder = new OracleProcedureBuilder(m_curCacheEntry.ProcedureParser, m_parameterCollection, BindByNameInternal);
					commandType = CommandType.StoredProcedure;
					// The bind collection follows the current parameter values, array bind count
					// and timeout.
					bindParams = builder.CreateInternalParameterCollection(session, m_parameterCollection, m_arrayBindCount, CommandTimeout);
					nativeSql = builder.GenerateNativeProcedureCall();
					// Counts the ref cursor outputs, which are collected after execution.
					cursorCount = builder.CursorCount;
				}
				else
				{
					int paramCount = parser.getParameterCount();
					// More markers than parameters throws. Fewer markers leave the extra
					// parameters unbound.
					if (paramCount > m_parameterCollection.Count)
						throw OEM.ParameterCountMismatch();

					if (paramCount > 0)
					{
						// Runs on every execution, including reuse, because it also renames the
						// markers in the kept parser.
						bindParams = BindStatementParameters(session, parser, paramCount);

						// An INSERT hands the row's ROWID to the return value parameter.
						if (parser.getType() == BaseSQL.SQL_DML_INSERT_TABLE)
							returnParameter = m_parameterCollection.ReturnValueParameter;
					}

					// Done only on the first translation, because the parser is kept and stays
					// modified.
					if (cacheMiss && m_addRowid)
						m_curCacheEntry.RowidAddedToSelectList = AppendRowid(parser);

					// On reuse the stored native SQL is sent rather than the parser's text being
					// formatted again.
					nativeSql = cacheMiss ? parser.getFormatted().Trim() : m_curCacheEntry.NativeSQL;
				}
				m_curCacheEntry.NativeSQL = nativeSql;

				try
				{
					// Returns the affected row count, which becomes RecordsAffected.
					m_recordsAffected = cachedCommand.Execute(nativeSql, bindParams, parser, commandBehavior,
						m_curCacheEntry.RowidAddedToSelectList, m_rowSetSize);
				}
				catch (OracleException oraEx)
				{
					// A failed run drops the translation, so the next attempt, including the retry
					// in the callers, translates again.
					m_curCacheEntry = null;
					if (m_rowStatus != null)
					{
						oraEx.FillRowStatus(m_rowStatus);
						// if Autocommit mode, need to rollback
						if (Transaction == null && m_rowStatus[0] == OracleRowStatus.OK)
							ExecuteDummyQuery(session);
					}
					throw;
				}

				//
				// collect the ref cursors the procedure returned
				//
				if (cursorCount > 0)
				{
					refCursors = new OracleRefCursorInfo[cursorCount];
					// Only the procedure path sets cursorCount, so bindParams is non-null here.
					bindParams.getRefCursors(refCursors);
				}

				//
				// process output parameters
				//
				if (bindParams != null)
				{
					// Procedures always copy outputs back. Text statements do so only when some
					// parameter is not Input.
					if (commandType == CommandType.StoredProcedure || HasOutputParameters())
						bindParams.copyBackOutputParams(session, m_parameterCollection);
					// Temporary LOBs made for binding are freed whether or not outputs were
					// copied.
					bindParams.freeTemporaryLOBs(session, CommandTimeout);
				}

				//
				// process the return arg (if any)
				//
				if (returnParameter != null && cachedCommand.IsRowidAvailable)
					returnParameter.Value = cachedCommand.getRowID();

				//
				// declare success
				//
				if (m_rowStatus != null)
					for (int rowIndex = 0; rowIndex < m_arrayBindCount; rowIndex++)
						m_rowStatus[rowIndex] = OracleRowStatus.OK;

				//
				// process the results
				//
				switch (coreType)
				{
				case OracleExecuteMode.Reader:
					// The reader takes the cursor and any ref cursors. The finally below therefore
					// does not hand the cursor back.
					ret = new OracleDataReader(cachedCommand, refCursors, Connection, this, commandBehavior, m_rowSetSize, m_recordsAffected);
					OpenReader = (OracleDataReader)ret;
					break;

				case OracleExecuteMode.NonQuery:
					// no select so no rows to scroll thru
					if (!OracleCursor.IsSelect(parser))
						cachedCommand.NeedsCursorCancel = false;
					break;

				case OracleExecuteMode.Scalar:
					// The scalar reader is closed inside FirstColFirstRowExecuteScalar before this
					// returns.
					ret = FirstColFirstRowExecuteScalar(session, cachedCommand, refCursors);
					break;
				}
			}
			finally
			{
				// The cursor is handed back on every path except a reader that was successfully
				// created, which keeps using it; a prepared command keeps its own.
				if ((coreType != OracleExecuteMode.Reader || ret == null) && cachedCommand != null && cachedCommand != m_cache)
					session.ReleaseCursor(cachedCommand);
			}

			return ret;
		}

		private bool HasOutputParameters()
		{
			// Any direction other than Input counts, ReturnValue included. An empty collection
			// gives false.
			foreach (OracleParameter parameter in m_parameterCollection)
			{
				if (parameter.Direction != ParameterDirection.Input)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The bind values of a statement's markers, renamed :v0, :v1, ... in the statement. By
		/// position the n-th marker takes the n-th parameter other than the return value; by name
		/// it takes the parameter with the marker's name.
		/// </summary>
		private OracleInternalParameterCollection BindStatementParameters(OracleSession session, BaseSQL parser, int markerCount)
		{
			// For example, with markers :a and :b bound by name and parameters [b, a], :a becomes
			// :v0 bound to parameter a and :b becomes :v1 bound to parameter b.
			OracleInternalParameterCollection bindParams = new OracleInternalParameterCollection();
			bindParams.ArrayBindCount = m_arrayBindCount;
			bool byName = BindByNameInternal;
			for (int i = 0; i < markerCount; i++)
			{
				OracleParameter parameter;
				if (byName)
				{
					// A marker name with no matching parameter throws the same mismatch as too few
					// parameters.
					int index = m_parameterCollection.IndexOfInternal(parser.getParameterName(i));
					if (index < 0)
						throw OEM.ParameterCountMismatch();
					parameter = m_parameterCollection[index];
				}
				else
				{
					// Positional binding skips the return value parameter, so the third marker
					// takes the third parameter that is not a return value.
					parameter = m_parameterCollection.getNthNonReturnValueParameter(i);
					if (parameter == null)
						throw OEM.ParameterCountMismatch();
				}
				// Each bind keeps its parameter's ordinal in the public collection, the statement
				// type and the array bind count.
				OracleInternalParameter bindParam = new OracleInternalParameter(parameter, session,
					m_parameterCollection.getParameterOrdinal(parameter), parser.getType(), m_arrayBindCount, CommandTimeout);
				string holderName = ":v" + i;
				// Rewrites marker i in the parser, so its formatted text refers to the new name.
				parser.setParameter(i, holderName);
				bindParam.ParameterName = holderName;
				bindParams.Add(bindParam);
			}
			return bindParams;
		}

		private void ExecuteDummyQuery(OracleSession session)
		{
			try
			{
				// The WHERE 0=1 condition means the query returns no rows.
				session.ExecuteNonQuery("SELECT USER FROM DUAL WHERE 0=1");
			}
			catch (OracleException e)
			{
				// Failures are traced and swallowed, so the caller's original exception is the one
				// rethrown.
				CommonTrace.TraceExceptionWithoutRethrow(e);
			}
		}

		/// <summary>
		/// The first column of the first row of the query, or of the first ref cursor; the other
		/// ref cursors are closed unread.
		/// </summary>
		private object FirstColFirstRowExecuteScalar(OracleSession session, OracleCursor cachedCc, OracleRefCursorInfo[] refCursors)
		{
			object result = null;
			// Row set size 0. The using block closes the reader and the cursors it holds.
			using (OracleDataReader reader = new OracleDataReader(cachedCc, refCursors, Connection, this, CommandBehavior.SingleRow, 0, m_recordsAffected))
			{
				// The FieldCount check gives null for a statement that returns no columns.
				if (reader.FieldCount > 0 && reader.Read())
					result = reader.GetValue(0);
			}
			return result;
		}

		private bool AppendRowid(BaseSQL statement)
		{
			string table = statement.getSingleTableFromSpecification();

			// No single source table means nothing is appended, and RowidAddedToSelectList stays
			// false.
			if (null == table)
				return false;

			// Works on the last select list the parser recorded.
			int cursor = statement.getSelectColumnSpecificationCount() - 1;
			ArrayList lexC1 = statement.getSelectColumnSpecification(cursor);

			// A lone "*" is replaced by the table's column names plus ROWID, for example columns A
			// and B give "A, B, ROWID".
			if (0 == cursor && statement.selectColumnSpecificationContainsValue(lexC1, "*"))
				statement.setSelectColumnSpecification(cursor, DescribeRowid(table) + ", ROWID");
			else
			{
				// Returning false keeps the reader from treating an extra column as added.
				if (statement.selectColumnSpecificationContainsValue(lexC1, "ROWID")) // ROWID already selected
					return false;

				int lexCCount = lexC1.Count;
				StringBuilder sb = new StringBuilder();

				// The list's tokens are joined as they are, then ", ROWID" is appended.
				for (int i = 0; i < lexCCount; i++)
					sb.Append((string)lexC1[i]);

				sb.Append(", ");
				sb.Append("ROWID");
				statement.setSelectColumnSpecification(cursor, sb.ToString());
			}

			return true;
		}

		private string DescribeRowid(string tableName)
		{
			OracleSession session = Session;
			StringBuilder colResult = new StringBuilder();

			// The 0=1 condition returns no rows but still yields the column metadata.
			string statement = "SELECT * FROM " + tableName + " WHERE 0=1";

			OracleCursor cachedC = session.GetCursor();
			cachedC.Timeout = CommandTimeout;
			try
			{
				cachedC.Execute(statement);
				OracleColumnCollection columnInfos = cachedC.GatherColumnInfo();

				bool first = true;
				foreach (OracleColumn columnInfo in columnInfos.Array)
				{
					if (!first)
						colResult.Append(", ");
					colResult.Append(columnInfo.ColumnName);
					first = false;
				}
			}
			finally
			{
				// The cursor goes back to the session even when describing fails.
				session.ReleaseCursor(cachedC);
			}

			return colResult.ToString();
		}

		private void CheckExecutePreconditions(OracleSession session)
		{
			// Once the connection has a transaction, every command must name one.
			if (m_transaction == null && m_connection.Transaction != null)
				throw CEM.CreateTransactionRequired();

			// A transaction with a null connection passes this check.
			if (m_transaction != null && m_transaction.Connection != null && m_transaction.Connection != m_connection)
				throw CEM.CreateTransactionConnectionMismatch();

			// Only one open reader per command.
			if (OpenReader != null)
				throw CEM.CreateReaderOpen();

			if (m_cmdText.Length == 0)
				throw CEM.CreateCommandTextNotInitialized();
		}
		private int ExecuteArrayBind()
		{
			int recordsAffected = 0;
			int rowIndex = 0;
			OracleException oraEx = null;

			// The previous array is reused when its length matches the count. It is cleared to the
			// enum's default value.
			if (m_rowStatus == null || m_rowStatus.Length != m_arrayBindCount)
				m_rowStatus = new OracleRowStatus[m_arrayBindCount];
			else
				Array.Clear(m_rowStatus, 0, m_rowStatus.Length);

			try
			{
				// A plain command with ArrayBindCount zero runs each row through ExecuteNonQuery.
				// It re-enters the session lock this thread already holds, which Monitor allows.
				using (OracleCommand command = new OracleCommand())
				{
					//
					// Setup and swap out input parameter buffer with simple parameter objects
					//
					OracleParameter tmpParam, param;
					int paramCount = m_parameterCollection.Count;
					command.Connection = m_connection;
					command.CommandText = m_cmdText;
					command.CommandType = m_commandType;
					command.CommandTimeout = m_commandTimeout;
					command.Transaction = m_transaction;
					command.BindByName = m_bindByName;

					for (int i = 0; i < paramCount; i++)
					{
						param = m_parameterCollection[i];

						// simple parameter object to replace the input parameter
						tmpParam = command.Parameters.Add(param.ParameterName, param.OracleDbType, param.Size);
						ParameterDirection dir = param.Direction;

						tmpParam.Direction = dir;
						tmpParam.IsNullable = param.IsNullable;
						tmpParam.Precision = param.Precision;
						tmpParam.Scale = param.Scale;
						
						switch (dir)
						{
						case ParameterDirection.Output:
						case ParameterDirection.ReturnValue:
							// Output and return value parameters get arrays of m_arrayBindCount
							// entries to receive each row's value.
							param.AllocateArrayBindArrays(m_arrayBindCount);
							param.ArrayBindStatus = new OracleParameterStatus[m_arrayBindCount];
							break;
						default:
							// check validity of param equalized in size
 							if (dir != ParameterDirection.InputOutput && param.ArrayBindStatus == null)
								param.ArrayBindStatus = new OracleParameterStatus[m_arrayBindCount];

							// Input values must be arrays at least as long as the count. For
							// example, a count of 3 with a 2-element array throws before any row
							// runs.
							Array a = param.Value as Array;
							if (a == null || a.Length < m_arrayBindCount)
								throw CEM.CreateArgumentOutOfRangeWithMessage("OracleParameter.Value");
							if (param.ArrayBindStatus != null && param.ArrayBindStatus.Length < m_arrayBindCount)
								throw CEM.CreateArgumentOutOfRangeWithMessage("OracleParameter.ArrayBindStatus");
							break;
						}
					}

					//
					// run command on each bind row.
					//
					for (rowIndex = 0; rowIndex < m_arrayBindCount; rowIndex++)
					{
						//
						// set input parameters
						//
						for (int i = 0; i < paramCount; i++)
						{
							tmpParam = command.Parameters[i];
							param = m_parameterCollection[i];

							if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
							{
								// A row marked null is sent as DBNull.
								if (param.IsNull(rowIndex))
									tmpParam.Value = DBNull.Value;
								else
									tmpParam.Value = param.GetValueAt(rowIndex);
							}
							else
								tmpParam.Value = null;
						}

						//
						// execute the command
						//
						try
						{
							// A count of -1 is not added, so it cannot reduce the total.
							int rowsAffected = command.ExecuteNonQuery();
							if (rowsAffected != -1)
								recordsAffected += rowsAffected;

							//
							// get output column values
							//
							for (int i = 0; i < paramCount; i++)
							{
								tmpParam = command.Parameters[i];
								if (tmpParam.Direction != ParameterDirection.Input)
								{
									param = m_parameterCollection[i];

									// Each row's output is stored at that row's index in the
									// original parameter.
									if (tmpParam.Value == DBNull.Value)
										param.SetNull(rowIndex);
									else
										param.StoreValue(tmpParam.Value, rowIndex);
								}
							}
						}
						catch (OracleException oraex)
						{
							// The first error is kept and the remaining rows still run.
							if (oraEx == null)
								oraEx = oraex;

							//
							// mark row error code and do next row
							//
							if (oraex.SQLState == "23000")
								m_rowStatus[rowIndex] = OracleRowStatus.SchemaViolation;
							else
								m_rowStatus[rowIndex] = OracleRowStatus.Failed;
						}
					} //for
				} //using
			} // try
			finally
			{
				// mark remaining row error codes
				while (rowIndex < m_arrayBindCount)
					m_rowStatus[rowIndex++] = OracleRowStatus.Failed;
			}

			// The first error is thrown after all rows have run, and the summed count is then not
			// returned.
			if (oraEx != null)
				throw oraEx;

			return recordsAffected;
		}
	}
}
