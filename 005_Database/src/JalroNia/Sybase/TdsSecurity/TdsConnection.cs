using System.Data;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using Database.Common;
using MiviTra.Common;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	internal class TdsConnection : ProtocolConstants
	{
		internal const string ConnectionRevision = "$Revision:   1.60.2.0  $";

		internal global::Sybase.Client.TdsConnection SybaseSession;
		internal TcpClient Tcp;
		private Stream _stream;
		private TdsWriter _writer;
		internal int _receiveTimeout;
		internal int packetCount;
		private int _packetSize;

		private TdsReader _cachedReader;

		private TdsSession _currentCommand;
		internal volatile TdsSession PendingAttention;
		internal ConnectionStatistics FlowMonitor;

		internal TdsConnection(global::Sybase.Client.TdsConnection session)
		{
			SybaseSession = session;
			_packetSize = 512;
		}

		/// <summary>
		/// Opens the socket to the server and sets up the writer; the login request is sent by the
		/// session once this returns.
		/// </summary>
		internal void Connect(string host, int port, int timeoutSeconds, int packetSize)
		{
			_packetSize = packetSize < 512 ? 512 : packetSize;
			Tcp = new TcpClient();
			Tcp.NoDelay = true;
			System.IAsyncResult pending = Tcp.BeginConnect(host, port, null, null);
			if (timeoutSeconds > 0 && !pending.AsyncWaitHandle.WaitOne(timeoutSeconds * 1000))
			{
				Tcp.Close();
				Tcp = null;
				throw SybaseExceptionFactory.CreateBulkCopyConversionFailed(new SocketException(10060));
			}
			Tcp.EndConnect(pending);
			_stream = Tcp.GetStream();
			_writer = new TdsWriter(this, _packetSize);
		}

		/// <summary>
		/// The packet size the server granted at login (ENVCHANGE); both directions use it.
		/// </summary>
		internal void SetPacketSize(int packetSize)
		{
			_packetSize = packetSize;
			_writer.PacketSize = packetSize;
		}

		internal TdsSession CurrentCommand
		{
			get { return _currentCommand;}
			set { _currentCommand = value;}
		}

		internal TdsReader TakeCachedReader()
		{
			if (_cachedReader == null)
			{
				// Must be the first time through
				TdsReader created = new TdsReader( this );
				if (_charset != null)
				{
					created.Encoding = _charset;
				}
				return created;
			}

			TdsReader reader = _cachedReader;
			_cachedReader = null;
			return reader;
		}

		internal void ReturnReader(TdsReader reader)
		{
			_cachedReader = reader;
		}

		private System.Text.Encoding _charset;

		/// <summary>
		/// The character set the server announced; text is read in it.
		/// </summary>
		internal System.Text.Encoding CharacterSet
		{
			set
			{
				_charset = value;
				if (_cachedReader != null)
				{
					_cachedReader.Encoding = value;
				}
			}
		}

		internal TdsWriter Writer
		{
			get {return _writer;}
		}

		internal int PacketSize
		{
			get {return this._packetSize;}
		}

		internal void Disconnect()
		{
			if (_stream != null)
			{
				_stream.Close();
			}

			if (Tcp != null)
			{
				Tcp.Close();
			}

			Tcp = null;

			_cachedReader = null;
			_writer = null;
		}

		internal void ExecuteCommand( string commandText )
		{
			TdsRequest request = new TdsRequest( this );
			request.CommandText = commandText;
			request.Run();
			request.Finish();
		}

		internal object ExecuteScalar( string commandText )
		{
			object result;
			TdsRequest request = new TdsRequest( this );
			request.CommandText = commandText;
			request.Run();
			if (request.CurrentResult == null)
			{
				result = request.ReturnStatus;
			}
			else
			{
				result = request.CurrentResult.Items[0].GetValue();
			}

			request.Finish();
			return result;
		}

		internal void SetReceiveTimeout(int seconds)
		{
			if (this._receiveTimeout != seconds)
			{
				this._receiveTimeout = seconds;
				// The socket timeout is in milliseconds; the check avoids resetting it when the
				// value has not changed, for example 30 seconds becomes 30000.
				Tcp.ReceiveTimeout = seconds * 1000;
			}
		}

		internal int ReadBytes( byte[] buffer, int offset, int count )
		{
			int bytesRead = 0;
			int bytesNeeded = count;

			// Loops until count bytes are read or the stream returns 0, so the return value is
			// less than count only when the connection dropped.
			for (; bytesNeeded > 0; )
			{
				int tries = 0;
				while( true )
				{
					try
					{
						if( FlowMonitor != null )
						{
							FlowMonitor.StartSocketRead();
							// The target offset advances as bytes arrive; for example with count
							// 100 and 40 already read, the next read starts at offset+40 for 60
							// bytes.
							bytesRead = _stream.Read( buffer, offset + count - bytesNeeded, bytesNeeded );
							FlowMonitor.EndSocketRead(bytesRead);
						}
						else
						{
							bytesRead = _stream.Read( buffer, offset + count - bytesNeeded, bytesNeeded );
						}
					}
					catch( System.IO.IOException e)
					{
						System.Net.Sockets.SocketException innerException = e.InnerException as System.Net.Sockets.SocketException;
						if( innerException != null )
						{
							// A would-block error is retried up to 3 times after switching the
							// socket to blocking mode; the fourth failure is rethrown.
							if( innerException.ErrorCode == 10035 // WSATRY_AGAIN
								&& tries < 3 )
							{
								Tcp.Client.Blocking = true;
								TraceLogger.TraceSwallowed( e );
								++tries;
							}
							else if( innerException.ErrorCode == 10060 ) // WSAETIMEDOUT
							{
								Tcp.Client.Blocking = true;
								TraceLogger.TraceError( e );
								throw; // rethrow
							}
							else
							{
								TraceLogger.TraceError( e );
								throw;
							}
						}
						// Retry the read
						continue;
					}
					break;
				}
				if (bytesRead == 0)
					break; // Connection dropped.

				bytesNeeded -= bytesRead;
			}
			return count - bytesNeeded;
		}

		internal void WriteBytes( byte[] buffer, int offset, int count )
		{
			try
			{
				if( FlowMonitor != null )
				{
					FlowMonitor.StartSocketWrite();
					_stream.Write( buffer, offset, count );
					FlowMonitor.EndSocketWrite(count);
				}
				else
				{
					_stream.Write( buffer, offset, count );
				}

			}
			catch ( System.IO.IOException e)
			{
				throw SybaseExceptionFactory.CreateBulkCopyConversionFailed( e );

			}
		}

		internal void Flush()
		{
			_stream.Flush();
		}
	} 
}
