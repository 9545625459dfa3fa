using System.Data;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using Database.Common;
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
		internal FlowController FlowMonitor;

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
				return new TdsReader( this );
			}

			TdsReader reader = _cachedReader;
			_cachedReader = null;
			return reader;
		}

		internal void ReturnReader(TdsReader reader)
		{
			_cachedReader = reader;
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
							FlowMonitor.BeginRead();
							// The target offset advances as bytes arrive; for example with count
							// 100 and 40 already read, the next read starts at offset+40 for 60
							// bytes.
							bytesRead = _stream.Read( buffer, offset + count - bytesNeeded, bytesNeeded );
							FlowMonitor.EndRead(bytesRead);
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
								Tracer.TraceWarning( e );
								++tries;
							}
							else if( innerException.ErrorCode == 10060 ) // WSAETIMEDOUT
							{
								Tcp.Client.Blocking = true;
								Tracer.TraceException( e );
								throw; // rethrow
							}
							else
							{
								Tracer.TraceException( e );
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
					FlowMonitor.BeginWrite();
					_stream.Write( buffer, offset, count );
					FlowMonitor.EndWrite(count);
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
