using System;
using System.Collections.Generic;
using System.Transactions;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;


#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds
{
    internal partial class TdsRequest : TdsConstants
    {
        internal const string RevisionTag = "$Revision:   1.39.4.0  $";

        protected int pendingFlags;
        protected SQLServerSession notifier;
        protected internal TdsConnection connection;

        protected internal string commandText; // Query string
        protected internal SQLServerParameterCollection parameters;

        protected internal BatchBuffer resultSet;
        protected internal bool resultValuesRequested;
        protected SQLServerErrorCollection errors;
        protected SQLServerErrorCollection infoMessages; // Informational response
        internal TokenState tokenState;

        // Query results
        internal int rowsAffected; // -1 or number of rows affected by last query
        internal int resultCount;
        internal int returnValue;
        internal SQLServerRowStatus[] rowStatuses;
        internal string pendingName;
        protected TdsReader packetReader;
        protected TdsWriter packetWriter;
        private bool executePending;
        internal int receiveTimeout;
        internal bool keepRowCount;
        private int pendingCount;

        internal int GetParameterCount()
        {
            if (parameters == null || parameters.bindings == null) return 0;
            return parameters.bindings.Length;
        }

        internal virtual void Execute(SQLServerCommand cmd) { }

        internal void Reset()
		{
			executePending = false;
			
			tokenState = TokenState.Active;
			resultCount = 0;
		}

        protected virtual void SendRequest(SQLServerCommand cmd)
		{
			TdsConnection tds;
			System.Threading.Monitor.Enter( tds = connection );
			try
			{
				if ( cmd != null && cmd.isCanceled )
				    throw JalroNia.SQLServer.ExceptionFactory.CreateBulkCopyInProgressException();

				WriteHeader();
				WriteBody();					// Write request
				packetWriter.EndMessage(); 				// Finish packet
				connection.SetReceiveTimeout(receiveTimeout);
				if ( cmd != null ) {
				    cmd.isExecuting = true;
                }
			}
			finally
			{
				System.Threading.Monitor.Exit(tds);
			}
			try
			{
				packetReader.Send();					// Send message
			}
			catch ( SQLServerException e )
			{
				if ( e.Number == SQLServerException.SocketTimeout )
				{
					if ( this is BatchRequest || this is RpcRequest || this is CursorRequest || this is RowRequest )
						connection.SendAttention( cmd, false );
				}
				throw;
			}
		}

		/** <summary>Get the next streaming result token type.</summary> */
		// 
		// Do not call this function unless there is Execute pending.
		//
		internal bool ProcessTokens()
		{
			//
			// Read Streaming Data
			//
			errors = null;
			try
			{
				for ( ; ; )
				{
					byte token = ReadTokenByte( );

					if ( token == 0 )
						return false;

					// Don't process rowbuilding or done packets
					if ( tokenState == TokenState.Active && executePending )
					{
						switch( token )
						{
							case 209: // ROW
							case 253: // DONE
							case 254: // DONEPROC
						   	case 255: // DONEINPROC
								packetReader.UnreadToken( );
								return true;
						}
					}
					
					// Process the token
					HandleToken(token);
				}
			}
			finally
			{
                if (errors != null)
                    throw new SQLServerException(errors);

				if (infoMessages != null)
				{
					SQLServerInfoMessageEventArgs e = new SQLServerInfoMessageEventArgs( infoMessages );
					notifier.OnInfoMessage( e ); // notify info message event handlers
				}
			}
		}

        /** <summary>Skip the current packet.</summary> */
		internal void SkipToken()
		{			
			byte token = packetReader.ReadByte( );

			int packetLen;
			if ( token == 253
				|| token == 254
				|| token == 255
			)
			{
				packetLen = 8;
			}
			else
			{
				packetLen = packetReader.ReadUInt16();
			}

			packetReader.Skip(packetLen);
		}

		/** <summary>Check if there are more rows pending to be read/buffered.</summary> */
		internal bool HasRowsToRead()
		{
			// If all requested data read/buffered, then none remaining
			if ( resultCount != 0 )
				return true;

			if ( !executePending )
				// If no Execute pending, then no more rows
				return false;

			// If more data immediately follows, then have more rows
			byte token =  ReadTokenByte( );
			if ( token == 0 )
				return false; // there was no packet header.
			
			packetReader.UnreadToken( );
			return (token == 209); // ROW token == more rows
		}

        /** <summary>Called by base class. Frees resources after this TDS interaction.</summary> */
		internal virtual void Release()
		{
			if ( connection.activeCommand != null )
				connection.activeCommand.DrainResponse();
			else
				packetReader.Clear();

			if ( resultSet != null )
			{
				foreach ( TdsValueReader col in resultSet.items )
				{
					if ( col != null )
					{
                        if ( col.Column != null )
							col.Column.DeleteTempFile( );				// Close stream if needed.
						else if ( col.Buffer != null )
						{
							col.Buffer.Close( );
                        }
					}
				}
			}
			connection.ReleaseReader( packetReader );				// Return buffers to the pool
		}

        #region Test harness debug printing

        /** <summary>Get the name of a TDS token as a string (for debugging.)</summary> */
        internal string GetTokenName(byte token) {
            switch(token) {
                case 211: return "ALTROW";
                case 253: return "DONE";
                case 254: return "DONEPROC";
                case 255: return "DONEINPROC";
                case 227: return "ENVCHANGE";
                case 209: return "ROW";
                case 165: return "COLINFO";
                case 170: return "ERROR";
                case 173: return "LOGINACK";
                case 171: return "INFO";
                case 120: return "OFFSET";
                case 172: return "RETURNVALUE";
                case 121: return "RETURNSTATUS";
                case 164: return "TABNAME";
                default: return "Unknown token: 0x" + HexConverter.ToHex( token );
            }			
        }

		internal void ProcessDoneStatus( int status, int curCmd, int doneCount )
		{
			if (( status & 0x20 ) != 0 )
				// Unexpected error from prior Cancel as no Attention sent.
				throw new System.Exception( "Unexpected cancel Ack" );

			if ( ( status & 0x10 ) != 0  )
			{
				if (	 curCmd == 195 
                     || curCmd == 196
					 || curCmd == 197
					)
				{
					if ( rowsAffected == -1 )
						rowsAffected = doneCount;
                    else if ( keepRowCount )
                        rowsAffected = doneCount;
                    else
						rowsAffected += doneCount;
				}
			}
		}
		#endregion

		#region Result row buffering

		void ReadDeletedColumns()
		{
			// colIds, for all Deleted columns
			int packetLen = packetReader.ReadUInt16();
			if ( packetLen == 0 )
				return;

			List<String> list = new List<String>();

			while ( packetLen > 0 ) { // Process Deleted columns
				String colName;
				int bytes = packetReader.ReadName( out colName ); // Column name
				list.Add(colName);
				packetLen -= bytes;			 // byteCount
			}

			resultSet.DeletedColumns = list;
		}
		
		void ReadReturnStatus( )
		{
			returnValue = packetReader.ReadInt32();
			if ( parameters == null )
				return; // Only from interactive queries
			
			foreach ( SQLServerParameter p in this.parameters )
			{
				if ( p.IsReturn
				     && !p.valueSupplied
					)
				{
					p.Value = returnValue;
					break;
				}
			}
		}

		#endregion

		#region Resultset enumeration
		
		/** <summary>Get next row values from stream; called when ExecuteQuery active.</summary> */
		internal virtual bool ReadUntilRow()
		{
			byte token;

			// Skip to the next Row token
			for ( token = this.ReadTokenByte(); token != 209; token = this.ReadTokenByte() )
			{
				HandleToken( token );
				if ( token == 253
					 || token == 254 
					 || token == 255
					)
				{
					if ( errors != null )
						throw new SQLServerException( errors );
				
					// notify info message event handlers?
					if ( infoMessages != null )
					{
						SQLServerInfoMessageEventArgs e = new SQLServerInfoMessageEventArgs( infoMessages );
						notifier.OnInfoMessage( e );
					}

					return false;
				}
            }

            // Save row address before readRow advances stream pointer
            foreach( ColumnValue col in resultSet.items ) {
                col.ColumnType.SaveRowAddress( col, packetReader );
            }
            
			resultCount++;
            return true;
		}
		#endregion

        internal bool ResourcesFreed
        {
            get;
        }

        internal void WriteHeader()
        {
            connection.StartRequest( packetReader );
        }

        internal void SkipPacket()
        {
            packetReader.SkipPacket();
        }

        internal virtual void WriteBody()
        {
        }

        internal byte ReadTokenByte()
        {
            SQLServerCommand command = connection.activeCommand;
            if ( command != null && command.isCanceled )
                throw JalroNia.SQLServer.ExceptionFactory.CreateBulkCopyInProgressException();

            bool endOfMessage;
            byte token = packetReader.ReadToken( out endOfMessage );
            if ( endOfMessage )
                token = 0;

            return token;
        }
	} // Class
} // Namespace
