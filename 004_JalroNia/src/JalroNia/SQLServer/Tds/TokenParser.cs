using System;
using System.Collections.Generic;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds
{
    // New TDS parsing
    internal partial class TokenParser
    {
        protected internal TdsConnection connection;
        protected SQLServerSession notifier;

        internal int pendingRowCount;   // Number of rows actually read
        internal int rowCount;   // -1 or number of rows affected by last query
        
        protected internal SQLServerParameterCollection parameters;

        internal TokenState tokenState;
        protected TdsReader packetReader;
        protected internal BatchBuffer resultSet; // not null if resultset command.

        // For results
        protected SQLServerErrorCollection errors;				// received errors
        protected SQLServerErrorCollection infoMessages;  // Informational

        internal int returnValue;	// Return value
        internal string messageText;

        internal bool keepRowCount;

        // For vector of statuses - for ServerBatch execution
        internal SQLServerRowStatus[] rowStatuses;
        private bool executePending; // Whether execute is pending
        private int pendingCount;
        private long transactionDescriptor;

        internal TokenParser( TdsConnection tds, TdsReader reader )
        {
            connection = tds;
            notifier = tds.notifier;
            packetReader = reader;

            rowCount = -1;
            pendingRowCount = 0;
            returnValue = 0;
            parameters = null;
            tokenState = TokenState.Idle;
            executePending = false;
            messageText = string.Empty;
            errors = null;
            infoMessages = null;
            rowStatuses = null;
            pendingCount = 0;
        }        

        internal int GetParameterCount()
        {
            if ( parameters == null || parameters.bindings == null ) return 0;
            return parameters.bindings.Length;
        }

        // Prepare to begin a new TDS interaction.
        internal void ResetState()
        {
            executePending = false;
            tokenState = TokenState.Active;
            pendingRowCount = 0;
        }

        // Get the next streaming result token type.
        internal bool ProcessTokens()
        {
            errors = null;
            try
            {
                for ( ; ; )
                {
                    byte token = ReadTokenByte( );

                    if ( token == 0 )
                        return false; // No header bytes to read at all.

                    if (    tokenState == TokenState.Active
                            && executePending
                        )
                    {
                        switch( token ) {
                            case 209: // ROW
                            case 253: // DONE
                            case 254: // DONEPROC
                            case 255: // DONEINPROC
                                packetReader.UnreadToken();
                                return true;
                        }
                    }
                    HandleToken( token );

                } // for
            }
            finally
			{
                if( errors != null )
                    throw new SQLServerException( errors );

                if( infoMessages != null )
                {
                    SQLServerInfoMessageEventArgs e = new SQLServerInfoMessageEventArgs( infoMessages );
                    notifier.OnInfoMessage( e ); // notify info message event handlers
                }
            } // finally
        }

        // Skip the current packet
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

            packetReader.Skip( packetLen );
        }

        // Check if there are more rows pending to be read/buffered.
        internal bool HasPendingRow()
        {
            // If all requested data read/buffered, then none remaining
            if ( pendingRowCount != 0 )
                return true;
            
            if ( !executePending )
                // If no Execute pending, then no more rows
                return false;
            
            // If more data immediately follows, then have more rows
            byte token =  ReadTokenByte( );
            if ( token == 0 )
                return false; // there was no packet header.
            
            packetReader.UnreadToken( );
            return ( token == 209 ); // ROW token == more rows
        }
            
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

        /* <summary>Get the name of a TDS token as a string (for debugging.)</summary> */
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
            if (    ( status & 0x20 ) != 0
                )
                // Unexpected error from prior Cancel as no Attention sent.
                throw new System.Exception( "Unexpected cancel Ack" );

            if ( ( status & 0x10 ) != 0  )
            {
                if ( curCmd == 195 
                        || curCmd == 196
                        || curCmd == 197
                    )
                {
                    if ( rowCount == -1 )
                        rowCount = doneCount;
                    else if ( keepRowCount ) // keep only the last count.
                        rowCount = doneCount;
					else
                        rowCount += doneCount;
                }
            } // DONE_COUNT
        }

        #endregion

		#region Result row buffering

        /** <summary>Process an environment change.</summary> */
        private void ProcessEnvChange()
        {
            string value = null;
            int length = packetReader.ReadUInt16();
            byte type = packetReader.ReadByte();
            int size;
            byte[] collation;
            switch ( type )
            {
                case 8:
                case 11:
                    packetReader.SkipByte();
                    TransactionDescriptor = packetReader.ReadInt64();
                    packetReader.Skip( 1 );
                    return;
                case 9:
                case 10:
                case 12:
                case 17:
                    packetReader.SkipByte();
                    TransactionDescriptor = 0L;
                    packetReader.SkipByte();
                    packetReader.ReadInt64();
                    return;
                case 18:
                    packetReader.SkipByte();
                    packetReader.SkipByte();
                    return;
                case 16:
                case 19:
                    packetReader.ReadShortString();
                    packetReader.SkipByte();
                    return;
                case 13:
                    packetReader.ReadShortString();
                    packetReader.SkipByte();
                    return;
                case 15:
                    packetReader.Skip( length - 1 );
                    return;
                case 4:
                    value = packetReader.ReadShortString();
                    packetReader.ReadShortString();
                    connection.PacketSize = int.Parse( value );
                    return;
                case 7:
                    size = packetReader.ReadByte();
                    collation = new byte[ size ];
                    packetReader.ReadBytes( collation, 0, size );
                    notifier.Collation = collation;
                    notifier.ServerEncoding = TdsValueReader.GetEncoding( collation );
                    size = packetReader.ReadByte();
                    packetReader.Skip( size );
                    return;
                case 1:
                    value = packetReader.ReadShortString();
                    packetReader.ReadShortString();
                    messageText = value;
                    return;
                default:
                    value = packetReader.ReadShortString();
                    packetReader.ReadShortString();
                    return;
            }
        }
        
        /** <summary>Parse out the deleted columns.</summary> */
		void ReadDeletedColumns( )
		{
			// colIds, for all Deleted columns
			int packetLen = packetReader.ReadUInt16();
            if ( packetLen == 0 )
                return;

            List<String> list = new List<String>();

            while ( packetLen > 0 ) // Process Deleted columns
			{
				String colName;
				int bytes = packetReader.ReadName( out colName ); // Column name
                list.Add(colName);
				packetLen -= bytes;			 // byteCount
			}
            
			resultSet.DeletedColumns = list;
		}

		void ReadReturnStatus()
		{
			SQLServerParameter p;
			returnValue = packetReader.ReadInt32();

			if ( parameters == null )
				return; // We must have been called during a quiry - invalid.  Do nothing
			
			foreach ( SQLServerParameter sQLServerParameter in parameters )
			{
				p = sQLServerParameter;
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
		
		// Get next row values from stream; called when ExecuteQuery active.
		internal virtual bool ReadUntilRow()
		{
			byte token;

			// Skip to the next Row token
			for ( token = this.ReadTokenByte(); token != 209; token = this.ReadTokenByte() )
			{
				this.HandleToken( token );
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
            
			pendingRowCount++;
            return true;
		}
		#endregion

        internal void WriteHeader()
        {
            connection.StartRequest( packetReader );
        }

        internal void SkipPacket()
        {
            packetReader.SkipPacket();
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

		internal long TransactionDescriptor
		{
			get
			{
				return transactionDescriptor;
			}
			set
			{
				transactionDescriptor = value;
			}
		}
	} // Class
}
