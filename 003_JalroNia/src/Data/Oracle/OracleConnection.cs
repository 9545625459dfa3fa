using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using System.Reflection;
using MiviTra.Common;

namespace JalroNia.Oracle 
{
    /// <summary>
    /// Represents a connection to an Oracle database.
    /// </summary>
	/// <overloads>
	/// Overloads of <see cref="OracleConnection"/> constructor are shown below.
	/// </overloads>
	/// <include file='XmlDocumentation.xml' 
	///		 path='XmlDocs/OracleConnection/ctor_1/*'/>
	/// <include file='XmlDocumentation.xml' 
	///		 path='XmlDocs/OracleConnection/ctor_2/*'/>
    public sealed class OracleConnection : System.Data.Common.DbConnection, ICloneable
	{
		internal const string RevisionTag = "$Revision:   1.97.2.0  $";

		static OracleConnection()
		{
			global::Database.Common.SecurityServiceLoader.AssemblyName = "JalroNia.OracleHelper";
			global::Database.Common.SecurityServiceLoader.PublicKeyToken = "bd608b1da7215e7a";
		}

		private int
			closeCount;			// # times closed

		private readonly OracleSessionFactory
			_factory;

		private OracleSession
			_connection;

		internal readonly int 
			instanceId;			// unique ID of this connection instance

		private static int 
			instanceCounter;			// stamp to uniquify ID of connection

		private OracleConnectionOptions
			_stringConnection;

		private bool
			wasOpened;

		private bool
			skipLicenseCheck;

		private bool
			statisticsEnabled;

		private OracleStatistics
			_statistics;

		private string
			currentUser;

		private string
			currentPassword;

		private int
			currentUserAffinityTimeout;


		/// <summary>
		/// Initializes a new instance of the OracleConnection class.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ctor_1/*'/>
		/// <seealso cref="OracleConnectionStringBuilder"/>
		/// <example>
		/// This example creates an <see cref="OracleConnection"/> and sets some of its properties.
		/// <code>
		/// OracleConnection conn = new OracleConnection());
		/// conn.ConnectionString = "Data Source=ORCL;User ID=scott;Password=tiger";
		/// conn.Open();
		/// Console.WriteLine("ServerVersion: {0}", conn.ServerVersion);
		/// </code>
		/// </example>
		public OracleConnection()
		{
			// Interlocked keeps the IDs distinct when connections are built on several threads at
			// once. The first instance gets 1.
			this.instanceId = System.Threading.Interlocked.Increment(ref instanceCounter);

			_factory = OracleSessionFactory.SingletonInstance;

			// Finalization is suppressed as soon as the object is built, so a connection that is
			// never closed or disposed stays checked out of its pool and is not returned by the
			// GC.
			System.GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Initializes a new instance of the OracleConnection class 
		/// with the specified <see cref="OracleConnection.ConnectionString"/>.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ctor_2/*'/>
		/// <param name="connectionString">The connection used to open the Oracle database. 
		/// See the <see cref="OracleConnection.ConnectionString"/> property for details.</param>
		/// <seealso cref="OracleConnectionStringBuilder"/>
		/// <example>
		/// This example creates an <see cref="OracleConnection"/> and sets some of its properties.
		/// <code>
		/// OracleConnection conn = new OracleConnection(
		///    "Data Source=ORCL;User ID=scott;Password=tiger");
		/// conn.Open();
		/// Console.WriteLine("ServerVersion: {0}", conn.ServerVersion);
		/// </code>
		/// </example>
		public OracleConnection(string connectionString) : this()
		{
			this.ConnectionString = connectionString;
		}
		

		/// <summary>
		/// Cloning shares the parsed settings object by reference. Everything else starts from
		/// defaults: the clone is closed, has no current user and has statistics off.
		/// </summary>
		internal OracleConnection(OracleConnection source) : this()
		{
			this._stringConnection = source._stringConnection;

			_factory = OracleSessionFactory.SingletonInstance;
		}
		

		/// <summary>
		/// Gets or sets the string used to open a database.
		/// </summary>
		/// <overloads>
		/// The ConnectionString property determines the database, host name, user, password, etc.
		/// When the connection is closed, the ConnectionString can be set or changed;
		/// the setter parses the string into its components and throws <see cref="OracleException"/>
		/// if an error is encountered.
		/// When the connection is open, the getter composes a string based on the current connection
		/// settings.  The string may contain more information than was in the original connection
		/// string.
		/// </overloads>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ConnectionString/*'/>
		public override string ConnectionString
		{
			get 
			{
				if (_stringConnection == null)
					return "";

				bool deep = false;

				// Once the connection has been opened, the getter asks for the "deep" form of the
				// string unless Persist Security Info is set. The flag is handed to
				// GetConnectionString, so callers may get a different string after Open than
				// before it.
				if (wasOpened && !_stringConnection.PersistSecurityInfo)
					deep = true;

				return _stringConnection.UsersConnectionString(deep);
			}
			set 
			{
				// Settings may only change while closed. A non-null _connection is the single
				// marker of the open state throughout this class.
				if (_connection != null)
					throw CEM.CreateOpenConnectionPropertySet("ConnectionString", ConnectionState.Open);

				// A null or empty string clears the settings, and Open then throws because no
				// connection string was set.
				if (CEM.IsNullOrEmptyString(value))
					_stringConnection = null;
				else
					_stringConnection = (OracleConnectionOptions)_factory.GetConnectionOptions(value);

				// Assigning a new string clears the opened flag, so the getter and CurrentPassword
				// go back to showing the settings as assigned until the next Open.
				wasOpened = false;
			}
		}


		/// <summary>
		/// Gets the Net protocol operation time-out setting 
		/// that was set in the ConnectionString.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ConnectionTimeout/*'/>
		public override int ConnectionTimeout
		{
			get 
			{
				// Without settings, 15 is reported, the DbConnection default in seconds.
				if (ConnectionOptions == null)
					return 15;
				return ConnectionOptions.ConnectionTimeout;
			}
		}


		/// <summary>
		/// Gets the name of the current database.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Database/*'/>
		public override string Database
		{
			get 
			{
				return String.Empty;
			}
		}


		/// <summary>
		/// Gets the version of the Oracle server to which the client is connected.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ServerVersion/*'/>
		public override string ServerVersion
		{
			get 
			{
				return this.Session.ServerVersion;
			}
		}


		/// <summary>
		/// Indicates the state of the OracleConnection during the most recent 
		/// network operation, if any, performed on the connection.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/State/*'/>
		public override ConnectionState State
		{
			get 
			{
				if (_connection != null) 
                {
					return ConnectionState.Open;
				}
				return ConnectionState.Closed;
			}
		}


		/// <summary>
		/// Gets the Net protocol port number for the Oracle database being accessed.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Port/*'/>
		public int Port
		{
			get 
			{
				if (_connection != null)
					return _connection.Port;

				// Without settings, the standard Oracle listener port 1521 is reported. While
				// open, the session's own port wins over the parsed settings.
				if (ConnectionOptions == null)
					return 1521;

				return ConnectionOptions.TempConnectDescriptor.Address.Port;
			}
		}


		/// <summary>
		/// Gets the Net protocol host name for the Oracle database being accessed.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Host/*'/>
		public string Host
		{
			get 
			{
				if (_connection != null)
					return _connection.Host;

				if (ConnectionOptions == null)
					return "localhost";

				return ConnectionOptions.TempConnectDescriptor.Address.Host;
			}
		}


		/// <summary>
		/// Gets the SID of the Oracle database being accessed.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/SID/*'/>
		public string SID
		{
			get 
			{
				if (_connection != null)
					return _connection.SID;

				if (ConnectionOptions == null)
					return string.Empty;

				return ConnectionOptions.TempConnectDescriptor.ConnectData.SID;
			}
		}


		/// <summary>
		/// Gets the service name of the Oracle database being accessed.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ServiceName/*'/>
		public string ServiceName
		{
			get 
			{
				if (_connection != null)
					return _connection.ServiceName;

				if (ConnectionOptions == null)
					return string.Empty;

				return ConnectionOptions.TempConnectDescriptor.ConnectData.ServiceName;
			}
		}


		/// <summary>
		/// Gets the path to, and name of, the active <b>tnsnames.ora</b> file.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/TNSNamesFile/*'/>
		public string TNSNamesFile
		{
			get 
			{
				// An empty tnsnames path in the settings counts as not set and falls back to the
				// default file lookup.
				if (ConnectionOptions == null || ConnectionOptions.TNSNamesFile.Length == 0)
					return TNS.TnsFile.GetTNSNamesPathFromRegistry();

				return ConnectionOptions.TNSNamesFile;
			}
		}


		public string ServerName
		{ 
			get { return DataSource; }
		}


		/// <summary>
		/// Gets the DataSource value from the connection options.
		/// </summary>
		public override string DataSource
		{
			get 
			{
				string dataSource = string.Empty;
				if (ConnectionOptions != null)
					dataSource = ConnectionOptions.DataSource;
				return dataSource;
			}
		}


		/// <summary>
		/// Gets the fetch array size, in bytes.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/FetchArraySize/*'/>
		public int FetchArraySize
		{
			get 
			{
				// 64000 is the fallback when no settings exist.
				int fetchArraySize = 64000;

				if (ConnectionOptions != null)
					fetchArraySize = ConnectionOptions.FetchArraySize;

				return fetchArraySize;
			}
		}


		/// <summary>
		/// Gets the name of the character set used by the database,
		/// as chosen when the database was created.
		/// </summary>
		/// <seealso cref="NationalCharacterSetName"/>
		public string DatabaseCharacterSetName
		{
			get
			{
				if (_connection == null)
					return string.Empty;

				return _connection.DatabaseCharacterSetName;
			}
		}


		/// <summary>
		/// Gets the name of the character set used by NCHAR columns in the database.
		/// </summary>
		/// <seealso cref="DatabaseCharacterSetName"/>
		public string NationalCharacterSetName
		{
			get
			{
				if (_connection == null)
					return string.Empty;

				return _connection.NationalCharacterSetName;
			}
		}

		/// <summary>
		/// True to enable caching of query descriptions; false to disable caching.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/CursorDescriptionCache/*'/>
		public bool CursorDescriptionCache
		{
			get 
			{
				bool cacheCursors = true;

				if (ConnectionOptions != null)
					cacheCursors = ConnectionOptions.CursorDescriptionCache;

				return cacheCursors;
			}
		}


		/// <summary>
		/// Gets or sets the <see cref="UserID"/> node of the ConnectionString 
		/// of the current user.
		/// </summary>
		/// <seealso cref="CurrentPassword"/>
		/// <seealso cref="CurrentUserAffinityTimeout"/>
		public string CurrentUser
		{
			get
			{
				if(currentUser == null)
					return string.Empty;
				return currentUser;
			}
			set
			{
				if (_connection != null)
					throw CEM.CreateOpenConnectionPropertySet("CurrentUser", ConnectionState.Open);

				currentUser = value;
			}
		}


		/// <summary>
		/// Gets or sets the <see cref="Password"/> node of the ConnectionString
		/// of the current user.
		/// </summary>
		/// <seealso cref="CurrentUser"/>
		/// <seealso cref="CurrentUserAffinityTimeout"/>
		public string CurrentPassword
		{
			get
			{
				if (currentPassword == null)
					return string.Empty;
				// After a successful Open the getter masks the password with a fixed string.
				// Internal code reads the real value through CurrentPasswordInternal.
				if(wasOpened)
					return "********";
				return currentPassword;
			}
			set
			{
				if (_connection != null)
					throw CEM.CreateOpenConnectionPropertySet("CurrentPassword", ConnectionState.Open);

				currentPassword = value;
			}
		}


		internal string CurrentPasswordInternal
		{
			get
			{
				if (currentPassword == null)
					return string.Empty;
				return currentPassword;
			}
		}
		

		/// <summary>
		/// Gets or sets the amount of time in seconds during which the 
		/// <see cref="CurrentUser"/> and <see cref="CurrentPassword"/>
		/// will be used if no other information is provided.
		/// </summary>
		/// <seealso cref="CurrentUser"/>
		/// <seealso cref="CurrentPassword"/>
		public int CurrentUserAffinityTimeout
		{
			get
			{
				return currentUserAffinityTimeout;
			}
			set
			{
				// Zero is allowed. Negative values throw, and the stored value is unchanged.
				if (value < 0) throw CEM.CreateArgumentOutOfRangeWithMessage("CurrentUserAffinityTimeout");
				currentUserAffinityTimeout = value;
			}
		}


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/BeginTransaction_1/*'/>
		public new OracleTransaction BeginTransaction()
		{
			return (OracleTransaction)base.BeginTransaction(System.Data.IsolationLevel.Unspecified);
		}
		

		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/BeginTransaction_2/*'/>
		/// <seealso href="tnstransactions.htm">Managing Transactions</seealso>
		public new OracleTransaction BeginTransaction(System.Data.IsolationLevel level)
		{
			return (OracleTransaction)base.BeginTransaction(level);
		}

		

		/// <summary>
		/// Creates and returns an <see cref="OracleCommand"/> object for the 
		/// current connection and sets its <see cref="OracleCommand.Connection"/>
		/// property.
		/// </summary>
		///<example>
		/// This example creates a connection, sets its ConnectionString, and 
		/// creates a command using the default constructor.
		/// <code>
		/// OracleConnection conn = new OracleConnection() {
		///     ConnectionString = "Data Source=ORCL;User ID=scott;Password=tiger" };
		/// conn.Open();
		/// OracleCommand cmd = conn.CreateCommand();
		/// cmd.CommandText = "SELECT * FROM Employees";
		/// </code>
		/// </example>
		public new OracleCommand CreateCommand()
		{
			OracleCommand command = new OracleCommand();

			command.Connection = this;

			return command;
		}


		/// <summary>
		/// Opens a database connection with the settings specified in the ConnectionString.
		/// </summary>
		/// <remarks>
		/// <para>This method applies the <see cref="ConnectionString"/> settings to the 
		/// database connection opened with the settings specified in the ConnectionString.
		/// You should call this method on an OracleConnection before using the object.</para>
		/// </remarks>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Open/*'/>
		/// <example>
		/// This example creates a connection, sets its ConnectionString, and opens
		/// the connection.
		/// <code>
		/// OracleConnection conn = new OracleConnection(
		///    "Data Source=ORCL;User ID=scott;Password=tiger");
		/// conn.Open();
		/// OracleCommand cmd = new OracleCommand("INSERT INTO Emp VALUES (100,'Smith')");
		/// </code>
		/// </example>
		/// <seealso cref="OpenWithNewPassword(string)"/>
		public override void Open()
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace != 0) {
                CommonTrace.checkTracing(_stringConnection);
                if (CommonTrace.EnableTrace > 0) {
                    logIndent7 = CommonTrace.writeEnter("Connection::Open", this);
                }
            }
			try
			{
				if (_stringConnection == null)
					throw CEM.CreateConnectionStringNotInitialized();
				if (_connection != null)
					throw CEM.CreateConnectionAlreadyOpen();

				// The license check runs only when no license is verified yet, the settings give
				// no license path, and no license info is already loaded.
				if (!MiviTra.License.LicenseManager.IsLicenseValidated() && _stringConnection.LicensePath.Equals(string.Empty) &&
                    MiviTra.License.LicenseManager.GetLicenseInfo() == null)
				{
					try
					{
						MiviTra.License.LicenseManager.VerifyLicense(Assembly.GetCallingAssembly());
					}
					catch (Exception e)
					{
						// A recoverable failure of the license check is swallowed here, and Open
						// goes on to the factory. Any other exception is rethrown.
						if (!global::Database.Common.ExceptionFactory.IsNotFatal(e))
							throw;
					}
				}
				// The factory checks the licence (unless this connection skips it), then hands back
				// a pooled or new session tied to this owner. State changes only after this call
				// succeeds, so a throw leaves the object closed with wasOpened unchanged.
				_connection = (OracleSession)_factory.GetSession(this, _stringConnection, skipLicenseCheck);
				// Statistics enabled while closed count on the session from now on.
				if (statisticsEnabled)
					_connection.Statistics = _statistics;
				wasOpened = true;
				// The StateChange event is raised only after _connection and wasOpened are set, so
				// handlers already see the open state.
				OnStateChange(CommonSession.StateChangeOpen);
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0) CommonTrace.writeExit("Connection::Open", this, null, logIndent7);
			}
		}


		/// <summary>
		/// Changes the password of the user (specified in the <B>User&nbsp;ID</B> keyword of the 
		/// ConnectionString) to the new value given in the parameter, using the password (given in 
		/// the <B>Password</B> keyword) as the old password, and opens the connection in one shot.
		/// The information about the new password is not cached anywhere, so this method must be called 
		/// every time the password is changed by someone else or changed by the same user to 
		/// different values.
		/// </summary>
		/// <remarks>
		/// <p>
		/// Note that this method may not be able to change the password successfully for
		/// certain authentication methods such as using an external password file or
		/// external authentication methods such as OS or Kerberos authentication.  Use
		/// database security to change passwords for such users.
		/// </p>
		/// <p>
		/// Refer to the <see cref="OracleException"/> class in the exceptions guide
		/// for a detailed list of errors documented by Oracle.
		/// </p>
		/// </remarks>
		/// <param name="newPassword">New password</param>
		/// <seealso cref="Open()"/>
		public void OpenWithNewPassword(string newPassword)
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace != 0) {
                CommonTrace.checkTracing(_stringConnection);
                if (CommonTrace.EnableTrace > 0) {
                    logIndent7 = CommonTrace.writeEnter("Connection::OpenWithNewPassword", this);
                }
            }
			try
			{
				if (_stringConnection == null)
					throw CEM.CreateConnectionStringNotInitialized();
				if (_connection != null)
					throw CEM.CreateConnectionAlreadyOpen();

				if (!MiviTra.License.LicenseManager.IsLicenseValidated() && _stringConnection.LicensePath.Equals(string.Empty) &&
                    MiviTra.License.LicenseManager.GetLicenseInfo() == null)
				{
					try
					{
						MiviTra.License.LicenseManager.VerifyLicense(Assembly.GetCallingAssembly());
					}
					catch (Exception e)
					{
						if (!global::Database.Common.ExceptionFactory.IsNotFatal(e))
							throw;
					}
				}
				// Rebuild the options from a fresh parse of the current string rather than
				// editing the shared parsed object, which the factory may have cached and handed
				// to other connections. The new password then goes only into this connection's
				// private copy, and is held nowhere else, so each password change needs its own
				// call to this method; the copy never pools its session.
				_stringConnection = new OracleConnectionOptions(_stringConnection.UsersConnectionString(false));
				_stringConnection.SetNewPassword(newPassword);

				_connection = (OracleSession)_factory.GetSession(this, _stringConnection, skipLicenseCheck);
				if (statisticsEnabled)
					_connection.Statistics = _statistics;
				wasOpened = true;
				OnStateChange(CommonSession.StateChangeOpen);
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0) CommonTrace.writeExit("Connection::OpenWithNewPassword", this, null, logIndent7);
			}
		}


   		/// <summary>
		/// Closes the connection to the database. This is the preferred method for closing any 
		/// open connection.
		/// </summary>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Close/*'/>
		public override void Close()
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0)
				logIndent7 = CommonTrace.writeEnter("Connection::Close", this);
			try
			{
                // Close on a closed connection does nothing: it raises no event and does not bump
                // closeCount.
                if (_connection != null) 
                {
                    // The session goes back to the factory before the field is cleared. If
                    // ReturnConnection throws, the object still counts as open.
                    _connection.Statistics = null;
                    _factory.ReleaseSession(_connection);
					_connection = null;

                    // closeCount is only ever increased. Other code can compare it before and
                    // after a call to tell whether the connection was closed in between.
                    System.Threading.Interlocked.Increment(ref closeCount);
                    OnStateChange(CommonSession.StateChangeClosed);
                }
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0)
					CommonTrace.writeExit("Connection::Close", this, null, logIndent7);
			}
		}

		/// <summary>
		/// Closes the connection to the database and destroys the connection to the 
		/// database, or closes the connection and returns it to the pool so it can be 
		/// used by another client, depending on the closure mode specified.
		/// </summary>
		/// <param name="behavior">
		/// Defines whether this physical database connection 
		/// is destroyed or returned to the pool.
		/// </param>
		public void Close(OracleCloseBehavior behavior)
		{
			// With DoNotPool, the session is marked for removal before the normal Close returns
			// it, so the factory gets a session flagged as not to be reused. On a closed
			// connection this flag is ignored.
			if (behavior == OracleCloseBehavior.DoNotPool && _connection != null)
			{
				_connection.IsDoomed = true;
			}

			Close();
		}


		/// <summary>
		/// Releases resources allocated for the connection, and 
		/// returns the resources to the pool if pooling is enabled.
		/// </summary>
		/// <remarks>
		/// This method calls Dispose, which in turn closes the connection
		/// and returns it to the pool.
		/// </remarks>
		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				// Disposing closes the connection and drops the settings. A disposed object then
				// needs a new ConnectionString before it can be opened again.
				this.Close();
				_stringConnection = null;
			}
			base.Dispose(disposing);
		}
	
		
		/// <summary>
		/// Not supported.  See remarks.
		/// </summary>
		/// <param name="databaseName"></param>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/ChangeDatabase/*'/>
		public override void ChangeDatabase(string databaseName)
		{
			throw CEM.CreateNotSupported();
		}


		/// <summary>
		/// Enlists in the specified transaction as a distributed transaction.
		/// </summary>
		/// <param name="transaction">A reference to an existing transaction.</param>
		public override void EnlistTransaction(Transaction transaction)
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0) logIndent7 = CommonTrace.writeEnter("Connection::EnlistTransaction", this);
			try
			{
				// Session throws when the connection is closed, so this and the other Session
				// users need an open connection.
				OracleSession conn = this.Session;
				// All work on a session happens under a lock on the session object itself, so the
				// transaction check and the enlist call form one atomic step.
				lock (conn) 
				{
					if (conn.HasEnlistedTransaction) 
					{
						// Enlisting again in the same transaction is a no-op. A different
						// transaction while one is active throws, and nothing is enlisted.
						if (transaction.Equals(conn.EnlistedTransaction))
						{
							return;
						}
						else
						{
							throw CEM.CreateTransactionPresent();
						}
					}

					conn.EnlistTransaction(transaction);
				}
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0) CommonTrace.writeExit("Connection::EnlistTransaction", this, null, logIndent7);
			}
		}


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/GetSchema_1/*'/>
		public override DataTable GetSchema()
		{
			return GetSchema(DbMetaDataCollectionNames.MetaDataCollections, null);
		}


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/GetSchema_2/*'/>
		public override DataTable GetSchema(string collectionName)
		{
			return GetSchema(collectionName, null);
		}


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/GetSchema_3/*'/>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0) {
				logIndent7 = CommonTrace.writeEnter("Connection::GetSchema", this, collectionName, restrictionValues);
            }
			DataTable dataTable = null;
			try
			{
				OracleSession conn = this.Session;
				lock(conn)
				{
					dataTable = conn.GetSchema(this, collectionName, restrictionValues);
				}
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0) {
				    CommonTrace.writeExit("Connection::GetSchema", this, dataTable, logIndent7);
				    CommonTrace.writeDataTable(dataTable);
			    }
			}
			return dataTable; 
		}


		object ICloneable.Clone() 
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0)
                logIndent7 = CommonTrace.writeEnter("Connection::Clone", this);
			OracleConnection connection = null;
			try
			{
				connection = new OracleConnection(this);
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0)
                    CommonTrace.writeExit("Connection::Clone", this, connection, logIndent7);
			}
			return connection;
		}


		/// <summary>
		/// Creates and returns a <see cref="OracleCommand"/> object associated 
		/// with the <see cref="OracleConnection"/>. 
		/// </summary>
		/// <returns>An <see cref="OracleCommand"/> object.</returns>
		protected override DbCommand CreateDbCommand()
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0)
                logIndent7 = CommonTrace.writeEnter("Connection::CreateCommand", this);
			OracleCommand dbCommand = null;
			try
			{
				dbCommand = new OracleCommand();
				dbCommand.Connection = this;
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0)
                    CommonTrace.writeExit("Connection::CreateCommand", this, dbCommand, logIndent7);
			}
			return dbCommand;
		}


		/// <summary>
		/// Starts a database transaction.
		/// </summary>
		/// <returns>An <see cref="OracleTransaction"/> object representing 
		/// the new transaction.</returns>
		protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
		{
            int logIndent7 = 0;
            if (CommonTrace.EnableTrace > 0)
                logIndent7 = CommonTrace.writeEnter("Connection::BeginTransaction", this);
			DbTransaction dbTransaction = null;
			try
			{
				OracleSession conn = this.Session;
				lock (conn) 
				{
					dbTransaction = conn.BeginTransaction(this, isolationLevel);
				}
			}
			finally
			{
                if (CommonTrace.EnableTrace > 0)
                    CommonTrace.writeExit("Connection::BeginTransaction", this, dbTransaction, logIndent7);
			}
			return dbTransaction;
		}


		/// <summary>
		/// Returns the <B>OracleFactory</B> instance.
		/// </summary>
		protected override DbProviderFactory DbProviderFactory
		{
			get { return OracleFactory.Instance; }
		}

		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/SetOEMLicenseInfo/*'/>
		public static void SetOEMLicenseInfo(string licFileName, string licFilePassword)
		{
			MiviTra.License.LicenseManager.SetOemLicenseInfo(licFileName, licFilePassword, 
				Assembly.GetCallingAssembly());
		}


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/GetAvailableNetServiceNames/*'/>
		public static string[] GetAvailableNetServiceNames(string tnsFileName)
		{
			return TNS.TnsFile.CreateNetServiceNameList(tnsFileName);
		}


		/// <summary>
		/// Gets or sets a value that enables or disables the gathering 
		/// of statistical information about sending SQL statements to the database.
		/// </summary>
		/// <remarks>
		/// <para>
		/// You can reset StatisticsEnabled, throughout the life of the OracleConnection instance, any 
		/// number of times. For example, if while using a connection you are only interested 
		/// in gathering statistics about only a specific set of statements, you can do the following:
		/// <code>
		/// connection.StatisticsEnabled = true;
		/// // Call required methods here
		/// connection.StatisticsEnabled = false;
		/// </code>
		/// </para>
		/// </remarks>
		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/StatisticsEnabled/*'/>
		/// <seealso cref="RetrieveStatistics"/>
		/// <seealso cref="ResetStatistics"/>
		public bool StatisticsEnabled
		{
			get
			{
				return statisticsEnabled;
			}
			set
			{
				// Setting the current value again does nothing. A real change pushes the counters
				// into the open session, or removes them, under the session lock.
				if (value != statisticsEnabled)
				{
					if (value)
					{
						// The counters object is kept across disable and enable cycles. Turning
						// statistics back on goes on adding to the old totals until
						// ResetStatistics is called.
						if (_statistics == null)
							_statistics = new OracleStatistics();

                        // While closed, only the flag changes. The counters are not attached to
                        // any later session by this setter.
                        if (_connection != null)
                        {
                            lock (_connection)
                            {
								_connection.Statistics = _statistics;
							}
						}
					}
					else
					{
						if (_connection != null)
						{
							lock(_connection)
							{
								_connection.Statistics = null;
							}
						}
					}

					statisticsEnabled = value;
				}
			}
		}


		/// <summary>
		/// Resets the various counters.
		/// </summary>
		/// <seealso cref="RetrieveStatistics"/>
		/// <seealso cref="StatisticsEnabled"/>
		public void ResetStatistics()
		{
			if (_statistics != null)
				_statistics.Reset();
		}


		/// <summary>
		/// Returns a snapshot of the active counters collected since the 
		/// <b>StatisticsEnabled</b> property was set to true or since the last call to 
		/// ResetStatistics.
		/// </summary>
		/// <seealso cref="ResetStatistics()"/>
		/// <seealso cref="StatisticsEnabled"/>
		public System.Collections.IDictionary RetrieveStatistics()
		{
			// With no counters yet, a fresh empty object is reported, so callers always get a
			// dictionary, never null.
			if (_statistics == null)
				return (new OracleStatistics()).GetStatistics();

			return _statistics.GetStatistics();
		}


		internal OracleStatistics Statistics
		{
			get
			{
				return _statistics;
			}
		}

		internal OracleTransaction Transaction
		{
			get { return Session.Transaction; }
		}


		internal void RaiseInfoMessage(OracleInfoMessageEventArgs args)
		{
			// Handlers are read once into a local, so a handler removed during the call does not
			// cause a null call.
			OracleInfoMessageEventHandler infoMessageEvent = (OracleInfoMessageEventHandler)Events[eventInfoMessage];
			if (infoMessageEvent != null)
			{
				infoMessageEvent(this, args);
			}
		}


		private static readonly object 
			eventInfoMessage = new object();


		/// <include file='XmlDocumentation.xml' 
		///		path='XmlDocs/OracleConnection/Event_InfoMessage/*'/>
		public event OracleInfoMessageEventHandler InfoMessage
		{
			add { Events.AddHandler(eventInfoMessage, value); }
			remove { Events.RemoveHandler(eventInfoMessage, value); }
		}


		/// <summary>
		/// Clears all pooled connections from all pools on the client.
		/// </summary>
		public static void ClearAllPools()
		{
			OracleSessionFactory.SingletonInstance.ClearAllPools();
		}


		/// <summary>
		/// Clears the pooled connections of the pool used by the specified connection.
		/// </summary>
		/// <param name="connection">The connection whose pool is cleared.</param>
		public static void ClearPool(OracleConnection connection)
		{
			// Clearing the pool of a connection that has no settings does nothing.
			OracleConnectionOptions opt = connection.ConnectionOptions;
			if (opt != null)
				OracleSessionFactory.SingletonInstance.ClearPool(opt);
		}


		internal int CloseCount
		{
			get
			{
				return closeCount;
			}
		}


		internal OracleConnectionOptions ConnectionOptions
		{
			get
			{
				return _stringConnection;
			}
		}


		internal OracleSession Session
		{
			get
			{
				// Every internal user of the session gets a bad-connection error here when the
				// connection is closed, instead of a null reference.
				if (_connection == null)
					throw CEM.CreateBadConnection();

					return _connection;
			}
		}


		internal void CleanupSession()
		{
			if (_connection != null)
			{
				lock (_connection)
				{
					_connection.Deactivate();
				}
			}
		}


		internal void DiscardBrokenSession(OracleException exception)
		{
			// Only SQLSTATE class "08" (connection exception) discards the session. Other errors
			// leave the connection open.
			if (exception.SQLState.StartsWith("08") && _connection != null) 
                {
				// The session is flagged for removal before being handed back, so the pool drops
				// it instead of reusing it.
				_connection.IsDoomed = true;
				try
				{
					_factory.ReleaseSession(_connection);
				}
				catch (Exception e)
				{
					// Errors from returning a broken session are only logged. The object must
					// still end up closed and the caller's original exception is what matters.
					CommonTrace.TraceExceptionWithoutRethrow(e);
				}
                // The cleanup matches Close: the field is cleared, closeCount rises and a closed
                // event is raised, so the user sees the same state as after Close.
                _connection = null;
                System.Threading.Interlocked.Increment(ref closeCount);
                OnStateChange(CommonSession.StateChangeClosed);
            }
		}


		internal bool TryRecoverSession(OracleException exception)
		{
			bool reconnected = false;

			// Reconnect is tried only for error number 3113 on an open session. For any other
			// error, or if the reconnect fails, the session is discarded, subject to the "08"
			// rule.
			if (exception.Number == 3113 && _connection != null)
				reconnected = _connection.Reconnect();

			if (!reconnected)
				DiscardBrokenSession(exception);

			return reconnected;
		}

		internal bool SkipLicCheck
		{
			set { skipLicenseCheck = value; }
		}

		internal CommonParameterMode ParameterMode
		{
			get
			{
				// Without settings, the default parameter mode is Default2.
				if (_stringConnection == null)
					return CommonParameterMode.ANSI;
				return _stringConnection.ParameterMode;
			}
		}


		/// <summary>
		/// The Oracle session ID for this connection.  The session ID can be used
		/// to correlate a connection to an internal Oracle session ID.
		/// </summary>
		public int SessionId
		{
			get
			{
				// Zero means closed. The ID comes from the live session, so it can differ after
				// every Open.
				return (_connection != null) ? _connection.GetHashCode() : 0;
			}
		}
	}
}
