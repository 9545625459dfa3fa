using System.IO;
using System.Threading;
using System.Xml;
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Database.Common;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace JalroNia.DB2
{
	#region DB2DataReader

	/// <summary>
	/// DB2DataReader provides a way of reading forward only streams of rowsfrom a DB2 database.
	/// This class cannot be inherited.
	/// </summary>
	public sealed partial class DB2DataReader : DbDataReader
	{
		#region Constants

		/// <summary>
		/// Revision of this file compared to all files of .NET Data Provider for DB2.
		/// </summary>
        internal const String RevisionTag = "$Revision:   1.51.1.1  $";

        #endregion

		#region Private data member

		/// <summary>
		/// Link back to the connection
		/// </summary>
		private DB2Connection conn;

		/// <summary>
		/// Session associated with the DataReader.
		/// </summary>
		private ConnectionSession session;

        /// <summary>
        /// True if the WeakReference cmd is a null WeakReference
        /// This indicates that the Command was null.
        /// </summary>
        private bool cmdIsNull;

        /// <summary>
        /// Weak link to the command that opened this DataReader.
        /// </summary>
        private WeakReference cmd = new WeakReference(null);

		/// <summary>
		/// Column info for the current result set
		/// </summary>
		internal Db2Parameter[] Columns;
		
		/// <summary>
		/// CommandBehavior for the DataReader.
		/// </summary>
		private CommandBehavior behavior;

		/// <summary>
		/// DataReader Id.
		/// </summary>
		internal readonly int ReaderId;

		/// <summary>
		/// Indicates the DataReader Id to generate next.
		/// </summary>
		private static int nextDataReaderId;

		/// <summary>
		/// SchemaTable computed from result set metadata.
		/// </summary>
		private DataTable schemaTable = null;

		/// <summary>
		/// Indicates whether the reader is positioned on a row.
		/// </summary>
		private bool hasRead;

		/// <summary>
		/// Indicates whether "Cancel" has been called for the associated command.
		/// </summary>
		private bool isUserRequestCancel;

		/// <summary>
		/// Number of rows read in current result set.
		/// </summary>
		private int numRowsRead;

		/// <summary>
		/// Number of rows affected by INSERT, UPDATE or DELETE statement.
		/// </summary>
		private int recordsAffected = -1;

		/// <summary>
		/// Connection ID.
		/// </summary>
		private int connId_ = -1;

		/// <summary>
		/// Current result set.
		/// </summary>
		internal DrdaResultSet ResultSet;

		/// <summary>
		/// All result sets of the command.
		/// </summary>
		internal DrdaResultSet[] ResultSets;

        // hasRowsRead is -1 until the first row has been looked for, then 1 if a row was found and 0 otherwise.
        // intialRead is true when HasRows has already fetched the first row, so the next Read() returns it.
        private int hasRowsRead = -1;
		/// <summary>
		/// Set by HasRows after it fetches the first row itself; the next Read() consumes the flag
		/// and returns that cached row instead of fetching again, so HasRows never skips a row.
		/// </summary>
		private bool intialRead;
		internal int ExpectedResultIndex;
		internal int ResultSetIndex;
		private Dictionary<String, int> ordinalMap;

		/// <summary>
		/// Creates a DataReader over the given result set.
		/// </summary>
		internal DB2DataReader(DrdaResultSet resultSet, DB2Connection connection, DB2Command command, CommandBehavior behavior)
		{
			// Interlocked keeps ids unique when readers are created on several threads at once;
			// the first reader gets 1.
			this.ReaderId = Interlocked.Increment(ref nextDataReaderId);
			this.behavior = behavior;
			conn = connection;
			this.connId_ = connection.connId_;
			session = connection.Session;
			// The session tracks its open readers, so the reader is registered before any result
			// set state is read.
			session.TrackReader(this);
			this.ResultSet = resultSet;
			if (this.ResultSet != null)
			{
				this.Columns = this.ResultSet.Columns;
			}
			else
			{
				this.Columns = null;
			}
			if (this.ResultSet != null)
			{
				this.recordsAffected = ((ReplyProcessor)this.ResultSet).CurrentIndex;
			}
			// The command keeps a strong link to its open reader, and the reader keeps only a weak
			// link back to the command.
			command.OpenReader = this;
			Command = command;
		}

		/// <summary>
		/// Close DataReader: its queries are closed on the server (with a commit when the
		/// connection has no transaction, as the older doClose), the command no longer holds it,
		/// and with CommandBehavior.CloseConnection the connection is closed as well.
		/// </summary>
		public override void Close()
		{
			if (this.IsClosed)
			{
				return;
			}
			DB2Connection connection = conn;
			Monitor.Enter(session);
			try
			{
				CloseResultSets(true);
			}
			finally
			{
				Monitor.Exit(session);
			}
			DB2Command command = Command;
			if (command != null && command.OpenReader == this)
			{
				command.OpenReader = null;
			}
			// The session no longer counts it as open (when the pool closes its readers, the pool
			// lets go of them itself).
			if (!session.IsClosingReaders())
			{
				session.UntrackReader(this);
			}
			conn = null;
			if ((behavior & CommandBehavior.CloseConnection) == CommandBehavior.CloseConnection)
			{
				connection.Close();
			}
		}

		/// <summary>
		/// Checks that the reader and its connection are still open.
		/// </summary>
		private void CheckDataReader()
		{
			// The connection id changes when the connection is reset or reopened; a stale id means
			// this reader belongs to an earlier session, so the connection is closed before
			// IsClosed reports the reader as closed.
			if( conn != null && connId_ != conn.connId_ )
			{
				// Connection is going to dropped, cleanup connection resource.
				conn.Close();
			}

			if( this.IsClosed )
			{
				throw ExceptionFactory.CreateDataReaderClosed(null);
			}
		
			if( conn==null || conn.State != ConnectionState.Open )
			{
				throw ExceptionFactory.CreateBadConnection();
			}
		}

		/// <summary>
		/// Create schema table
		/// </summary>
		/// <param name="schemaTable"></param>
		private void RowSchemaTable( DataTable schemaTable )
		{
			CheckDataReader();
			if( Columns == null || Columns.Length==0 )
			{ 
				throw ExceptionFactory.CreateDataReaderNoData();
			}

			schemaTable.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
			schemaTable.Columns.Add(SchemaTableOptionalColumn.IsHidden, typeof(bool));
			schemaTable.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));

			
			int fieldcount = Columns.Length;
			for ( int i = 0; i < fieldcount; i++ )
			{
				DataRow schemaRow = schemaTable.NewRow();

				Db2Parameter colinfo = Columns[i];
				
				schemaRow[ SchemaTableColumn.AllowDBNull ]        = colinfo.IsInput;
				schemaRow[ SchemaTableColumn.ColumnName ]         = colinfo.ParameterName;
				schemaRow[ SchemaTableColumn.ColumnOrdinal ]      = i;

				schemaRow[SchemaTableColumn.ColumnSize]		  = colinfo.Size;
				if( CodecUtil.IsNumericType( colinfo.DbType ) ||
					CodecUtil.IsPrecisionType( colinfo.DbType ) )
				{
					schemaRow[SchemaTableColumn.NumericPrecision] = colinfo.Precision;
					schemaRow[SchemaTableColumn.NumericScale]     = colinfo.Scale;
				}
				else
				{
					schemaRow[SchemaTableColumn.NumericPrecision] = 0;
					schemaRow[SchemaTableColumn.NumericScale]     = 0;
				}
				schemaRow[SchemaTableColumn.DataType]			  = colinfo.ValueType;
				schemaRow[SchemaTableColumn.ProviderType]		  = (int)colinfo.DbType;
				schemaRow[SchemaTableColumn.IsLong]				  = colinfo.IsReturn;

				// IsAliased is not supported; it is always DBNull.
				schemaRow[SchemaTableColumn.IsAliased] = DBNull.Value;
				SetField( schemaRow, SchemaTableColumn.IsExpression, colinfo.OutputMode );
				// IsKey is filled only under CommandBehavior.KeyInfo; otherwise the NULL flag
				// leaves the cell unset, so it stays DBNull.
				if((behavior & CommandBehavior.KeyInfo) == CommandBehavior.KeyInfo)
				{
					SetField( schemaRow, SchemaTableColumn.IsKey, colinfo.InputMode );

				} else {
					// The other parts of the schema table is always populated.
					// But this particular column is populated only when KeyInfo is specified. 

					SetField( schemaRow, SchemaTableColumn.IsKey,  MiviTra.Common.CommonTertiary.NULL  );
				}

				//SchemaTableTable.IsRowVersion will never be supported
				SetField( schemaRow, SchemaTableColumn.IsUnique, colinfo.NullMode );
				schemaRow[SchemaTableColumn.BaseColumnName]       = colinfo.SourceName == null?DBNull.Value:(object)colinfo.SourceName;
				schemaRow[SchemaTableColumn.BaseSchemaName]       = colinfo.ColumnName == null?DBNull.Value:(object)colinfo.ColumnName;
				schemaRow[SchemaTableColumn.BaseTableName]		  = colinfo.TypeName == null?DBNull.Value:(object)colinfo.TypeName;
				schemaRow[SchemaTableOptionalColumn.IsAutoIncrement]         = colinfo.IsNullable;
				schemaRow[SchemaTableOptionalColumn.IsHidden]  = colinfo.IsOutput;
				SetField( schemaRow, SchemaTableOptionalColumn.IsReadOnly,  colinfo.ReturnMode );
				// CharacterSetName is set only for columns with an encoding, so for columns
				// without one the cell stays as created by CreateSchemaTable.
				if( colinfo.Encoding != null )
					schemaRow["CharacterSetName"] = colinfo.Encoding.WebName;

				schemaTable.Rows.Add( schemaRow );
				// AcceptChanges is called once per row, so the returned table has no pending added
				// rows.
				schemaTable.AcceptChanges();
			}
		}

		/// <summary>
		/// Check user's set behavior
		/// </summary>
		/// <param name="behavior"></param>
		/// <returns></returns>
		private bool IsCommandBehavior(CommandBehavior behavior)
		{
			// True only when every bit of the given flags is set in this reader's behavior; for
			// example SingleResult|KeyInfo needs both bits.
			return (behavior == (behavior & (this.behavior)));
		}

		/// <summary>
		/// Set value according to trilean flag
		/// </summary>
		/// <param name="schemaRow">Schema table DataRow</param>
		/// <param name="columnName">DataColumn name</param>
		/// <param name="flag">trilean flag</param>
		private static void SetField(DataRow schemaRow, string columnName, MiviTra.Common.CommonTertiary flag)
		{
			// The default flag value means unknown, and the cell is then left as DBNull; only TRUE
			// gives true, and any other set value gives false.
			if( flag != default(MiviTra.Common.CommonTertiary) ) 
				schemaRow[columnName] = ( flag == MiviTra.Common.CommonTertiary.TRUE) ? true:false;
		}

		#endregion

		#region internal methods and properties

		/// <summary>
		/// Moves to the command's next result (as the older doNextResult): the current one is
		/// closed on the server and the next of ResultSets becomes current; past the last, or with
		/// a single result, there is none.
		/// </summary>
		private void ExecuteNextQuery()
		{
			if (ResultSet != null)
			{
				ResultSet.CloseReader(false);
			}
			ResultSet = null;
			ResultSetIndex++;
			if (ResultSets != null && ResultSetIndex <= ResultSets.Length)
			{
				ResultSet = ResultSets[ResultSetIndex - 1];
			}
		}

		/// <summary>
		/// send Reader close to server
		/// </summary>
		internal void CloseResultSets(bool promote)
		{
			if (ResultSets != null)
			{
				for ( int i = 0; i < ResultSets.Length; i++ )
				{
					if (ResultSets[i] != null)
					{
						// Result sets before ResultSetIndex - 1 have already been consumed, so
						// only the current and later ones are closed on the server; every entry is
						// still released.
						if (i >= this.ResultSetIndex - 1)
							ResultSets[i].CloseReader(promote);
                        // The current result set is usually one entry of ResultSets; clearing it
                        // here stops the block below from closing and releasing it a second time.
                        if (this.ResultSet == ResultSets[i])
                            this.ResultSet = null;
						DrdaResultSet.ReleaseDrdaResult(ResultSets[i]);
						ResultSets[i] = null;
					}
				}
				ResultSets = null;
			}

			if (ResultSet != null)
			{
                ResultSet.CloseReader(promote);
				DrdaResultSet.ReleaseDrdaResult(ResultSet);
				ResultSet = null;
			}

			// Promotion of the session is only done when the caller asked for it and the session
			// is both promotable and read-only.
			if (promote && session.Promote && session.IsReadOnlyPromote)
			{
				session.SetPromote();
			}
			// Resetting the index means a later CloseResultSets call closes every result set it is
			// given.
			ResultSetIndex = 0;
		}

		/// <summary>
		/// Return session.
		/// </summary>
		internal ConnectionSession Session
		{
			get 
			{
				return this.session;
			}
		}

		/// <summary>
		/// Get/Set command
		/// Note: The getter is not exposed externally
		/// </summary>
        internal DB2Command Command
        {
            get
            {
                if (cmdIsNull)
                    return null;
                return (DB2Command)this.cmd.Target;
            }
            set
            {
                // A null command is kept as a flag and the old Target is left in place; the getter
                // checks the flag first so it never returns that old command.
                if (value == null)
                {
                    cmdIsNull = true;
                }
                else
                {
                    cmdIsNull = false;
                    this.cmd.Target = value;
                }
            }
        }

		/// <summary>
		/// Indicates whether "Cancel" has been called for the associated command/stmt,
		/// since the last "OPNQRY".
		/// </summary>
		internal bool UserRequestCancel
		{
			get
			{
				return isUserRequestCancel;
			}
			set 
			{
				isUserRequestCancel = value;
			}
		}
        #endregion
        #region DataReader Public

        /// <summary>
        /// Gets the nesting depth of the current row.
        /// </summary>
        public override int Depth
        {
            get
            {
                CheckDataReader();
                return 0;
            }
        }

        /// <summary>
        /// Gets the number of columns in the current row.
        /// </summary>
        public override int FieldCount
        {
            get
            {
                CheckDataReader();
                return Columns == null ? 0 : Columns.Length;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data reader contains one or more rows.
        /// </summary>
        public override bool HasRows
        {
            get
            {
                int traceScopeId = 0;
                if (TraceLogger.Level > 0)
                {
                    traceScopeId = TraceLogger.TraceEnter("DataReader::HasRows", this);
                }

                try
                {
                    CheckDataReader();
                    // The first-row check runs only once per result set; NextResult resets
                    // hasRowsRead to -1 so the next result set is probed again.
                    if (hasRowsRead == -1)
                    {
                        // Probing for rows moves the reader onto the first row; intialRead tells
                        // the next Read() to hand back this row rather than advance.
                        hasRowsRead = (Read() ? 1 : 0);
                        intialRead = true;
                    }

                    return hasRowsRead == 1;
                }
                finally
                {
                    if (traceScopeId != 0)
                    {
                        TraceLogger.TraceExit("DataReader::HasRows", this, hasRowsRead == 1, traceScopeId);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data reader is closed.
        /// </summary>
        public override bool IsClosed
        {
            get
            {
                // The reader counts as open only while its connection still carries the id taken
                // at construction; a null connection or any change of id means closed.
                if (conn != null && connId_ == conn.connId_)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the number of rows changed, inserted, or deleted by execution of the SQL statement.
        /// </summary>
        public override int RecordsAffected
        {
            get { return this.recordsAffected; }
        }

        /// <summary>
        /// Gets the value of the specified column.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override object this[int i]
        {
            get { return GetValue(i); }
        }

        /// <summary>
        /// Gets the value of the column with the specified name.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <returns>Column value</returns>
        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        /// <summary>
        /// Gets the value of the specified column as a Boolean.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override bool GetBoolean(int i)
        {
            bool returnValue = false;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetBoolean", this, i);
            }

            try
            {
                // Before any row is read, a closed reader or broken connection is reported first;
                // otherwise the error is NoData.
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                // No column type maps to Boolean, so on a row this always throws InvalidCast.
                throw ExceptionFactory.CreateInvalidCast();
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetBoolean", this, returnValue, traceScopeId);
                }
            }
        }

        /// <summary>
        /// Gets the value of the specified column as a byte.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override byte GetByte(int i)
        {
            byte returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetByte", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                // No column type maps to Byte, so on a row this always throws InvalidCast; use
                // GetBytes for binary columns.
                throw ExceptionFactory.CreateInvalidCast();
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetByte", this, returnValue, traceScopeId);
                }
            }
        }

        /// <summary>
        /// Gets the value of the specified column as a long.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <param name="fieldOffset">Index within field from where the read operation begins</param>
        /// <param name="buffer">Byte[] array that is to be populated with the specified column data</param>
        /// <param name="bufferoffset">Index from where the write operation begins in the target byte[] array</param>
        /// <param name="length">Maximum length to copy</param>
        /// <returns>Number of raw bytes retrieved</returns>
        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            long returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetBytes", this, i, fieldOffset, buffer, bufferoffset, length);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                else if (length < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("length");
                }
                else if (fieldOffset < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("fieldOffset");
                }
                else if (bufferoffset < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("bufferOffset");
                }
                else if (buffer != null && buffer.Length > 0 && buffer.Length <= bufferoffset)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("bufferOffset");
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Blob:
                    case DB2DbType.DataLink:
                    case DB2DbType.LongVarBinary:
                    case DB2DbType.Binary:
                    case DB2DbType.VarBinary:
                    case DB2DbType.RowID:
                    case DB2DbType.Xml:
                        returnValue = ResultSet.GetBytes(columnInfo, fieldOffset, buffer, bufferoffset, length);
                        break;
                    default:
                        throw ExceptionFactory.CreateInvalidCast();
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetBytes", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a char.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override char GetChar(int i)
        {
            char returnValue = '\0';
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetChar", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                // No column type maps to a single char, so on a row this always throws
                // InvalidCast; use GetChars or GetString.
                throw ExceptionFactory.CreateInvalidCast();
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetChar", this, returnValue, traceScopeId);
                }
            }
        }

        /// <summary>
        /// Reads a stream of characters from the current row into a buffer.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <param name="fieldoffset">Index within the row from where the read operation begins</param>
        /// <param name="buffer">Character array where the data is copied to</param>
        /// <param name="bufferoffset">Point in the character array where the data is inserted</param>
        /// <param name="length">Maximum length to copy</param>
        /// <returns>The actual number of characters read</returns>
        public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            long returnValue = 0;

            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetChars", this, i, fieldoffset, buffer, bufferoffset, length);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                else if (length < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("length");
                }
                else if (fieldoffset < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("fieldOffset");
                }
                else if (bufferoffset < 0)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("bufferOffset");
                }
                else if (buffer != null && buffer.Length > 0 && buffer.Length <= bufferoffset)
                {
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("bufferOffset");
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Binary:
                    case DB2DbType.VarBinary:
                    case DB2DbType.LongVarBinary:
                        // Binary columns are read as characters only when the column carries an
                        // encoding.
                        if (columnInfo.Encoding == null)
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                        returnValue = ResultSet.GetChars(columnInfo, fieldoffset, buffer, bufferoffset, length);
                        break;
                    case DB2DbType.Char:
                    case DB2DbType.VarChar:
                    case DB2DbType.LongVarChar:
                    case DB2DbType.Graphic:
                    case DB2DbType.VarGraphic:
                    case DB2DbType.LongVarGraphic:
                    case DB2DbType.Clob:
                    case DB2DbType.DbClob:
                    case DB2DbType.Xml:
                        returnValue = ResultSet.GetChars(columnInfo, fieldoffset, buffer, bufferoffset, length);
                        break;
                    default:
                        throw ExceptionFactory.CreateInvalidCast();
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetChars", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a string representing the data type of the specified column.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column data type</returns>
        public override string GetDataTypeName(int i)
        {
            CheckDataReader();
            if (Columns == null)
            {
                throw ExceptionFactory.CreateDataReaderClosed(null);
            }
            return Columns[i].Comment;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.DateTime object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override DateTime GetDateTime(int i)
        {
            DateTime returnValue = DateTime.MinValue;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetDateTime", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Date:
                    case DB2DbType.Timestamp:
                        {
                            returnValue = ResultSet.GetDateTime(columnInfo);
                            break;
                        }
                    case DB2DbType.Time:
                        {
                            // TIME has no date part, so today's local date is added to it; for
                            // example 13:45:00 read on 2 March gives 2 March 13:45:00.
                            TimeSpan timeSpan = ResultSet.GetTimeSpan(columnInfo);
                            DateTime currentTime = DateTime.Now;
                            returnValue = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day).Add(timeSpan);
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetDateTime", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.Decimal object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override decimal GetDecimal(int i)
        {
            decimal returnValue = new decimal(0);
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetDecimal", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Decimal:
                        {
                            returnValue = ResultSet.GetDecimal(columnInfo);
                            break;
                        }
                    case DB2DbType.DecimalFloat:
                        {
                            returnValue = ResultSet.GetDecimalFloat(columnInfo);
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetDecimal", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a double-precision floating point number.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override double GetDouble(int i)
        {
            double returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetDouble", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Double:
                        {
                            returnValue = columnInfo.Binder.Double;
                            break;
                        }
                    case DB2DbType.DecimalFloat:
                        {
                            returnValue = ResultSet.GetDouble(columnInfo);
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetDouble", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns an enumerator that can be used to iterate through the rows in the data reader.
        /// </summary>
        /// <returns>GetEnumerator</returns>
        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this, CommandBehavior.CloseConnection == (CommandBehavior.CloseConnection & this.behavior));
        }

        /// <summary>
        /// Gets the System.Type that is the data type of the object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column data type</returns>
        public override System.Type GetFieldType(int i)
        {
            CheckDataReader();
            if (Columns == null)
            {
                throw ExceptionFactory.CreateDataReaderClosed(null);
            }
            return Columns[i].ValueType;
        }

        /// <summary>
        /// Gets the value of the specified column as a single-precision floating point number.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override float GetFloat(int i)
        {
            float returnValue = 0f;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetFloat", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Real:
                        {
                            returnValue = columnInfo.Binder.Float;
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetFloat", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a globally-unique identifier (GUID).
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override Guid GetGuid(int i)
        {
            Guid returnValue = System.Guid.Empty;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetGuid", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Binary:
                    case DB2DbType.VarBinary:
                    case DB2DbType.LongVarBinary:
                    case DB2DbType.Blob:
                    case DB2DbType.DataLink:
                    case DB2DbType.RowID:
                        {
                            // The first call with a null buffer and zero length returns only the
                            // value's byte length, which sizes the array for the second call.
                            long lbytes = ResultSet.GetBytes(columnInfo, 0, null, 0, 0);
                            byte[] bytes = new byte[lbytes];
                            ResultSet.GetBytes(columnInfo, 0, bytes, 0, (Int32)lbytes);
                            // new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException
                            // for any other length.
                            returnValue = new Guid(bytes);
                            break;
                        }
                    case DB2DbType.Char:
                    case DB2DbType.VarChar:
                    case DB2DbType.Clob:
                    case DB2DbType.LongVarChar:
                    case DB2DbType.Graphic:
                    case DB2DbType.VarGraphic:
                    case DB2DbType.LongVarGraphic:
                    case DB2DbType.DbClob:
                        {
                            // The string must be in a format System.Guid accepts, or a
                            // FormatException is thrown.
                            returnValue = new System.Guid(ResultSet.GetString(columnInfo));
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetGuid", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.Int16 object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override short GetInt16(int i)
        {
            short returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetInt16", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.SmallInt:
                        {
                            returnValue = columnInfo.Binder.Short;
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetInt16", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.Int32 object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override int GetInt32(int i)
        {
            int returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetInt32", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Integer:
                        {
                            returnValue = columnInfo.Binder.Int;
                            break;
                        }
                    case DB2DbType.SmallInt:
                        {
                            // SmallInt widens to Int32 without loss; GetInt64 widens Integer and
                            // SmallInt the same way.
                            returnValue = columnInfo.Binder.Short;
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetInt32", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.Int64 object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override long GetInt64(int i)
        {
            long returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetInt64", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.BigInt:
                        {
                            returnValue = columnInfo.Binder.Long;
                            break;
                        }
                    case DB2DbType.Integer:
                        {
                            returnValue = columnInfo.Binder.Int;
                            break;
                        }
                    case DB2DbType.SmallInt:
                        {
                            returnValue = columnInfo.Binder.Short;
                            break;
                        }
                    default:
                        {
                            throw ExceptionFactory.CreateInvalidCast();
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetInt64", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the name of the specified column.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column name</returns>
        public override string GetName(int i)
        {
            string returnValue = null;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetName", this, i);
            }

            try
            {
                CheckDataReader();
                if (Columns == null || Columns.Length == 0)
                {
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                returnValue = Columns[i].ParameterName;
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetName", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the column ordinal given the name of the column.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <returns>Column index</returns>
        public override int GetOrdinal(string name)
        {
            CheckDataReader();
            if (Columns == null || Columns.Length == 0)
            {
                throw ExceptionFactory.CreateDataReaderNoData();
            }

            int returnValue = -1;
            if (name != null)
            {
                if (ordinalMap == null)
                {
                    ordinalMap = new Dictionary<string, int>();
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        string currName = Columns[i].ParameterName;
                        // With duplicate column names only the first ordinal goes into the map, so
                        // a lookup returns the leftmost column.
                        if (!ordinalMap.ContainsKey(currName))
                        {
                            ordinalMap.Add(currName, i);
                        }
                    }
                }

                {
                    if (!ordinalMap.TryGetValue(name, out returnValue))
                    {
                        // Exact names miss the map, so a case-insensitive search is tried next,
                        // then one that also ignores kana type and width for double-byte names.
                        returnValue = Db2Parameter.IndexOf(this.Columns, name, System.Globalization.CompareOptions.IgnoreCase);
                        if (returnValue == -1)
                        {
                            returnValue = Db2Parameter.IndexOf(this.Columns, name, System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreKanaType | System.Globalization.CompareOptions.IgnoreWidth); // For DBCS
                        }
                        if (returnValue != -1)
                        {
                            // Each name found by the fallback search is cached, so later lookups
                            // for the same spelling skip the scan.
                            ordinalMap.Add(name, returnValue);
                        }
                    }
                }
            }
            if (returnValue == -1)
            {
                // A null name or a name matching no column throws IndexOutOfRange.
                throw ExceptionFactory.CreateColumnIndexOutOfRange();
            }
            return returnValue;
        }

        /// <summary>
        /// Create a System.Data.DataTable that describes the column metadata of the System.Data.DB2Client.DB2DataReader.
        /// </summary>
        /// <returns>SchemaTable</returns>
        public override DataTable GetSchemaTable()
        {
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetSchemaTable", this);
            }

            try
            {
                // only get Schematable when asked.
                if (schemaTable == null)
                {
                    CheckDataReader();						// Don't try to get schema table after user closes the data reader.

                    int fieldCount = this.FieldCount;
                    if (fieldCount > 0)
                    {
                        DataTable table = DataUtilities.CreateSchemaTable(fieldCount);
                        RowSchemaTable(table);
                        this.schemaTable = table;
                    }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetSchemaTable", this, schemaTable, traceScopeId);
                    TraceLogger.Dump(schemaTable);
                }
            }
            return schemaTable;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.String object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override string GetString(int i)
        {
            string returnValue = String.Empty;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetString", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                if (columnInfo.IsResolved)
                {
                    throw ExceptionFactory.CreateInvalidCast();
                }
                switch (columnInfo.DbType)
                {
                    case DB2DbType.Char:
                    case DB2DbType.VarChar:
                    case DB2DbType.LongVarChar:
                    case DB2DbType.Graphic:
                    case DB2DbType.VarGraphic:
                    case DB2DbType.LongVarGraphic:
                    case DB2DbType.Clob:
                    case DB2DbType.DbClob:
                    case DB2DbType.Xml:
                        {
                            returnValue = ResultSet.GetString(columnInfo);
                            break;
                        }
                    case DB2DbType.DecimalFloat:
                        {
                            returnValue = ResultSet.GetString2(columnInfo);
                            break;
                        }
                    default:
                        {
                            Object value = ResultSet.GetValue(columnInfo);
                            // value.GetType() throws NullReferenceException if GetValue returns
                            // null.
                            Type valueType = value.GetType();
                            if (valueType == typeof(Byte[]))
                            {
                                byte[] tempBytes = ((byte[])(value));
                                // Binary values are shown as 0x followed by hex, for example bytes
                                // 0A FF give "0x0AFF".
                                returnValue = "0x" + DataUtilities.ToHex(tempBytes, tempBytes.Length);
                            }
                            else
                            {
                                returnValue = value.ToString();
                            } break;
                        }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetString", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as a System.Object object.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column value</returns>
        public override object GetValue(int i)
        {
            object returnValue = null;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetValue", this, i);
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                Db2Parameter columnInfo = this.Columns[i];
                returnValue = ResultSet.GetValue(columnInfo);
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetValue", this, returnValue, traceScopeId);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all attribute columns in the collection for the current row.
        /// </summary>
        /// <param name="values">Array to be populated with column values</param>
        /// <returns>Array size</returns>
        public override int GetValues(object[] values)
        {
            int returnValue = 0;
            int traceScopeId = 0;
            if (TraceLogger.Level > 0)
            {
                traceScopeId = TraceLogger.TraceEnter("DataReader::GetValues", this, "ArraySize = " + (values == null ? 0 : values.Length));
            }

            try
            {
                if (!hasRead)
                {
                    CheckDataReader();
                    throw ExceptionFactory.CreateDataReaderNoData();
                }
                if (values == null)
                {
                    throw ExceptionFactory.CreateArgumentNull();
                }
                // Copies no more than the smaller of the array length and the column count; extra
                // array slots are left untouched.
                returnValue = Math.Min(values.Length, Columns.Length);
                for (int i = 0; i < returnValue; i++)
                {
                    values[i] = ResultSet.GetValue(Columns[i]);
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::GetValues", this, returnValue, traceScopeId, values);
                }
            }

            return returnValue;
        }
		#endregion
		#region XML specific methods

		/// <summary>
		/// Load content into XmlReader
		/// </summary>
		/// <param name="index"></param>
		/// <param name="settings"></param>
		/// <param name="inputContext"></param>
		/// <returns></returns>
		internal XmlReader CreateXmlReader(int index, XmlReaderSettings settings, XmlParserContext inputContext)
		{
			if (!hasRead)
			{
				CheckDataReader();
				throw ExceptionFactory.CreateDataReaderNoData();
			}
			Db2Parameter columnInfo = this.Columns[index];
			if (columnInfo.IsResolved)
			{
				throw ExceptionFactory.CreateInvalidCast();
			}
			if (columnInfo.DbType != DB2DbType.Xml)
			{
				throw ExceptionFactory.CreateInvalidCast();
			}
			// Size probe with a null buffer, then a full read; the cast to int means values over
			// int.MaxValue bytes cannot be loaded.
			long length = this.ResultSet.GetBytes(columnInfo, 0, null, 0, 0);
			byte[] buffer = new byte[(int)length];
			this.ResultSet.GetBytes(columnInfo, 0, buffer, 0, buffer.Length);
			Stream stream = new MemoryStream(buffer);
			return XmlReader.Create(stream, settings, inputContext);
		}

		/// <summary>
		/// Gets the value of the specified column as an System.Xml.XmlReader.
		/// </summary>
		/// <param name="i">Column index</param>
		/// <returns>Column value</returns>
		public XmlReader GetXmlReader(int i)
		{
			XmlReader returnValue = null;
			int traceScopeId = 0;
			if (TraceLogger.Level > 0)
			{
				traceScopeId = TraceLogger.TraceEnter("DataReader::GetXmlReader", this, i);
			}
			try
			{
				returnValue = CreateXmlReader(i, null, null);
			}
			finally
			{
				if (traceScopeId != 0)
				{
					TraceLogger.TraceExit("DataReader::GetXmlReader", this, returnValue, traceScopeId);
				}
			}
			return returnValue;
		}

        /// <summary>
        /// Gets the value of the specified column as an System.Xml.XmlReader.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <param name="settings">configuration parameters for the Xml Reader created</param>
        /// <returns>Column value</returns>
        public XmlReader GetXmlReader(int i, XmlReaderSettings settings)
        {
			XmlReader returnValue = null;
			int traceScopeId = 0;
			if (TraceLogger.Level > 0)
			{
				traceScopeId = TraceLogger.TraceEnter("DataReader::GetXmlReader", this, i, settings);
			}

			try
			{
                returnValue = CreateXmlReader(i, settings, null);
			}
			finally
			{
				if (traceScopeId != 0)
				{
					TraceLogger.TraceExit("DataReader::GetXmlReader", this, returnValue, traceScopeId);
				}
			}
			return returnValue;
        }

        /// <summary>
        /// Gets the value of the specified column as an System.Xml.XmlReader.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <param name="settings">configuration parameters for the Xml Reader created</param>
        /// <param name="inputContext">context used for parsing fragments of XML</param>
        /// <returns>Column value</returns>
        public XmlReader GetXmlReader(int i, XmlReaderSettings settings, XmlParserContext inputContext)
		{
			XmlReader returnValue = null;
			int traceScopeId = 0;
			if (TraceLogger.Level > 0)
			{
				traceScopeId = TraceLogger.TraceEnter("DataReader::GetXmlReader", this, i, settings, inputContext);
			}

			try
			{
				returnValue = CreateXmlReader(i, settings, inputContext);
			}
			finally
			{
				if (traceScopeId != 0)
				{
					TraceLogger.TraceExit("DataReader::GetXmlReader", this, returnValue, traceScopeId);
				}
			}
			return returnValue;
		}

		#endregion

		#region more DataReader

		/// <summary>
		/// Gets a value indicating whether the column contains non-existent or missing values.
		/// </summary>
		/// <param name="i">Column index</param>
		/// <returns>Whether the column contains non-existent or missing values</returns>
		public override bool IsDBNull(int i)
		{
			if (!hasRead)
			{
				CheckDataReader();
				throw ExceptionFactory.CreateDataReaderNoData();
			}
			// A column that has been set but not yet frozen is decoded first, so IsResolved
			// reflects this row's value.
			if (Columns[i].IsSet && !Columns[i].IsFrozen)
			{
				ResultSet.SetColumn(i, false);
			}
			// IsResolved is true for a null column value; the typed getters throw InvalidCast for
			// the same flag.
			return Columns[i].IsResolved;
		}

		/// <summary>
		/// Advances the data reader to the next result, when reading the results of batch Transact-SQL statements.
		/// </summary>
		/// <returns>True: successful; False: otherwise</returns>
		public override Boolean NextResult()
		{
			bool returnValue = false;
			hasRowsRead = -1;
			intialRead = false;
			int traceScopeId = 0;
			if (TraceLogger.Level > 0)
			{
				traceScopeId = TraceLogger.TraceEnter("DataReader::NextResult", this);
			}

			try
			{
				CheckDataReader();

                // The schema table of the previous result no longer applies, so nullify it here.
                this.schemaTable = null;
                this.hasRead = false;
                this.numRowsRead = 0;
                this.ordinalMap = null;

                // With SingleResult no further result is fetched from the server; the reader
                // reports no rows and no columns.
                if (IsCommandBehavior(CommandBehavior.SingleResult))
                {
                    hasRowsRead = 0;
                    Columns = null;
                }
                else
                {
                    // The session lock keeps other calls on this connection from using the wire
                    // while the next query is opened.
                    Monitor.Enter(session);
                    try
                    {
                        try
                        {
                            ExecuteNextQuery();
                        }
                        catch (DB2Exception e)
                        {
                            // CheckError runs before the exception is rethrown so a
                            // connection-level failure updates the connection's state.
                            conn.ProcessException(e);
                            throw;
                        }

                        if (this.ResultSet != null)
                        {
                            Columns = this.ResultSet.Columns;
                            returnValue = true;
                        }
                        else
                        {
                            hasRowsRead = 0;
                            Columns = null;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(session);
                    }
                }
			}
			finally
			{
				if (traceScopeId != 0)
				{
					TraceLogger.TraceExit("DataReader::NextResult", this, returnValue, traceScopeId);
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Advances the DataReader to the next record.
		/// </summary>
		/// <returns>True: successful; False: otherwise</returns>
		public override Boolean Read()
		{
			int traceScopeId = 0;
			if (TraceLogger.Level > 0)
			{
				traceScopeId = TraceLogger.TraceEnter("DataReader::Read", this);
			}

			try
			{
				CheckDataReader();
                // HasRows already advanced to the first row, so this call only reports that row;
                // fetching again here would silently drop the first row of the result set.
                if (intialRead)
                {
                    intialRead = false;
                    // hasRowsRead is already 0 or 1 at this point, so HasRows returns the cached
                    // answer without calling Read() again.
                    return HasRows;
                }
                if (isUserRequestCancel)
                {
                    // A cancel fails only one Read: the flag is cleared before the throw, so the
                    // next Read fetches normally.
                    isUserRequestCancel = false;
                    throw DB2Exception.CreateReasonException(DB2ExceptionReason.SQLE00952, new string[0]);
                }

                // SchemaOnly never returns rows; SingleRow stops after the first row even if the
                // server has more.
                if (CommandBehavior.SchemaOnly == (CommandBehavior.SchemaOnly & this.behavior))
                {
                    hasRead = false;
                }
                // We have a single row and we've been read.
                else if ((CommandBehavior.SingleRow == (CommandBehavior.SingleRow & this.behavior)) && numRowsRead == 1)
                {
                    hasRead = false;
                }
                else if (ResultSet == null)
                {
                    hasRead = false;
                }
                else
                {
                    Monitor.Enter(session);
                    try
                    {
                        try
                        {
                            hasRead = ResultSet.ReadData();
                            // ReadData can clear ResultSet, so it is tested again before Columns
                            // are taken from it.
                            if (ResultSet != null)
                            {
                                this.Columns = ResultSet.Columns;
                            }
                            else
                            {
                                this.Columns = null;
                            }
                            if (hasRead)
                            {
                                numRowsRead++;
                            }
                        }
                        catch (DB2Exception e)
                        {
                            conn.ProcessException(e);
                            throw;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(session);
                    }
                }
            }
            finally
            {
                if (traceScopeId != 0)
                {
                    TraceLogger.TraceExit("DataReader::Read", this, hasRead, traceScopeId, "NumRowsRead = " + numRowsRead);
                }
            }

            // Read() also records whether the first fetch found a row, so a HasRows call after
            // reading never fetches and never moves the reader.
            if (hasRowsRead == -1)
            {
                hasRowsRead = hasRead ? 1 : 0;
            }

            // Once the expected result set runs out of rows, it is closed on the server at once,
            // without waiting for Close or NextResult.
            if (ResultSet != null && !hasRead && this.ResultSetIndex == this.ExpectedResultIndex)
            {
                ResultSet.CloseReader(true);
            }
            return this.hasRead;
        }
        #endregion
	}

	#endregion
}
