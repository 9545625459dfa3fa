using System;
using System.IO;
using System.Net.Sockets;
using MiviTra.Common;

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds {
    internal class TdsConnection : TdsConstants
    {
        internal const string RevisionTag = "$Revision:   1.26.4.0  $";
        internal SQLServerSession notifier;

        // Network communications
        private System.Net.Sockets.TcpClient tcpClient;
		private System.IO.Stream networkStream;

		private TdsWriter writer; // Current packet buffer.
	    internal int currentTimeout;
        internal bool isEncrypted;
        internal int packetCount;
        private int packetSize;
        private TdsReader cachedReader; // Buffer cache - single
        private TdsReader spareReader; // Buffer cache - multiples.
        internal volatile SQLServerCommand activeCommand; // The current command, for cancellation

		internal int connectionFlags;			//	TdsConnectionOptions

        internal TdsReader SpareReader
        {
            get
            {
                return this.spareReader;
            }
            set
            {
                this.spareReader = value;
            }
        }

		internal TdsReader AcquireReader()
		{
			TdsReader reader;
			if ( this.cachedReader == null )
				reader = new TdsReader( this );
			else
			{
				reader = this.cachedReader;
				this.cachedReader = null;
			}

			if ( this.packetSize != 0 )
				reader.PacketSize = this.packetSize;

			return reader;
		}

		internal void ReleaseReader( TdsReader reader )
		{
			this.cachedReader = reader;
		}

		internal TdsWriter Writer
		{
			get
			{
				return writer;
			}
		}

		internal int PacketSize
		{
			set
			{
				bool autoResize = false;
				this.packetSize = value;
				// Pick to restore to "autoResizeBuffers" field if not set in connectionstring
				if ( ( connectionFlags & 0x0001 ) == 0 ) autoResize = true;
				
				writer.SetPacketSize( value, autoResize );
			}
		}

#region Login/out
		internal void Close()
		{
			if ( networkStream != null )
				networkStream.Close();
			
			if ( tcpClient != null )
				tcpClient.Close();
			
			tcpClient = null;
			this.cachedReader = null;
			writer = null;
			this.spareReader = null;
		}

		/** <summary>Send a basic session command to the server.</summary> */
        internal void ExecuteBatch( string command )
		{
			BatchRequest connect = new BatchRequest( this );
			connect.commandText = command;
			connect.Execute( null );
			
			connect.Release( );
		}

		/** <summary>Execute a single value command on the server.</summary> */
        internal object ExecuteScalar( string command )
		{
			BatchRequest connect = new BatchRequest( this );
			connect.commandText = command;
			connect.Execute( null );

			if ( connect.resultSet == null )
			    return connect.returnValue;

			object value = connect.resultSet.items[ 0 ].GetValue();
			connect.Release();

			return value;
		}
#endregion
		
#region Connection support
		/** <summary>Set up command so that future cancels will terminate that command.</summary> */
		internal void SendAttention( SQLServerCommand cmd, bool runSetAttention )
		{
			TdsConnection tds = this;
			System.Threading.Monitor.Enter( tds );
			try
			{
				if ( this.activeCommand != null || ( runSetAttention && !cmd.isExecuting ) )
					// Command could not be setup, or someone else beat us here.
					return;

				AttentionRequest request = new AttentionRequest( this );
				request.Execute( null );

				this.activeCommand = cmd;

				// Indicate we sent Attention and we are waiting for confirmation
				if ( runSetAttention )
					cmd.isCanceled = true;
			}
			finally
			{
			    System.Threading.Monitor.Exit(tds);
			}
		}
		
		/** <summary>Update receive timeout if changed. */
		internal void SetReceiveTimeout( int userDefTimeout )
		{
			if ( currentTimeout != userDefTimeout )
			{
				currentTimeout = userDefTimeout;
				this.tcpClient.ReceiveTimeout = ( userDefTimeout * 1000 );
			}
		}
#endregion
		
#region Server I/O
		/** <summary>Read data (i.e., from the socket.)</summary> */
		internal int ReadBytes( byte[] buffer, int index, int count )
		{
			int bytesRead = 0;
			int bytes = count;

			while ( bytes > 0 )
			{
				int attempts = 0;
				for ( ;; )
				{
					try
					{
						bytesRead = networkStream.Read( buffer, index+count-bytes,
													bytes );
						break;
					}
					catch ( System.IO.IOException ioe )
					{
						System.Net.Sockets.SocketException se;
						se = ioe.InnerException as System.Net.Sockets.SocketException;

						if ( se != null )
						{
							if ( se.ErrorCode == 10035 && attempts < 3 )
							{
								tcpClient.Client.Blocking = true;
								ExceptionTracer.TraceWarning( ioe );
								attempts++;
							}
							else if ( se.ErrorCode == 10060 )
							{
								tcpClient.Client.Blocking = true;

								// Timeout
								ExceptionTracer.TraceError( ioe );
								throw; 
							}
							else
							{
								ExceptionTracer.TraceError( ioe );
								throw; 
							}
						}
						  
					}
				}

				if ( bytesRead == 0 ) // Assume timeout
					break;

				bytes -= bytesRead;
			}
			return count - bytes;
		}

		/** <summary>Write data (i.e, to the socket.</summary> */
		internal void WriteBytes( byte[] buffer, int index, int count )
		{
			try
			{
				networkStream.Write( buffer, index, count );
			}
			catch ( System.IO.IOException ioe )
			{
				throw JalroNia.SQLServer.ExceptionFactory.CreateNoDtcInstallationExceptionWithCause( ioe );
			}
		}

		/** <summary>Flush output stream.</summary> */
		internal void Flush()
		{
			networkStream.Flush();
		}
#endregion
	}
}
