/*
 * Provides an ADO.NET command and command builder for SQL Server on top of DbCommand and
 * DbCommandBuilder. Each Execute method checks the connection, the transaction, any open reader
 * and the command text, then holds the monitor of the connection's session while ExecuteCore runs.
 * If the first attempt fails and CheckCommunicationLinkWithRetry accepts the error, it runs once
 * more. The result is then read from tdsResponse, either as a row count, a scalar or a data
 * reader. The builder fixes quoting to brackets or double quotes, names parameter placeholders,
 * and fills a stored procedure command's parameters by running a catalog procedure through a
 * second command on the same connection and transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using JalroNia.SQLServer.Tds;
using MiviTra.Common;
using MiviTra.Parser;

namespace JalroNia.SQLServer
{
	[DefaultEvent("RecordsAffected")]
	public sealed partial class SQLServerCommand : DbCommand, ICloneable
	{
		internal const string RevisionTag = "$Revision:   1.34.4.0  $";

		/// <summary>
		/// Never null: the CommandText setter turns null into an empty string, so CheckCommandText
		/// can test Length directly.
		/// </summary>
		private string commandText;
		private int commandTimeout;
		/// <summary>
		/// Stays false under the default timeout of 30 and becomes true on any explicit assignment,
		/// even of the same value, so a caller can tell a chosen timeout from the default.
		/// </summary>
		private bool commandTimeoutSet;
		private CommandType commandType;
		/// <summary>
		/// Stored inverted so that the field's default of false means visible, matching
		/// DefaultValue(true) on DesignTimeVisible.
		/// </summary>
		private bool designTimeInvisible;
		/// <summary>
		/// Unique per instance in this process: taken from the shared counter with
		/// Interlocked.Increment, so commands created on different threads never get the same id.
		/// </summary>
		internal readonly int instanceId;
		private static int instanceCounter;
		private UpdateRowSource updatedRowSource;
		private SQLServerTransaction transaction;
		private SQLServerConnection connection;
		private SQLServerParameterCollection parameters;
		/// <summary>
		/// Created lazily by SetRowStatus and sized from ArrayBindCount at that moment; it is never
		/// resized afterwards.
		/// </summary>
		private SQLServerRowStatus[] arrayBindStatus;
		private int rowSetSize;
		private int arrayBindCount;
		/// <summary>
		/// A weak reference, so a reader that has been garbage collected without being closed no
		/// longer counts as open in CheckNoOpenReader.
		/// </summary>
		private WeakReference openReaderReference;
		private SQLServerTDSCommunication tdsConnection;
		internal SQLServerTDSRequest tdsResponse;
		private int fetchBufferSize;
		private bool bindFlag;
		private bool describeFlag;
		private string preparedStatementText;
		private bool hasOutputFlag;
		private bool hasReturnFlag;
		internal volatile bool ThrowCancelException;
		internal volatile bool AllowApplicationCancel;

		public SQLServerCommand()
		{
			commandType = CommandType.Text;
			commandText = string.Empty;
			commandTimeout = 30;
			this.updatedRowSource = UpdateRowSource.Both;
			instanceId = Interlocked.Increment(ref instanceCounter);
			// Component-based types such as DbCommand have a finalizer; suppressing it here means
			// no finalization runs for this command.
			GC.SuppressFinalize(this);
		}
		public SQLServerCommand(string commandText) : this()
		{
			CommandText = commandText;
		}
		public SQLServerCommand(string commandText, SQLServerConnection connection) : this()
		{
			CommandText = commandText;
			Connection = connection;
		}
		public SQLServerCommand(string commandText, SQLServerConnection connection, SQLServerTransaction transaction) : this()
		{
			CommandText = commandText;
			Connection = connection;
			Transaction = transaction;
		}
		/// <summary>
		/// The copy shares connection, transaction and tdsConnection with the source but gets a new
		/// instanceId from this(). It does not copy the row status array, the open reader
		/// reference, tdsResponse or the output and return flags.
		/// </summary>
		internal SQLServerCommand(SQLServerCommand source) : this()
		{
			commandText = source.commandText;
			commandType = source.commandType;
			commandTimeout = source.commandTimeout;
			commandTimeoutSet = source.commandTimeoutSet;
			this.updatedRowSource = source.updatedRowSource;
			designTimeInvisible = source.designTimeInvisible;
			arrayBindCount = source.arrayBindCount;
			this.rowSetSize = source.rowSetSize;
			this.tdsConnection = source.tdsConnection;
			this.fetchBufferSize = source.fetchBufferSize;
			this.bindFlag = source.bindFlag;
			this.describeFlag = source.describeFlag;
			this.preparedStatementText = source.preparedStatementText;
			this.connection = source.connection;
			this.transaction = source.transaction;
			SQLServerParameterCollection collection = source.parameters;
			if (collection != null && collection.Count > 0)
			{
				// Mirrors a foreach loop by hand: every parameter is cloned through ICloneable
				// into this command's own collection, and the enumerator is disposed even if a
				// clone fails.
				IEnumerator enumerator = collection.GetEnumerator();
				// Reading Parameters here creates this command's empty collection, because
				// this.parameters is still null at this point.
				collection = Parameters;
				try
				{
					while (enumerator.MoveNext())
					{
						ICloneable cloneable = (ICloneable)enumerator.Current;
						collection.Add(cloneable.Clone());
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
		}

		[Browsable(false)]
		[DesignOnly(true)]
		[DefaultValue(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool DesignTimeVisible
		{
				get
				{
					return !designTimeInvisible;
				}
				set
				{
					designTimeInvisible = !value;
					// Tells the component model that this object's properties changed, so
					// designers showing it can reread its attributes.
					TypeDescriptor.Refresh(this);
				}
		}
		public override string CommandText
		{
			get
			{
				return commandText;
			}
			set
			{
				if (value == null)
				{
					commandText = string.Empty;
					return;
				}
				commandText = value;
			}
		}
		public override int CommandTimeout
		{
			get
			{
				return commandTimeout;
			}
			set
			{
				// Zero is accepted; only negative values throw, and a rejected value leaves both
				// the timeout and the set flag unchanged.
				if (value < 0)
				{
					throw CEM.CreateArgument();
				}
				commandTimeout = value;
				commandTimeoutSet = true;
			}
		}
		public override CommandType CommandType
		{
			get
			{
				return commandType;
			}
			set
			{
				// Only Text, TableDirect and StoredProcedure pass; any other value, including an
				// integer cast to CommandType, throws and leaves the current type in place.
				switch (value)
				{
					case CommandType.Text:
					case CommandType.TableDirect:
					case CommandType.StoredProcedure:
						break;
					default:
						throw CEM.CreateInvalidCommandType(value);
				}
				commandType = value;
			}
		}
		public SQLServerConnection Connection
		{
			get
			{
				return this.connection;
			}
			set
			{
				this.connection = value;
			}
		}
		public SQLServerParameterCollection Parameters
		{
			get
			{
				// Lazily created. DbParameterCollection uses the same field, so the typed and the
				// base views always return one shared collection.
				if (this.parameters == null)
				{
					this.parameters = new SQLServerParameterCollection();
				}
				return this.parameters;
			}
		}
		public int ArrayBindCount
		{
			get
			{
				return arrayBindCount;
			}
			// No validation. SetRowStatus sizes the status array from this value on its first
			// call.
			set
			{
				arrayBindCount = value;
			}
		}
		public SQLServerRowStatus[] ArrayBindStatus
		{
			get
			{
				return this.arrayBindStatus;
			}
		}
		public SQLServerTransaction Transaction
		{
			get
			{
				return this.transaction;
			}
			set
			{
				this.transaction = value;
			}
		}
		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return this.updatedRowSource;
			}
			set
			{
				UpdateRowSource source = value;
				switch (source)
				{
					case UpdateRowSource.None:
					case UpdateRowSource.OutputParameters:
					case UpdateRowSource.FirstReturnedRecord:
					case UpdateRowSource.Both:
						this.updatedRowSource = value;
						return;
					default:
						throw CEM.CreateInvalidUpdateRowSource(value);
				}
			}
		}
		public int RowSetSize
		{
			get
			{
				return this.rowSetSize;
			}
			set
			{
				this.rowSetSize = value;
			}
		}
		public int FetchBufferSize
		{
			// Write-only: the stored value is not read anywhere in this class.
			set
			{
				this.fetchBufferSize = value;
			}
		}
		public override void Cancel()
		{
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Command::Cancel", this, new object[0]);
			}
			try
			{
				try
				{
					// Cancel sends a request only when the connection is open and a response from
					// an execution exists. Otherwise the call does nothing.
					if (this.connection != null && this.connection.State == ConnectionState.Open && this.tdsResponse != null)
					{
						this.tdsConnection.cancel(this, true);
					}
				}
				catch (Exception exception)
				{
					// Any error from the cancel request is traced and swallowed, so Cancel does
					// not pass it on to the caller.
					CommonTrace.TraceExceptionWithoutRethrow(exception);
				}
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::Cancel", this, null, traceId, new object[0]);
				}
			}
		}
		public override int ExecuteNonQuery()
		{
			int result = -1;
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Command::ExecuteNonQuery", this, new object[0]);
				CommonTrace.writeCommand(this);
			}
			try
			{
				// Cleared on every execution so that a cancel from an earlier run does not affect
				// this one.
				this.ThrowCancelException = false;
				this.CheckConnection();
				this.CheckTransaction();
				this.CheckNoOpenReader();
				this.CheckCommandText();
				// Every command on the same connection shares this session, so holding its monitor
				// makes sure only one execution at a time uses that connection.
				SQLServerSession session = this.connection.Session;
				SQLServerSession lockTarget;
				// lockTarget keeps the exact object that was locked, so the finally block always
				// releases that same monitor.
				Monitor.Enter(lockTarget = session);
				try
				{
					try
					{
						this.ExecuteCore(CommandBehavior.Default, false);
					}
					catch (SQLServerException firstError)
					{
						// Retries only when connection.CheckCommunicationLinkWithRetry accepts the first error. If the retry
						// also fails, its error is passed to connection.CheckCommunicationLink before being rethrown.
						if (!this.connection.CheckCommunicationLinkWithRetry(firstError))
						{
							throw;
						}
						try
						{
							this.ExecuteCore(CommandBehavior.Default, false);
						}
						catch (SQLServerException retryError)
						{
							this.connection.CheckCommunicationLink(retryError);
							throw;
						}
					}
					// A row count is returned only when the response has no columns. A statement
					// that returns a result set yields -1, as does the default when nothing sets
					// result.
					if (this.tdsResponse.columns == null)
					{
						result = this.tdsResponse.numRowsAffected;
					}
				}
				finally
				{
					Monitor.Exit(lockTarget);
				}
			}
			finally
			{
				// Reset in the outer finally, so the flag is cleared whether the execution
				// succeeded, failed or was retried.
				this.AllowApplicationCancel = false;
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::ExecuteNonQuery", this, result, traceId, new object[0]);
				}
			}
			return result;
		}
		public override object ExecuteScalar()
		{
			this.ThrowCancelException = false;
			object result = null;
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Command::ExecuteScalar", this, new object[0]);
				CommonTrace.writeCommand(this);
			}
			try
			{
				this.CheckConnection();
				this.CheckTransaction();
				this.CheckNoOpenReader();
				this.CheckCommandText();
				SQLServerDataReader reader;
				SQLServerSession session = this.connection.Session;
				SQLServerSession lockTarget;
				Monitor.Enter(lockTarget = session);
				try
				{
					try
					{
						// SingleRow asks for at most one row, which is enough because only the
						// first column of the first row is returned.
						this.ExecuteCore(CommandBehavior.SingleRow, true);
					}
					catch (SQLServerException firstError)
					{
						if (!this.connection.CheckCommunicationLinkWithRetry(firstError))
						{
							throw;
						}
						try
						{
							this.ExecuteCore(CommandBehavior.SingleRow, true);
						}
						catch (SQLServerException retryError)
						{
							this.connection.CheckCommunicationLink(retryError);
							throw;
						}
					}
					reader = new SQLServerDataReader(this.connection, this.tdsResponse, this, CommandBehavior.SingleRow);
					try
					{
						// Returns the first column of the first row. When there is no row the
						// result is null, not DBNull.
						if (reader.Read())
						{
							result = reader[0];
						}
						else
						{
							result = null;
						}
					}
					finally
					{
						// The reader is closed in finally, so the response is consumed and the
						// command is not left with an open reader, even when reading throws.
						reader.Close();
					}
				}
				finally
				{
					Monitor.Exit(lockTarget);
				}
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::ExecuteScalar", this, result, traceId, new object[0]);
				}
			}
			return result;
		}
		public override void Prepare()
		{
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Command::Prepare", this, new object[0]);
				CommonTrace.writeCommand(this);
			}
			try
			{
				// Prepare only runs the validity checks; it sends nothing to the server and does
				// not check the command text.
				this.CheckConnection();
				this.CheckTransaction();
				this.CheckNoOpenReader();
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::Prepare", this, null, traceId, new object[0]);
				}
			}
		}
		public SQLServerParameter CreateParameter()
		{
			return new SQLServerParameter();
		}
		public SQLServerDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}
		public SQLServerDataReader ExecuteReader(CommandBehavior behavior)
		{
			this.ThrowCancelException = false;
			SQLServerDataReader reader = null;
			int traceId = 0;
			SQLServerSession session;
			if (CommonTrace.EnableTrace > 0)
			{
				object[] traceArguments = new object[1];
				traceArguments[0] = string.Concat("CommandBehavior.", behavior);
				traceId = CommonTrace.writeEnter("Command::ExecuteReader", this, traceArguments);
				CommonTrace.writeCommand(this);
			}
			try
			{
				this.CheckConnection();
				this.CheckTransaction();
				this.CheckNoOpenReader();
				this.CheckCommandText();
				session = this.connection.Session;
				SQLServerSession lockTarget;
				Monitor.Enter(lockTarget = session);
				try
				{
					try
					{
						this.ExecuteCore(behavior, true);
					}
					catch (SQLServerException firstError)
					{
						// AllowApplicationCancel is cleared before the retry decision, so a failed first
						// attempt does not leave the command marked as running.
						this.AllowApplicationCancel = false;
						if (!this.connection.CheckCommunicationLinkWithRetry(firstError))
						{
							throw;
						}
						try
						{
							this.ExecuteCore(behavior, true);
						}
						catch (SQLServerException retryError)
						{
							this.connection.CheckCommunicationLink(retryError);
							throw;
						}
					}
					// The reader is created while the session monitor is still held, but it is
					// returned open. The caller must close it before this command can run again.
					reader = new SQLServerDataReader(this.connection, this.tdsResponse, this, behavior);
				}
				finally
				{
					Monitor.Exit(lockTarget);
				}
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::ExecuteReader", this, reader, traceId, new object[0]);
					CommonTrace.WriteReader(reader);
				}
			}
			return reader;
		}
		object ICloneable.Clone()
		{
			SQLServerCommand clone = null;
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Command::Clone", this, new object[0]);
				CommonTrace.writeCommand(this);
			}
			try
			{
				// Cloning delegates to the copy constructor, which deep-copies parameters but
				// shares connection and transaction.
				clone = new SQLServerCommand(this);
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Command::Clone", this, clone, traceId, new object[0]);
				}
			}
			return clone;
		}
		protected override DbParameter CreateDbParameter()
		{
			return new SQLServerParameter();
		}
		protected override DbConnection DbConnection
		{
			get
			{
				return this.connection;
			}
			set
			{
				// A cast, so assigning a DbConnection of another provider throws
				// InvalidCastException; null is accepted.
				this.connection = (SQLServerConnection)value;
			}
		}
		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				if (this.parameters == null)
				{
					this.parameters = new SQLServerParameterCollection();
				}
				return this.parameters;
			}
		}
		protected override DbTransaction DbTransaction
		{
			get
			{
				return this.transaction;
			}
			set
			{
				// Same cast rule as DbConnection: only a SQLServerTransaction or null can be
				// assigned.
				this.transaction = (SQLServerTransaction)value;
			}
		}
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}
		internal SQLServerSession Session
		{
			get
			{
				// Requires a connection. With none assigned, reading this property throws
				// NullReferenceException.
				return this.connection.Session;
			}
		}

		internal SQLServerDataReader OpenReader
		{
			get
			{
				// IsAlive is checked first, so a reader that has been collected reads as null
				// rather than as a dead reference.
				if (this.openReaderReference != null && this.openReaderReference.IsAlive)
				{
					return (SQLServerDataReader)this.openReaderReference.Target;
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					this.openReaderReference = null;
					return;
				}
				this.openReaderReference = new WeakReference(value);
			}
		}

		private void CheckConnection()
		{
			// A connection in any state other than Closed passes this check.
			if (this.connection == null || this.connection.State == ConnectionState.Closed)
			{
				throw CEM.CreateBadConnection();
			}
		}

		private void CheckTransaction()
		{
			// Once the connection has a pending transaction, every command on it must carry a
			// transaction. A transaction whose Connection is null passes the second check.
			if (this.transaction == null && this.connection.Transaction != null)
			{
				throw CEM.CreateTransactionRequired();
			}
			if (this.transaction != null && this.transaction.Connection != null && this.transaction.Connection != this.connection)
			{
				throw CEM.CreateTransactionConnectionMismatch();
			}
		}

		private void CheckNoOpenReader()
		{
			if (OpenReader != null)
			{
				throw CEM.CreateReaderOpen();
			}
		}

		private void CheckCommandText()
		{
			if (CommandText.Length == 0)
			{
				throw CEM.CreateCommandTextNotInitialized();
			}
		}

		/// <summary>
		/// Sets each parameter's wire name and user index. The first loop sets defaults for every
		/// parameter in the collection. The second loop binds each marker found by the parser to a
		/// parameter and, unless preserveText is set, rewrites the marker text in the parser.
		/// </summary>
		internal static void ProcessUserParameters(bool preserveText, SQLServerParameterCollection parameterCollection, bool assignOrdinals, BaseSQL parser, int markerCount, CommonParameterMode style)
		{
			SQLServerParameter parameter = null;
			for (int count = parameterCollection.Count, index = 0; index < count; index++)
			{
				parameter = parameterCollection[index];
				// Only native by-name mode with a real parameter name keeps the name on the wire;
				// all other parameters start with an empty wire name.
				if (style == CommonParameterMode.NativeByName && parameter.IsRealParameterName)
				{
					parameter.m_tdsParameterName = parameter.ParameterName;
				}
				else
				{
					parameter.m_tdsParameterName = string.Empty;
				}
				if (assignOrdinals)
				{
					// With ordinals, return values and input parameters whose Value is null get
					// index -1. Every other parameter gets its position, for example 2 for the
					// third parameter.
					if (parameter.IsReturn || (parameter.Value == null && parameter.IsInput))
					{
						parameter.m_userParameterIndex = -1;
					}
					else
					{
						parameter.m_userParameterIndex = index;
					}
				}
				else
				{
					parameter.m_userParameterIndex = -1;
					if (parameter.IsReturn)
					{
						// Without ordinals, every index is reset to -1 and return parameters are
						// flagged to be sent as output.
						parameter.m_tdsReturnMadeOutput = true;
					}
				}
			}
			if (markerCount > 0)
			{
				for (int marker = 0; marker < markerCount; marker++)
				{
					int position;
					if (style == CommonParameterMode.NativeByName)
					{
						string name = parser.getParameterName(marker);
						string markerName = name;
						position = parameterCollection.IndexOf(name);
						// When the marker name is not found as written, it is retried without its
						// first character. For example, marker "@id" matches a parameter named
						// "id". If neither form is found, the mismatch error is thrown.
						if (position == -1)
						{
							name = name.Substring(1);
							position = parameterCollection.IndexOf(name);
						}
						if (position == -1)
						{
							throw CEM.CreateNamedParameterMarkerMismatch(name);
						}
						parameter = parameterCollection[position];
						// The wire name is the marker exactly as written in the text, including
						// its prefix, even when the match needed the shortened name.
						parameter.m_tdsParameterName = markerName;
					}
					else
					{
						position = marker;
						parameter = parameterCollection[marker];
						// Positional markers bind by order: marker 0 goes to parameter 0 and is
						// named "@p0", marker 1 to parameter 1 as "@p1", and so on.
						parameter.m_tdsParameterName = "@p" + marker;
						if (!preserveText)
						{
							parser.setParameter(marker, parameter.m_tdsParameterName);
						}
					}
					parameter.m_userParameterIndex = position;
					if (!preserveText && parameter.IsOutput)
					{
						// Output parameters overwrite the marker text with the name plus "
						// output", for example "@p2 output". This happens in both modes when
						// preserveText is false.
						parser.setParameter(marker, parameter.m_tdsParameterName + " output");
					}
				}
			}
		}

		/// <summary>
		/// Renders a value as SQL literal text. Strings and TextReader content are quoted with
		/// single quotes and each quote inside is doubled. Byte arrays and Stream content are
		/// written after a "0x" prefix. Any other value uses ToString.
		/// </summary>
		private string FormatLiteral(object value)
		{
			char quote = '\'';
			if (value is string)
			{
				string text = (string)value;
				StringBuilder builder = new StringBuilder(text);
				int length = builder.Length;
				// Walking backwards means each inserted quote only shifts characters already
				// checked. For example, O'Brien becomes 'O''Brien'.
				for (int index = length - 1; index >= 0; index--)
				{
					if (text[index] == quote)
					{
						builder.Insert(index, quote);
					}
				}
				builder.Insert(0, quote);
				builder.Append(quote);
				return builder.ToString();
			}
			if (value is byte[])
			{
				byte[] bytes = (byte[])value;
				return "0x" + CommonUtility.BytesToString(bytes, bytes.Length);
			}
			if (value is TextReader)
			{
				TextReader textReader = (TextReader)value;
				int charsRead = 0;
				StringBuilder textBuilder = new StringBuilder();
				char[] charBuffer = new char[256];
				// The reader is read to its end in 256-character chunks, so it is fully consumed
				// by this call.
				while (true)
				{
					charsRead = textReader.Read(charBuffer, 0, charBuffer.Length);
					if (charsRead == 0)
					{
						break;
					}
					textBuilder.Append(charBuffer, 0, charsRead);
				}
				int textLength = textBuilder.Length;
				for (int index = textLength - 1; index >= 0; index--)
				{
					if (textBuilder[index] == quote)
					{
						textBuilder.Insert(index, quote);
					}
				}
				textBuilder.Insert(0, quote);
				textBuilder.Append(quote);
				return textBuilder.ToString();
			}
			if (value is Stream)
			{
				Stream stream = (Stream)value;
				int bytesRead = 0;
				StringBuilder hexBuilder = new StringBuilder();
				byte[] byteBuffer = new byte[256];
				bool first = true;
				while (true)
				{
					bytesRead = stream.Read(byteBuffer, 0, byteBuffer.Length);
					if (bytesRead == 0)
					{
						break;
					}
					// "0x" is written only once some bytes have been read, so an empty stream
					// gives an empty string, not "0x".
					if (first)
					{
						hexBuilder.Append("0x");
						first = false;
					}
					hexBuilder.Append(CommonUtility.BytesToString(byteBuffer, bytesRead));
				}
				return hexBuilder.ToString();
			}
			// Any other value uses ToString; a null value makes this line throw
			// NullReferenceException.
			return value.ToString();
		}

		private void SetRowStatus(int row, bool succeeded)
		{
			if (this.arrayBindStatus == null)
			{
				// The size is taken from ArrayBindCount on the first call only. A row index at or
				// beyond that size throws IndexOutOfRangeException.
				this.arrayBindStatus = new SQLServerRowStatus[ArrayBindCount];
			}
			if (succeeded)
			{
				this.arrayBindStatus[row] = SQLServerRowStatus.OK;
				return;
			}
			this.arrayBindStatus[row] = SQLServerRowStatus.Failed;
		}

		internal void DrainResponse()
		{
			// Closes the response left by the last execution.
			this.tdsResponse.close();
		}
	}

	public sealed class SQLServerCommandBuilder : DbCommandBuilder
	{
		internal const string RevisionTag = "$Revision:   1.14.4.0  $";
		private bool allowUpdateWithoutKey;
		public SQLServerCommandBuilder()
		{
			GC.SuppressFinalize(this);
			// Quoting defaults to square brackets, the default for SQL Server identifiers.
			base.QuotePrefix = "[";
			base.QuoteSuffix = "]";
		}
		public SQLServerCommandBuilder(SQLServerDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}
		public override string QuotePrefix
		{
			get
			{
				return base.QuotePrefix;
			}
			set
			{
				if (value == null)
				{
					base.QuotePrefix = string.Empty;
				}
				else
				{
					// Only "[", a double quote or an empty string are accepted. null is stored as
					// empty. Whether prefix and suffix match is checked only when quoting or
					// unquoting.
					if (value != "[" && value != "\"" && string.Empty != value)
					{
						throw CEM.CreateArgument();
					}
					base.QuotePrefix = value;
				}
			}
		}
		public override string QuoteSuffix
		{
			get
			{
				return base.QuoteSuffix;
			}
			set
			{
				if (value == null)
				{
					base.QuoteSuffix = string.Empty;
				}
				else
				{
					if (value != "]" && value != "\"" && string.Empty != value)
					{
						throw CEM.CreateArgument();
					}
					base.QuoteSuffix = value;
				}
			}
		}
		public override string QuoteIdentifier(string unquotedIdentifier)
		{
			if (unquotedIdentifier == null)
			{
				throw CEM.CreateArgumentNull();
			}
			// When both prefix and suffix are empty, identifiers pass through unchanged.
			if (QuotePrefix.Length == 0 && QuoteSuffix.Length == 0)
			{
				return unquotedIdentifier;
			}
			// A bracket or double-quote prefix must be paired with its own closing character. For
			// example, prefix "[" with suffix "\"" throws.
			if ((QuotePrefix == "\"" && QuoteSuffix != "\"") || (QuotePrefix == "[" && QuoteSuffix != "]"))
			{
				throw CEM.CreateArgument();
			}
			StringBuilder builder = new StringBuilder();
			builder.Append(QuotePrefix);
			// Every suffix character inside the name is doubled, so "a]b" becomes "[a]]b]".
			builder.Append(unquotedIdentifier.Replace(QuoteSuffix, QuoteSuffix + QuoteSuffix));
			builder.Append(QuoteSuffix);
			return builder.ToString();
		}
		public override string UnquoteIdentifier(string quotedIdentifier)
		{
			if (quotedIdentifier == null)
			{
				throw CEM.CreateArgumentNull();
			}
			if (QuotePrefix.Length == 0 && QuoteSuffix.Length == 0)
			{
				return quotedIdentifier;
			}
			if ((QuotePrefix == "\"" && QuoteSuffix != "\"") || (QuotePrefix == "[" && QuoteSuffix != "]"))
			{
				throw CEM.CreateArgument();
			}
			// Anything of two characters or fewer is rejected, so even the empty quoted name "[]"
			// throws.
			if (quotedIdentifier.Length <= 2)
			{
				throw CEM.CreateArgument();
			}
			char first = quotedIdentifier[0];
			char last = quotedIdentifier[quotedIdentifier.Length - 1];
			if (first != QuotePrefix[0] || last != QuoteSuffix[0])
			{
				throw CEM.CreateArgument();
			}
			// Strips the outer pair and halves doubled suffixes, so "[a]]b]" gives back "a]b".
			return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace(QuoteSuffix + QuoteSuffix, QuoteSuffix);
		}
		public override CatalogLocation CatalogLocation
		{
			get
			{
				// Catalog position and both separators are fixed. Their setters accept only the
				// current value and throw on anything else.
				return CatalogLocation.Start;
			}
			set
			{
				if (value != CatalogLocation.Start)
				{
					throw CEM.CreateArgument();
				}
			}
		}
		public override string CatalogSeparator
		{
			get
			{
				return ".";
			}
			set
			{
				if (value != ".")
				{
					throw CEM.CreateArgument();
				}
			}
		}
		public override string SchemaSeparator
		{
			get
			{
				return ".";
			}
			set
			{
				if (value != ".")
				{
					throw CEM.CreateArgument();
				}
			}
		}
		public SQLServerDataAdapter DataAdapter
		{
			get
			{
				return (SQLServerDataAdapter)base.DataAdapter;
			}
			set
			{
				base.DataAdapter = value;
			}
		}
		[System.Obsolete("Key column is required")]
		public bool AllowUpdateWithoutKey
		{
			get
			{
				return allowUpdateWithoutKey;
			}
			set
			{
				allowUpdateWithoutKey = value;
			}
		}
		public new SQLServerCommand GetDeleteCommand()
		{
			return (SQLServerCommand)base.GetDeleteCommand();
		}
		public new SQLServerCommand GetDeleteCommand(bool useColumnsForParameterNames)
		{
			return (SQLServerCommand)base.GetDeleteCommand(useColumnsForParameterNames);
		}
		public new SQLServerCommand GetInsertCommand()
		{
			return (SQLServerCommand)base.GetInsertCommand();
		}
		public new SQLServerCommand GetInsertCommand(bool useColumnsForParameterNames)
		{
			return (SQLServerCommand)base.GetInsertCommand(useColumnsForParameterNames);
		}
		public new SQLServerCommand GetUpdateCommand()
		{
			return (SQLServerCommand)base.GetUpdateCommand();
		}
		public new SQLServerCommand GetUpdateCommand(bool useColumnsForParameterNames)
		{
			return (SQLServerCommand)base.GetUpdateCommand(useColumnsForParameterNames);
		}
		/// <summary>
		/// A parameter made from a schema table row takes the column's server type, precision and
		/// scale.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
			SQLServerParameter serverParameter = (SQLServerParameter)parameter;
			// The schema table's ProviderType value is cast directly to SQLServerDbType.
			serverParameter.SQLServerDbType = (SQLServerDbType)row[SchemaTableColumn.ProviderType];
			object precision = row[SchemaTableColumn.NumericPrecision];
			if (precision != DBNull.Value)
			{
				// The schema value must be boxed as a short for this unboxing to succeed; it is
				// then narrowed to a byte.
				serverParameter.Precision = (byte)(short)precision;
			}
			object scale = row[SchemaTableColumn.NumericScale];
			if (scale != DBNull.Value)
			{
				serverParameter.Scale = (byte)(short)scale;
			}
		}
		protected override string GetParameterName(int parameterOrdinal)
		{
			// Ordinal 3 gives "P3"; GetParameterPlaceholder adds "@" to make "@P3".
			return "P" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
		}
		protected override string GetParameterName(string parameterName)
		{
			return parameterName;
		}
		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			string placeholder;
			// Reads the adapter's select command connection, so both must be set when the builder
			// creates placeholders. In ANSI mode every placeholder is a bare "?".
			if (DataAdapter.SelectCommand.Connection.ParameterMode == CommonParameterMode.ANSI)
			{
				placeholder = "?";
			}
			else
			{
				placeholder = "@" + GetParameterName(parameterOrdinal);
			}
			return placeholder;
		}
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			// DbCommandBuilder calls this with the adapter it currently holds to detach the
			// handler, and with a new adapter to attach it.
			if (adapter == base.DataAdapter)
			{
				((SQLServerDataAdapter)adapter).RowUpdating -= new SQLServerRowUpdatingEventHandler(OnRowUpdating);
				return;
			}
			((SQLServerDataAdapter)adapter).RowUpdating += new SQLServerRowUpdatingEventHandler(OnRowUpdating);
		}
		private void OnRowUpdating(object sender, SQLServerRowUpdatingEventArgs args)
		{
			// Passes the event on to the base class, which fills in the generated command for the
			// row being updated.
			RowUpdatingHandler(args);
		}
		/// <summary>
		/// Fills the command's parameters with those of its stored procedure, as the server's
		/// catalog procedure lists them: sp_procedure_params_rowset from SQL Server 2005 on,
		/// sp_sproc_columns before.
		/// </summary>
		public static void DeriveParameters(SQLServerCommand command)
		{
			if (command == null)
			{
				throw CEM.CreateArgumentNull();
			}
			if (command.CommandType != CommandType.StoredProcedure)
			{
				throw CEM.CreateArgument();
			}
			SQLServerConnection connection = command.Connection;
			if (connection == null || connection.State != ConnectionState.Open)
			{
				throw CEM.CreateBadConnection();
			}
			// The server version selects both the catalog procedure and the column layout its rows
			// are read with below.
			bool rowset = connection.ServerMajorVersion >= SQLServerMajorVersion.SQLServer2005;
			// The command's own transaction is passed on, so the catalog query passes
			// CheckTransaction when the connection has a pending transaction.
			SQLServerCommand catalog = new SQLServerCommand(rowset ? "sp_procedure_params_rowset" : "sp_sproc_columns", connection, command.Transaction);
			catalog.CommandType = CommandType.StoredProcedure;
			catalog.Parameters.Add(new SQLServerParameter("@procedure_name", command.CommandText));
			// Existing parameters are removed before the catalog query runs. If the query fails,
			// the command is left with no parameters.
			command.Parameters.Clear();
			using (SQLServerDataReader reader = catalog.ExecuteReader())
			{
				// Each catalog row becomes one parameter, added in the order the server returns
				// them.
				while (reader.Read())
				{
					SQLServerParameter parameter = new SQLServerParameter();
					if (rowset)
					{
						ApplyProcedureParameter(parameter, reader);
					}
					else
					{
						ApplyProcedureColumn(parameter, reader);
					}
					command.Parameters.Add(parameter);
				}
			}
		}
		private static int ToInt32(object value)
		{
			// null and DBNull both map to 0. Any other value is converted with Convert.ChangeType,
			// which throws if the value cannot become an Int32.
			if (value == null || value == DBNull.Value)
			{
				return 0;
			}
			return (int)Convert.ChangeType(value, TypeCode.Int32);
		}
		private static void ApplyProcedureColumn(SQLServerParameter parameter, SQLServerDataReader reader)
		{
			// Reads the sp_sproc_columns layout by ordinal: name at 3, column type at 4, type name
			// at 6, then precision, length and scale at 7 to 9.
			string name = reader.GetString(3);
			int columnType = reader.GetInt16(4);
			int unusedType = reader.GetInt16(5);
			string typeName = reader.GetString(6);
			int precision = ToInt32(reader.GetValue(7));
			int size = ToInt32(reader.GetValue(8));
			int scale = ToInt32(reader.GetValue(9));
			SQLServerDbType dbType;
			// ParseTypeName takes the type name by ref and may change it while resolving the
			// provider type from the name and size.
			SQLServerMetaDataCollection.ParseTypeName(out dbType, ref typeName, size);
			parameter.ParameterName = name;
			parameter.Direction = ToParameterDirection(columnType);
			parameter.SQLServerDbType = dbType;
			parameter.Size = size;
			// Precision and scale are narrowed to byte in an unchecked context, so a value above
			// 255 wraps instead of throwing.
			parameter.Precision = (byte)precision;
			parameter.Scale = (byte)scale;
		}
		private static void ApplyProcedureParameter(SQLServerParameter parameter, SQLServerDataReader reader)
		{
			SQLServerDbType dbType;
			// Reads the sp_procedure_params_rowset layout: name at 3, type at 5, size at 11,
			// precision at 12, scale at 13 and type name at 15.
			string name = reader.GetString(3);
			int columnType = reader.GetInt16(5);
			string typeName = reader.GetString(15);
			int size = ToInt32(reader.GetValue(11));
			int precision = ToInt32(reader.GetValue(12));
			int scale = ToInt32(reader.GetValue(13));
			SQLServerMetaDataCollection.ParseTypeName(out dbType, ref typeName, size);
			parameter.ParameterName = name;
			parameter.Direction = ToParameterDirection(columnType);
			parameter.SQLServerDbType = dbType;
			parameter.Size = size;
			parameter.Precision = (byte)precision;
			parameter.Scale = (byte)scale;
		}
		private static ParameterDirection ToParameterDirection(int columnType)
		{
			int type = columnType;
			switch (type)
			{
				// 1 maps to Input, 2 to InputOutput, and 4 or 5 to ReturnValue. Every other value,
				// including 3, falls back to Input.
				case 1:
					return ParameterDirection.Input;
				case 2:
					return ParameterDirection.InputOutput;
				case 4:
				case 5:
					return ParameterDirection.ReturnValue;
				default:
					return ParameterDirection.Input;
			}
		}
	}
}
