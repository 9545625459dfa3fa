using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using System.ComponentModel;
using Formula.Parser;
using MiviTra.Common;

namespace Data.Oracle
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
		private string m_cmdText;
		private int m_commandTimeout;
		private bool m_commandTimeoutDirty;
		private CommandType m_commandType;
		private bool m_designTimeInvisible;
		internal readonly int instanceId;
		private static int s_objectCount;
		private UpdateRowSource m_updatedRowSource;
		private OracleTransaction m_transaction;
		private OracleConnection m_connection;
		private bool m_addRowid;
		private OracleRowStatus[] m_rowStatus;
		private int m_recordsAffected;
		private StatementKey m_curCacheEntry;
		private int m_rowSetSize;
		private int m_rowSetFetchSize;
		private bool m_bindByName;
		private int m_arrayBindCount;
		private WeakReference m_openReader;
		private CommandExecutor m_cache;
		private bool m_prepared;
		private OracleStatementCacheBehavior m_statementCacheBehavior;
		private bool m_useExplicitRefCursorMode;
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
			// Gives each instance a unique id across threads for tracing.
			instanceId = Interlocked.Increment(ref s_objectCount);
			GC.SuppressFinalize(this);
		}

		public OracleCommand(string commandText) : this()
		{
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
		/// Copies the settings and clones each parameter, so the copy never shares parameter
		/// objects with the source. The statement cache entry and open reader are not copied.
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
				foreach (ICloneable param in sourceParameters)
					Parameters.Add(param.Clone());
			}
		}

		[Browsable(false)]
		public bool UseExplicitRefCursorMode
		{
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

				return Session.GetSqlContext().GetRefCursorMode();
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
				switch (value)
				{
				case UpdateRowSource.None:
				case UpdateRowSource.OutputParameters:
				case UpdateRowSource.FirstReturnedRecord:
				case UpdateRowSource.Both:
					m_updatedRowSource = value;
					break;
				default:
					throw ExceptionFactory.CreateInvalidUpdateRowSource(value);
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
				case OracleStatementCacheBehavior.Implicit:
				case OracleStatementCacheBehavior.Cache:
				case OracleStatementCacheBehavior.DoNotCache:
					m_statementCacheBehavior = value;
					break;
				default:
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("CommandCache");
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
				return m_rowStatus;
			}
		}

		/// <summary>
		/// Until a value is set, the timeout comes from the connection options when those exist;
		/// setting any value, including 0, overrides them from then on.
		/// </summary>
		public override int CommandTimeout
		{
			get
			{
				if (m_commandTimeoutDirty || Connection == null || Connection.ConnectionOptions == null)
					return m_commandTimeout;

				return Connection.ConnectionOptions.GetCommandTimeout();
			}
					
			set
			{
				if (value < 0)
					throw ExceptionFactory.CreateArgument();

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
				case CommandType.TableDirect:
				case CommandType.StoredProcedure:
					m_commandType = value;
					break;
				default:
					throw ExceptionFactory.CreateInvalidCommandType(value);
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
				// The upper limit is 32767; 0 is allowed.
				if (value < 0 || value > 32767) // VARRAY_MAX
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("RowSetFetchSize");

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
			if (Tracer.TraceLevel > 0)
				transaction = Tracer.traceEnter("Command::Cancel", this, new object[0]);

			//
			// attempt cancel
			//
			try
			{
				if (m_connection != null && m_connection.State == ConnectionState.Open)
				{
					OracleDataReader openReader = OpenReader;

					if (openReader != null)
					{
						openReader.UserRequestCancel = true;

						// Wait for 1 second to see if the first cancel request has been
						// honored...
						System.Threading.Thread.Sleep(1000);

						if (!openReader.UserRequestCancel)
							return;

						openReader.UserRequestCancel = false;
					}

					if (!Session.UserRequestCancel())
					{
						openReader = OpenReader;
						if (openReader != null)
							openReader.UserRequestCancel = true;
					}
				}
			}
			catch (Exception e)
			{
				Tracer.handleIgnorableException(e);
			}
			finally
			{
				//
				// trace cancel exit
				//
				if (transaction != 0)
					Tracer.traceLeave("Command::Cancel", this, null, transaction, new object[0]);
			}
		}

		/// <summary>
		/// Uses the row-by-row array path only when array binding is on and the collection has
		/// output parameters; other array binds go straight to ExecuteCore.
		/// </summary>
		public override int ExecuteNonQuery()
		{
			//
			// init trace parameters
			//
			int transaction = 0;
			bool lockTaken = false;
			ConnectionContext session = null;

			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::ExecuteNonQuery", this, new object[0]);
				Tracer.verifyNotInsideFunction(this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw ExceptionFactory.CreateBadConnection();

				session = m_connection.Session;

				// Serialized sessions are locked for the whole call, including the retry, and are
				// unlocked in finally only when the lock was taken.
				if (session.m_serialize)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				CheckExecutePreconditions(session);

				//
				// execute array bind
				//
				if (m_arrayBindCount != 0 && Parameters.HasOutputParameters)
				{
					if (Tracer.TraceLevel > 0)
						Tracer.tracePushStatus();
					try
					{
						m_recordsAffected = ExecuteArrayBind();
					}
					finally
					{
						if (Tracer.TraceLevel > 0)
							Tracer.tracePopStatus();
					}
				}
				else
				{
					try
					{
						//
						// execute DML and return rows affected
						//
						ExecuteCore(CommandBehavior.Default, ExecuteKind.IgnoreResults);
					}
					catch (OracleException e)
					{
						// After one failed execute, if the session can be recovered the execute is
						// tried once more. If that second attempt fails, the session is discarded
						// and the error is rethrown.
						if (m_connection.TryRecoverSession(e))
						{
							try
							{
								ExecuteCore(CommandBehavior.Default, ExecuteKind.IgnoreResults);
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
					Tracer.traceLeave("Command::ExecuteNonQuery", this, m_recordsAffected, transaction, new object[0]);
			}

			return m_recordsAffected;
		}

		public override object ExecuteScalar()
		{
			//
			// init trace parameters
			//
			object result = null;
			bool lockTaken = false;
			ConnectionContext session = null;
            int transaction = 0;

			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::ExecuteScalar", this, new object[0]);
				Tracer.verifyNotInsideFunction(this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw ExceptionFactory.CreateBadConnection();

				session = m_connection.Session;

				if (session.m_serialize)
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
					result = ExecuteCore(CommandBehavior.SingleRow, ExecuteKind.ExecuteScalar);
				}
				catch (OracleException e)
				{
					if (m_connection.TryRecoverSession(e))
					{
						try
						{
							result = ExecuteCore(CommandBehavior.SingleRow, ExecuteKind.ExecuteScalar);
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
					Tracer.traceLeave("Command::ExecuteScalar", this, result, transaction, new object[0]);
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
			ConnectionContext session = null;
			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::Prepare", this, new object[0]);
				Tracer.verifyNotInsideFunction(this);
			}

			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw ExceptionFactory.CreateBadConnection();

				session = m_connection.Session;
				if (session.m_serialize)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}

				CheckExecutePreconditions(session);

				m_parameterCollection.ClearValueSizes();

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
					Tracer.traceLeave("Command::Prepare", this, null, transaction, new object[0]);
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
			ConnectionContext session = null;
            int transaction = 0;

			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::ExecuteReader", this, new object[] { "CommandBehavior." + behavior });
				Tracer.verifyNotInsideFunction(this);
			}
			
			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null)
					throw ExceptionFactory.CreateBadConnection();

				session = m_connection.Session;

				if (session.m_serialize)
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
					retReader = (OracleDataReader)ExecuteCore(behavior, ExecuteKind.ExecuteReader);
				}
				catch (OracleException e)
				{
					if (m_connection.TryRecoverSession(e))
					{
						try
						{
							retReader = (OracleDataReader)ExecuteCore(behavior, ExecuteKind.ExecuteReader);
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
					Tracer.traceLeave("Command::ExecuteReader", this, retReader, transaction, new object[0]);
					Tracer.traceReader(retReader);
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
			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::Clone", this, new object[0]);
				Tracer.verifyNotInsideFunction(this);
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
					Tracer.traceLeave("Command::Clone", this, retCmd, transaction, new object[0]);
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
			// Only the prepared-command executor is released, under the session lock, and the
			// command is unregistered from its session.
			if (disposing && m_cache != null)
			{
				ConnectionContext session = m_cache.GetSession();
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
			bool lockTaken = false;
			ConnectionContext session = null;
            int transaction = 0;

			if (Tracer.TraceLevel > 0)
			{
				transaction = Tracer.traceEnter("Command::DeriveParameters", this, new object[0]);
				Tracer.verifyNotInsideFunction(this);
			}
		
			try
			{
				//
				// check pre-conditions
				//
				if (m_connection == null || m_connection.State != ConnectionState.Open)
					throw ExceptionFactory.CreateConnectionRequiredForParams();

				session = m_connection.Session;
				if (session.m_serialize)
				{
					Monitor.Enter(session);
					lockTaken = true;
				}
			
				//
				// get procedure params and fill in
				//
				try
				{
					session.BeginOperation();

					if (CommandType != CommandType.StoredProcedure)
						throw OracleExceptionFactory.CommandTypeNotStoredProcError();

					ProcedureArguments procedure;
					try
					{
						procedure = new ProcedureArguments(CommandText, session, CommandTimeout, true);
					}
					catch (OracleException e)
					{
						// Errors 972 and 6564 are reported as procedure not found.
						if (e.Number == 972 || e.Number == 6564)
							throw OracleExceptionFactory.ProcedureNotFoundError();

						throw;
					}
					procedure.AddProcedureParameters(this, session, CommandTimeout);
				}
				catch (OracleException e)
				{
					m_connection.DiscardBrokenSession(e);
					throw;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(session);

				//
				// trace function exit
				//
				if (transaction != 0)
					Tracer.traceLeave("Command::DeriveParameters", this, null, transaction, new object[0]);
			}
		}

		//
		// internal methods
		//
		internal ConnectionContext Session
		{
			get
			{
				return m_connection.Session;
			}
		}

		internal bool BindByNameInternal
		{
			get
			{
				if (m_connection.Session.UsesNamedBinding())
					return true;

				return m_bindByName;
			}
		}

		internal SqlDialect ParserDialect
		{
			get
			{
				// Binding by name, or a session using the Sybase dialect, selects the Sybase
				// parser dialect.
				if (m_bindByName || m_connection.Session.GetParserDialect() == SqlDialect.DIALECT_SYBASE)
					return SqlDialect.DIALECT_SYBASE;

				return SqlDialect.DIALECT_NATIVE;
			}
		}

		/// <summary>
		/// Held weakly, so an abandoned reader can be garbage-collected and does not block later
		/// executes.
		/// </summary>
		internal OracleDataReader OpenReader
		{
			get
			{
				if (m_openReader != null && m_openReader.IsAlive)
					return (OracleDataReader)m_openReader.Target;
				else
					return null;
			}
					
			set
			{
				if (value == null)
					m_openReader = null;
				else
					m_openReader = new WeakReference(value);
			}
		}

		/// <summary>
		/// The field is cleared before Close, so a failing Close cannot leave this command pointing
		/// at a closed executor.
		/// </summary>
		internal void ReleaseStatement(bool unregister, bool keepOpen)
		{
			if (m_cache != null)
			{
				if (unregister)
				{
					ConnectionContext session = m_cache.GetSession();
					session.UnregisterCommand(this);
				}

				CommandExecutor oldCache = m_cache;
				m_cache = null;

				if (!keepOpen)
					oldCache.Close();
			}
		}

		/// <summary>
		/// Prepared commands keep a private persistent executor bound to one session. It is
		/// replaced when the connection's session changes and is registered with the session so it
		/// can be released later. Unprepared commands use the session statement cache, with a
		/// parameterized cache mode when parameters exist.
		/// </summary>
		private CommandExecutor GetCommand(ConnectionContext session, string sql, ParameterBatch parameters)
		{
			CommandExecutor retCommand;

			if (m_prepared)
			{
				// Only use sticky cache
				if (m_cache != null && m_cache.GetSession() != session)
					ReleaseStatement(true, false);
				if (m_cache == null)
				{
					m_cache = new CommandExecutor(session);
					m_cache.SetPersistent(true);
					session.RegisterCommand(this);
				}
				retCommand = m_cache;
				retCommand.SetTimeout(CommandTimeout);
			}
			else
			{
				bool param = (parameters != null && parameters.Count > 0);
				CacheMode statementCacheBehavior;

				switch (m_statementCacheBehavior)
				{
				case OracleStatementCacheBehavior.Cache:
					statementCacheBehavior = param ? CacheMode.ExplicitParameterized : CacheMode.Explicit;
					break;
				case OracleStatementCacheBehavior.Implicit:
					statementCacheBehavior = param ? CacheMode.ImplicitParameterized : CacheMode.Implicit;
					break;
				default: // DoNotCache
					statementCacheBehavior = CacheMode.NoCache;
					break;
				}

				retCommand = session.Prepare(sql, CommandTimeout, statementCacheBehavior);
			}

			retCommand.SetFetchSize(m_rowSetFetchSize);

			return retCommand;
		}

		/// <summary>
		/// Shared execution path for reader, scalar and non-query. On a cache miss it parses the
		/// text or describes the procedure and stores the result in m_curCacheEntry; on a hit it
		/// reuses that translation and only rebinds parameters. The executor is released here
		/// unless a reader was returned, because the reader then owns it.
		/// </summary>
		private object ExecuteCore(CommandBehavior commandBehavior, ExecuteKind coreType)
		{
			ParameterBatch types = null;
			int returnArchSize = 0;
			ConnectionContext session = m_connection.Session;

			OracleParameter returnParameter = null;
			CommandExecutor cachedCommand = null;
			object ret = null;
			RefCursorState[] refCursors = null;

			CommandType commandType = CommandType;
			SqlStatement parser = null;
			int rowSetSize = m_rowSetSize;

			session.BeginOperation();
			m_recordsAffected = 0;
			m_rowStatus = null;

			// Every row starts as Failed and is set to OK only after a successful execute, so an
			// exception in between leaves all rows reported as failed.
			if (m_arrayBindCount != 0)
			{
				m_rowStatus = new OracleRowStatus[m_arrayBindCount];
				for (int rowIndex = 0; rowIndex < m_arrayBindCount; rowIndex++)
					m_rowStatus[rowIndex] = OracleRowStatus.Failed;
			}

			try
			{
				//
				// Check if it's not invalidated
				//
				if (m_curCacheEntry != null && !m_curCacheEntry.Matches(m_cmdText, m_commandType, m_addRowid))
					m_curCacheEntry = null; // Invalidated

				#region Cache miss, prepare a new SQL
				if (m_curCacheEntry == null)
				{
					ProcedureArguments oraProc = null;
					bool refHandlesExist = false;
					string returnResult = null;

					string sqlStmt = m_cmdText.Trim();
					
					// A procedure name written in brace-call syntax skips the procedure describe
					// and is parsed as text instead.
					if (commandType == CommandType.StoredProcedure && 
						!sqlStmt.StartsWith("{"))
					{
						//
						// Derive Procedure information and adjust parameter name
						//
						bool refHandled = (RefCursorMode != OracleRefCursorMode.Explicit);

						oraProc = new ProcedureArguments(sqlStmt, session, CommandTimeout, refHandled);

						//
						// Process method call
						//
						RoutineCallBuilder sqlMethodCall = new RoutineCallBuilder(oraProc, m_parameterCollection, BindByNameInternal, RefCursorMode);

						//
						// build param args
						//
						types = sqlMethodCall.BuildCallSpec(session, m_parameterCollection, m_arrayBindCount, m_commandTimeout, false);
						returnResult = sqlMethodCall.BuildCallText();
					}
					else
					{
						if (commandType == CommandType.TableDirect)
						{
							// TableDirect treats the command text as a table name, for example
							// "EMP" becomes "select * from EMP", and the rest of the method
							// handles it as Text.
							sqlStmt = "select * from " + sqlStmt;
							commandType = CommandType.Text;
						} 

						// Parse SQL
						parser = new SqlStatement(sqlStmt, 4, '"', false, session.GetClauseRenderer(), ParserDialect);

						int limitP = parser.CountColumns();

						// Check parameter
						if (limitP > m_parameterCollection.Count)
							if (!BindByNameInternal || m_parameterCollection.Count == 0)
								throw OracleExceptionFactory.ParameterCountMismatchError();
						
						//
						// Alter SQL 
						//
						if (parser.GetStatementKind() == 3)
						{
							bool refHandled = (RefCursorMode != OracleRefCursorMode.Explicit);

							oraProc = new ProcedureArguments(parser.GetDisplayText(), session, CommandTimeout, refHandled);

							//
							// Process method call
							//
							RoutineCallBuilder sqlMethodCall = new RoutineCallBuilder(oraProc, m_parameterCollection, BindByNameInternal, RefCursorMode);

							//
							// build param args
							//
							types = sqlMethodCall.BuildCallSpec(session, m_parameterCollection, m_arrayBindCount, m_commandTimeout, false);
							returnResult = sqlMethodCall.BuildCallText();
							commandType = CommandType.StoredProcedure;

						}
						else
						{
							if (limitP > 0)
							{
								types = m_parameterCollection.BuildParameterBatch(session, limitP, parser, m_arrayBindCount, m_commandTimeout, BindByNameInternal, false);
								
								//
								// process the parameters and get return capabilities
								//
								if (parser.GetStatementKind() == 4)
									returnParameter = m_parameterCollection.ReturnValueParameter;

								types.PrepareBindNames(parser, session, ParserDialect, true);
							}

							if (m_addRowid)
								refHandlesExist = AppendRowid(parser);

							returnResult = parser.GetDisplayText();

							//
							// replace sql statement with result cache hint if necessary
							//
							if (session.UseResultCache() && parser.GetStatementKind() == 1)
							{
								// Only SQL text that starts with s or S is rewritten. Substring(6)
								// drops the first six characters, taken to be the SELECT keyword,
								// before the hint is inserted.
								char firstLetter = returnResult[0];
								if (firstLetter == 's' || firstLetter == 'S')
							        returnResult = "SELECT /*+ result_cache */ " + returnResult.Substring(6);
							}
						}
					}

					//
					// execute the query and get a reader
					//
					try
					{
						if (parser != null)
						{
							int rowSetSizeHint = parser.ContextId();
							// A value of -1 means the parser gave no hint, so the RowSetSize
							// property value is kept.
							if (rowSetSizeHint != -1)
								rowSetSize = rowSetSizeHint;
						}
						
						//
						// allocate room for the ref cursors returned by the parameters
						//
						if (types != null)
						{
							returnArchSize = types.ArrayParamCount;

							if (returnArchSize > 0)
								refCursors = new RefCursorState[returnArchSize];
						}

						cachedCommand = GetCommand(session, returnResult, types);
						m_recordsAffected = cachedCommand.Execute(returnResult, types, parser, commandBehavior, refHandlesExist, rowSetSize);
					}
					catch (OracleException oraEx)
					{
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
					// create an new cache entry to describe what we did
					//
					m_curCacheEntry = new StatementKey();
					// Stores the raw m_cmdText, CommandType and m_addRowid values so that Matches
					// can compare them on the next execute. The built SQL goes in OwnerName.
					m_curCacheEntry.IsCached = m_addRowid;
					m_curCacheEntry.SqlText = m_cmdText;
					m_curCacheEntry.CommandKind = CommandType;
					m_curCacheEntry.OwnerName = returnResult;
					m_curCacheEntry.Parser = parser;
					m_curCacheEntry.IsPrepared = refHandlesExist;
					m_curCacheEntry.Context = oraProc;
					m_curCacheEntry.IsDeferred = types != null && types.HasXmlParams;
					m_curCacheEntry.Parameter = types;
				}

				#endregion

				#region Reuse cached translation

				//
				// populate cache params from cache if necessary
				//
				else
				{	
					parser = m_curCacheEntry.Parser;

					if (m_curCacheEntry.Context != null)
					{
						RoutineCallBuilder methodCall = null;
						
						types = m_curCacheEntry.Parameter;
						
						// Direct-call procedures always rebuild the call spec, because their call
						// text is regenerated below from methodCall. That text is only available
						// when the else branch ran.
						if (types != null && !m_curCacheEntry.Context.Descriptor().IsDirectCall() &&
							m_parameterCollection.CanReuse(types, m_arrayBindCount, BindByNameInternal))
							m_parameterCollection.Rebind(types, session, m_arrayBindCount, m_commandTimeout); // rebind parameter buffer
						else
						{
							methodCall = new RoutineCallBuilder(m_curCacheEntry.Context, 
								m_parameterCollection, BindByNameInternal, RefCursorMode);
							types = methodCall.BuildCallSpec(session, m_parameterCollection, m_arrayBindCount, m_commandTimeout, false);
						}

						commandType = CommandType.StoredProcedure;

						if (m_curCacheEntry.Context.Descriptor().IsDirectCall())
							m_curCacheEntry.OwnerName = methodCall.BuildCallText();
					}
					else
					{
						int limitC = parser.CountColumns();

						if (limitC > m_parameterCollection.Count)
							if (!BindByNameInternal || m_parameterCollection.Count == 0)
								throw OracleExceptionFactory.ParameterCountMismatchError();

						if (limitC > 0)
						{
							types = m_curCacheEntry.Parameter;
							
							if (types != null && m_parameterCollection.CanReuse(types, m_arrayBindCount, BindByNameInternal))
								m_parameterCollection.Rebind(types, session, m_arrayBindCount, m_commandTimeout);
							else
								// create command arguments
								types = m_parameterCollection.BuildParameterBatch(session, limitC, parser,
									m_arrayBindCount, m_commandTimeout, BindByNameInternal, false);

							//
							// process the parameters and get return capabilities
							//
							if (parser.GetStatementKind() == 4)
								returnParameter = m_parameterCollection.ReturnValueParameter;

							// XML parameters require bind names to be prepared again and the
							// display text refreshed before each execute.
							if (m_curCacheEntry.IsDeferred || types.HasXmlParams)
							{
								types.PrepareBindNames(parser, session, ParserDialect, false);
								m_curCacheEntry.IsDeferred = types.HasXmlParams;
								m_curCacheEntry.OwnerName = parser.GetDisplayText();
							}

							commandType = m_curCacheEntry.CommandKind;
						}
					}

					//
					// execute the query and get a reader
					//
					try
					{
						if (parser != null)
						{
							int rowSetSizeHint = parser.ContextId();
							if (rowSetSizeHint != -1)
								rowSetSize = rowSetSizeHint;
						}

						//
						// allocate room for the ref cursors returned by the parameters
						//
						if (types != null)
						{
							returnArchSize = types.ArrayParamCount;

							if (returnArchSize > 0)
								refCursors = new RefCursorState[returnArchSize];
						}

						cachedCommand = GetCommand(session, m_curCacheEntry.OwnerName, types);
						m_recordsAffected = cachedCommand.Execute(m_curCacheEntry.OwnerName, types, parser,
							commandBehavior, m_curCacheEntry.IsPrepared, rowSetSize);
					}
					catch (OracleException oraEx)
					{
						if (m_rowStatus != null)
						{
							oraEx.FillRowStatus(m_rowStatus);
							// if Autocommit mode, need to rollback
							if (Transaction == null && m_rowStatus[0] == OracleRowStatus.OK)
								ExecuteDummyQuery(session);
						}
						throw;
					}
				}
				#endregion

				if (session.GetDiagnosticsCallback() != null)
					session.GetDiagnosticsCallback().CommandExecutedCallback(commandType, parser);

				if (refCursors != null)
					types.CollectValues(refCursors);

				//
				// process output parameters
				//
				if (m_parameterCollection != null && types != null && types.HasOutputParams)
					types.CopyOutputValues(session, m_parameterCollection);

				//
				// process the return arg (if any)
				//
				if (returnParameter != null && cachedCommand.HasReturnValue())
				{
					string returnStr = cachedCommand.GetReturnValue();
					returnParameter.Value = returnStr;
				}

				//
				// declare success
				//
				if (m_rowStatus != null)
					for (int rowIndex = 0; rowIndex < m_arrayBindCount; rowIndex++)
						m_rowStatus[rowIndex] = OracleRowStatus.OK;	

				// Long input parameters are sent after the main execute, once row statuses are
				// already OK.
				if (types != null && types.HasLongParams)
					types.ExecuteInputParams(session, m_commandTimeout);
				
				//
				// process the results
				//
				switch (coreType)
				{
				case ExecuteKind.ExecuteReader:
					// A synchronized reader is used when the session serializes access or tracing
					// is on.
					if (session.m_serialize || Tracer.TraceLevel > 0)
						ret = new OracleSynchronizedDataReader(cachedCommand, refCursors, Connection, this, commandBehavior, rowSetSize, m_recordsAffected);
					else
						ret = new OracleDataReader(cachedCommand, refCursors, Connection, this, commandBehavior, rowSetSize, m_recordsAffected);
					break;

				case ExecuteKind.IgnoreResults:
					if (!CommandExecutor.ProducesResultSet(parser))
						cachedCommand.SetHasResults(false); // no select so no rows to scroll thru
					break;

				case ExecuteKind.ExecuteScalar:
					ret = FirstColFirstRowExecuteScalar(session, cachedCommand, refCursors);
					break;
				}
			}
			finally
			{
				// The executor is released on every path except a reader that was successfully
				// created, which keeps using it.
				if ((coreType != ExecuteKind.ExecuteReader || ret == null) && cachedCommand != null)
					cachedCommand.Release();
			}

			return ret;			
		}

		/// <summary>
		/// Executes a query that returns no rows and discards all recoverable errors.
		/// </summary>
		private void ExecuteDummyQuery(ConnectionContext session)
		{
			CommandExecutor dummyCommand = session.Prepare("SELECT USER FROM DUAL WHERE 0=1", CommandTimeout, CacheMode.NoCache);
			try
			{
				try
				{
					dummyCommand.ExecuteQuery("SELECT USER FROM DUAL WHERE 0=1", new ColumnDefinition[]
					{
						new ColumnDefinition("USER", 30)
					});
					while (dummyCommand.Fetch())
					{
					}
				}
				catch (Exception e)
				{
					if (!ExceptionFactory.IsRecoverable(e))
						throw;
					Tracer.handleIgnorableException(e);
				}
			}
			finally
			{
				dummyCommand.Release();
			}
		}

		/// <summary>
		/// With ref cursors, the scalar comes from the first column of the first row of the first
		/// cursor. Each remaining cursor is opened and closed so none is left open on the server.
		/// </summary>
		private object FirstColFirstRowExecuteScalar(ConnectionContext session, CommandExecutor cachedCc, RefCursorState[] refCursors)
		{
			object result = null;

			if (refCursors == null)
			{
				RowDescriptor columnInfo = cachedCc.DescribeResults();
				if (cachedCc.Fetch())
					result = columnInfo.Columns[0].GetValue();
			}
			else
			{
				// open and scroll the first result, then close the remaining ones
				CommandExecutor cachedCc2 = new CommandExecutor(session);
				cachedCc2.OpenRefCursor(refCursors[0], 0);
				RowDescriptor columnInfo1 = cachedCc2.DescribeResults();
				if (cachedCc2.Fetch())
					result = columnInfo1.Columns[0].GetValue();
				cachedCc2.Close();

				for (int i = 1; i < refCursors.Length; i++)
				{
					cachedCc2.OpenRefCursor(refCursors[i], 0);
					cachedCc2.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Adds ROWID to the last select-list group. A lone "*" is expanded into explicit column
		/// names first. Returns false when no table is found or ROWID is already listed.
		/// </summary>
		private bool AppendRowid(SqlStatement statement)
		{
			string table = statement.GetTableName();

			if (null == table)
				return false;

			int cursor = statement.CountArgumentGroups() - 1;
			ArrayList lexC1 = statement.GetArgumentGroup(cursor);

			if (0 == cursor && statement.ContainsText(lexC1, "*"))
				statement.SetArgumentText(cursor, DescribeRowid(table) + ", ROWID");
			else
			{
				if (statement.ContainsText(lexC1, "ROWID")) // ROWID already selected
					return false;

				int lexCCount = lexC1.Count;
				StringBuilder sb = new StringBuilder();

				for (int i = 0; i < lexCCount; i++)
					sb.Append((string)lexC1[i]);

				sb.Append(", ");
				sb.Append("ROWID");
				statement.SetArgumentText(cursor, sb.ToString());
			}

			return true;
		}

		private string DescribeRowid(string tableName)
		{
			ConnectionContext session = Session;
			StringBuilder colResult = new StringBuilder();
			
			// The WHERE 0=1 clause returns no rows, so only the column description is fetched.
			string statement = "SELECT * FROM " + tableName + " WHERE 0=1";

			CommandExecutor cachedC = session.Prepare(statement, CommandTimeout, CacheMode.NoCache);
			try
			{
				cachedC.ExecuteDescribe(statement);
				cachedC.DescribeResults();
				RowDescriptor columnInfos = cachedC.GetColumns();

				bool first = true;
				foreach (ColumnDescriptor columnInfo in columnInfos.Columns)
				{
					if (!first)
						colResult.Append(", ");
					colResult.Append(columnInfo.GetName());
					first = false;
				}
			}
			finally
			{
				cachedC.Release();
			}

			return colResult.ToString();
		}

		/// <summary>
		/// A transaction held by the session replaces this command's Transaction. Commands on a
		/// connection with an active transaction must carry one, and it must belong to the same
		/// connection. Only one open reader is allowed at a time.
		/// </summary>
		private void CheckExecutePreconditions(ConnectionContext session)
		{
			if (m_connection.Session.m_sessionState.m_oracleTransaction != null)
				Transaction = m_connection.Session.m_sessionState.m_oracleTransaction;

			if (m_transaction == null && m_connection.Transaction != null)
				throw ExceptionFactory.CreateTransactionRequired();

			if (m_transaction != null && m_transaction.Connection != null && m_transaction.Connection != m_connection)
				throw ExceptionFactory.CreateTransactionConnectionMismatch();

			if (OpenReader != null)
				throw ExceptionFactory.CreateReaderOpen();

			if (m_cmdText.Length == 0)
				throw ExceptionFactory.CreateCommandTextNotInitialized();

			int executeCount = session.GetExecuteCount();

			// The session error state is reset only when no execute is in progress; flag 256
			// during an active execute means a reader is still active.
			if (executeCount == 0)
				session.ResetError();
			else if (session.GetSqlContext().IsFlagSet(256))
				throw ExceptionFactory.CreateReaderAlreadyActive();
		}

		/// <summary>
		/// Runs the command once per bind row through a private single-row command, copying inputs
		/// in and outputs back per row. A failing row does not stop the loop; its status is
		/// recorded and the first OracleException is rethrown after all rows have run.
		/// </summary>
		private int ExecuteArrayBind()
		{
			int recordsAffected = 0;
			int rowIndex = 0;
			OracleException oraEx = null;

			// Reuses the status array only when its length already equals ArrayBindCount;
			// Array.Clear sets every entry to the enum's zero value.
			if (m_rowStatus == null || m_rowStatus.Length != m_arrayBindCount)
				m_rowStatus = new OracleRowStatus[m_arrayBindCount];
			else
				Array.Clear(m_rowStatus, 0, m_rowStatus.Length);

			try
			{
				// The inner command has ArrayBindCount zero, so its ExecuteNonQuery takes the
				// single-row path and cannot recurse back into this method.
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
					// Copies the raw field rather than CommandTimeout, which marks the inner
					// timeout as explicitly set even when this command would have used the
					// connection default.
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
						tmpParam.Offset = param.Offset;
						
						switch (dir)
						{
						case ParameterDirection.Output:
						case ParameterDirection.ReturnValue:
							// Output and ReturnValue parameters get a fresh buffer of
							// ArrayBindCount rows so SetValueAt and SetNullAt can store each row's
							// result.
							param.InitParameterBuffer(m_arrayBindCount, param.IsNullAt(-1));
							param.ArrayBindStatus = new OracleParameterStatus[m_arrayBindCount];
							break;
						default:
							// check validity of param equalized in size
 							if (dir != ParameterDirection.InputOutput && param.ArrayBindStatus == null)
								param.ArrayBindStatus = new OracleParameterStatus[m_arrayBindCount];

							Array a = param.Value as Array;
							// Input values must be arrays holding at least ArrayBindCount
							// elements; for example, ArrayBindCount 5 with a 3-element array is
							// rejected before any row runs.
							if (a == null || a.Length < m_arrayBindCount)
								throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("OracleParameter.Value");
							if (param.ArrayBindStatus != null && param.ArrayBindStatus.Length < m_arrayBindCount)
								throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("OracleParameter.ArrayBindStatus");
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
								if (param.IsNullAt(rowIndex))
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
							int rowsAffected = command.ExecuteNonQuery();
							// A count of -1 is not added, so statements that report no row count
							// do not reduce the total.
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

									if (tmpParam.Value == DBNull.Value)
										param.SetNullAt(rowIndex);
									else
										param.SetValueAt(tmpParam.Value, rowIndex);
								}
							}
						}
						catch (OracleException oraex)
						{
							// Keeps only the first failure so the thrown exception describes the
							// earliest failing row.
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

			if (oraEx != null)
				throw oraEx;

			return recordsAffected;
		}
	}
}
