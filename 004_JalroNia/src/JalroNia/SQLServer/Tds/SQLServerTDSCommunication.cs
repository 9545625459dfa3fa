/*
 * Owns one session's TCP connection to the server and the stream that every TDS reader and writer
 * goes through. open connects the socket. Unless encryption is off, it sends a prelogin request
 * through a header-aware wrapper stream. Depending on the server's reply, it then either
 * reconnects on a plain socket or runs a TLS handshake over that wrapper and swaps the SslStream
 * in for all later traffic. One reader is pooled and reused, and the packet size set through
 * ActualPacketSize goes to both the writer and every reader handed out. read, write and flush work
 * on whatever stream open left in place.
 */
namespace JalroNia.SQLServer.Tds
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using System.Net.Sockets;
	using System.Net.Security;
	using System.IO;
	using System.Security.Cryptography;
	using MiviTra.Common;

	internal class SQLServerTDSCommunication : SQLServerTDS
	{
		internal const string footprint = "$Revision:   1.23  $";

		// ------------------------------------------
		// session data
		// ------------------------------------------
		internal SQLServerSession m_session;


		// ------------------------------------------
		// socket comm data
		// ------------------------------------------
		TcpClient m_tcpClient;
		/// <summary>
		/// This holds one of three things depending on how open ended: the socket's own stream, the
		/// prelogin wrapper, or an SslStream layered on that wrapper. close closes whichever one is
		/// here.
		/// </summary>
		System.IO.Stream m_netStream;


		// ------------------------------------------
		// TDS communication buffers
		// ------------------------------------------
		SQLServerTDSWriter m_writer;

		// ------------------------------------------
		// misc communication fields
		// ------------------------------------------
		internal int timeout;
		internal bool isClone;
		internal int cacheSize;

		// internal TDS packet size data
		int m_actualPacketSize = 0;

		// internal communication data
		SQLServerTDSReader m_pooledReader = null;
		SQLServerTDSReader m_currentlyRegisteredReader = null;

		// cancel/control commands
		internal volatile SQLServerCommand CancelPendingCommand;

		// server encryption mode
		public int m_serverEncryptMode;

		// ------------------------------------------
		// construction
		// ------------------------------------------

		internal SQLServerTDSCommunication(SQLServerSession session)
		{
			m_session = session;
			cacheSize = m_session.Options.FetchBufferSize;
		}

		internal SQLServerTDSReader CurrentlyRegisteredReader
		{
			get { return m_currentlyRegisteredReader; }
			set { m_currentlyRegisteredReader = value; }
		}

		//
		// reader methods
		//
		internal SQLServerTDSReader getReader()
		{
			SQLServerTDSReader reader;

			// The pool holds at most one reader, and taking it empties the slot, so a second call
			// before returnReader builds a new reader rather than sharing one.
			if (m_pooledReader != null)
			{
				reader = m_pooledReader;
				m_pooledReader = null;
			}
			else
			{
				reader = new SQLServerTDSReader(this);
			}

			// Zero means ActualPacketSize has not been set yet, so the reader keeps its own
			// default packet size.
			if (0 != m_actualPacketSize){
				reader.PacketSize = m_actualPacketSize;
			}
			
			return reader;
		}

		internal void returnReader(SQLServerTDSReader reader)
		{
			// This overwrites any reader already pooled, so only the most recently returned reader
			// is kept.
			m_pooledReader = reader;
		}

		//
		// writer methods
		//
		internal SQLServerTDSWriter Writer
		{
			get
			{
				return m_writer;
			}
		}

		/// <summary>
		/// The setter writes through m_writer, so it must run only after open has created the
		/// writer.
		/// </summary>
		internal int ActualPacketSize
		{
			set
			{
				m_actualPacketSize = value;
				m_writer.PacketSize = value;
			}
		}
		
		// ------------------------------------------
		// network communication related methods for onward calls
		// ------------------------------------------

		internal bool ValidateServerCertificate(
			object sender,
			System.Security.Cryptography.X509Certificates.X509Certificate certificate,
			System.Security.Cryptography.X509Certificates.X509Chain chain,
			SslPolicyErrors sslPolicyErrors)
		{

			// A certificate with no policy errors is accepted whatever the
			// ValidateServerCertificate option says; the option matters only when there are
			// errors.
			if (sslPolicyErrors == SslPolicyErrors.None)
				return true;

			if (CommonTrace.EnableTrace > 0)
				CommonTrace.WriteCertificateValidationPolicyErrors(certificate, chain, sslPolicyErrors);

			// check with the session to see if certificate validation is requested
			if (m_session.Options.ValidateServerCertificate == false)
				// server certificate is NOT required to be validated; blindly trust it.
				return true;
			
			// we are validating the server certificate, so the SSL session declares
			// a handshake failure exception.
			return false;
		}

		internal void open(string host, int port)
		{
			m_tcpClient = CommonUtility.CreateTcpClient(host, port);
			m_tcpClient.NoDelay = m_session.Options.TCPNoDelay;
			// The writer is created before any prelogin traffic because the prelogin request below
			// executes through this object.
			m_writer = new SQLServerTDSWriter(this);

			//
			// for encrypt modes that require prelogin/SSL handshake, do the handshake
			// before any regular TDS messages are sent.
			//

			SQLServerEncryptionMethod encryptionMethod = m_session.Options.EncryptionMethod;

			if (encryptionMethod == SQLServerEncryptionMethod.NoEncryption)
			{
				m_netStream = m_tcpClient.GetStream();
			}
			else
			{
				m_netStream = new SQLServerTDSNetworkStream(m_tcpClient);
				byte encryptMode = 1; // encryption on
				if (encryptionMethod == SQLServerEncryptionMethod.LoginSSL)
				{
					encryptMode = 0; // encryption off
				}
				SQLServerTDSPreLoginRequest preLogin = new SQLServerTDSPreLoginRequest(this, encryptMode, "");

				try
				{
					// A failed prelogin is fatal only for the SSL method. The other methods fall
					// through and act on whatever ServerEncryptMode the request holds.
					preLogin.execute(null);
				}
				catch (Exception)
				{
					if (encryptionMethod == SQLServerEncryptionMethod.SSL)
					{
						throw SEM.CantEstablishSSLConnection();
					}
				}
				
				//
				// if the server does not allow SSL over a secure network, fail the connection
				//
				m_serverEncryptMode = preLogin.ServerEncryptMode;
				// SSL requires the low bit of the server's reply, so a reply of 0 or 2 ends the
				// connection here while 1 or 3 goes on.
				if (encryptionMethod == SQLServerEncryptionMethod.SSL &&
					((m_serverEncryptMode & 1) == 0))
				{
					throw SEM.CantEstablishSSLConnection();
				}

				//
				// If client is in login SSL mode and the server doesn't support login SSL, fail the connection
				//
				if (encryptionMethod == SQLServerEncryptionMethod.LoginSSL &&
					!(m_serverEncryptMode == 0 ||
					m_serverEncryptMode == 3))
				{
					throw SEM.CantEstablishSSLConnection();
				}

				//
				// if login only SSL
				//
				if (m_serverEncryptMode == 2)
				{
					// close the connection to make the next login look like the first login
					m_tcpClient.Close();
					// The old socket and prelogin request are dropped, and a fresh socket and
					// writer replace them, so the next request starts on a new connection.
					preLogin.close();

					m_tcpClient = CommonUtility.CreateTcpClient(host, port);
					m_tcpClient.NoDelay = m_session.Options.TCPNoDelay;

					// This is a plain socket stream with no wrapper, since no handshake runs over
					// this connection here.
					m_netStream = m_tcpClient.GetStream();
					m_writer = new SQLServerTDSWriter(this);

					// we will secure the message in the submitRequest call
				}
				else // we are in SSL mode previously or after login, flow in SSL all the way
				{
					//
					// SslStream writes bare TLS messages, so the TDS packet header must be
					// added automatically during the handshake.
					//
					((SQLServerTDSNetworkStream)m_netStream).WriteHeader = true;

					//
					// SslStream is TDS unaware. We must make it strip off TDS header before
					// the received message is passed on to SslStream.
					//
					((SQLServerTDSNetworkStream)m_netStream).StripHeader = true;


					// This applies ConnectionTimeout, in seconds, to the socket before the
					// handshake. setTimeout skips the call when the value equals the stored one,
					// so a value of 0 on a new object leaves the socket untouched.
					setTimeout(m_session.Options.ConnectionTimeout);
					//
					// start TLS handshakes with SslStream. SslStream must carry TDS header until
					// handshake state experssions are prepared.
					//
					SslStream sslStream =
						new SslStream(
							m_netStream,
							true,
							new RemoteCertificateValidationCallback(ValidateServerCertificate),
							null);

					try
					{
						// The name matched against the certificate is HostNameInCertificate when
						// it is given, otherwise the host that was dialed.
						if (CEM.IsNullOrEmptyString(m_session.Options.HostNameInCertificate))
							sslStream.AuthenticateAsClient(host);
						else
							sslStream.AuthenticateAsClient(m_session.Options.HostNameInCertificate);
					}
					catch (System.Security.Authentication.AuthenticationException aex)
					{
						throw SEM.SslHandshakeFailed(aex);
					}
					catch (IOException ioe)
					{
						// A socket timeout during the handshake maps to the timeout error, and any
						// other IO failure maps to a link failure.
						if (ioe.InnerException is SocketException &&
							((SocketException)ioe.InnerException).ErrorCode == (int)System.Net.Sockets.SocketError.TimedOut) // WSATIMEDOUT = 10060, Connection timed out.
						{
							throw SEM.TimeOut(ioe);
						}
						else
						{
							throw SEM.CommunicationLinkFailure(ioe);
						}
					}

					//
					// now stop adding header automatically for the SSL session. changeover happens here.
					//
					((SQLServerTDSNetworkStream)m_netStream).WriteHeader = false;
					((SQLServerTDSNetworkStream)m_netStream).StripHeader = false;
					
					// use SslStream henceforth.
					m_netStream = sslStream;
					
				}
			}
		}

		internal void close()
		{
			// The stream is closed before the client that owns the socket beneath it.
			if (m_netStream != null)
			{
				m_netStream.Close();
			}
			if (m_tcpClient != null)
			{
				m_tcpClient.Close();
			}

			// After this, Writer returns null until open runs again, and getReader builds a fresh
			// reader.
			m_tcpClient = null;
			m_pooledReader = null;
			m_writer = null;
			m_currentlyRegisteredReader = null;
		}

		internal void executeNonQuery(string sql)
		{
			// Runs one batch and closes the request; any result rows are discarded.
			SQLServerTDSExecuteRequest req = new SQLServerTDSExecuteRequest(this);
			req.sql = sql;
			req.execute(null);
			req.close();
		}

		internal object executeScalar(string sql)
		{
			SQLServerTDSExecuteRequest req = new SQLServerTDSExecuteRequest(this);
			req.sql = sql;
			req.execute(null);
			// With no result columns, the request's return status is the result; otherwise the
			// value held in the first column is returned.
			if (req.columns == null)
			{
				return req.returnStatus;
			}
			else
			{
				object ret = req.columns.tdsColumns[0].m_value;
				req.close();
				return ret;
			}
		}

		//
		// cancel - send cancel, wait on control messages until we view cancel ack
		//
		internal void cancel(SQLServerCommand cmd, bool applicationCancel)
		{
			//SQLServerTDSCommunication lock
			lock(this)
			{
				// if we are already in cancel go away
				if (CancelPendingCommand != null || (applicationCancel == true && cmd.AllowApplicationCancel == false)) return;

				// A cancel is sent at most once per pending command. CancelPendingCommand stays
				// set afterward, so later calls return early until it is cleared, and an
				// application cancel is refused when the command disallows it.
				SQLServerTDSCancelRequest req = new SQLServerTDSCancelRequest(this);
				req.execute(null);
				CancelPendingCommand = cmd;
				// Only an application cancel marks the command to throw a cancel exception; an
				// internal cancel leaves that flag alone.
				if (applicationCancel == true) cmd.ThrowCancelException = true;
			}	
		}

		// member access methods
		internal void setTimeout(int timeout)
		{
			if (this.timeout != timeout)
			{
				this.timeout = timeout;
				// timeout is stored in seconds and ReceiveTimeout takes milliseconds, so 30
				// becomes 30000.
				m_tcpClient.ReceiveTimeout = timeout * 1000;
			}
		}

		// tds communication methods that hide the underlying implementation
		internal int read(byte[] buffer, int start, int length)
		{
			int numBytesRead = 0;
			int bytesLeft = length;

			// The loop runs until length bytes have arrived or the stream returns 0, and returns
			// the count actually read. For example, asking for 100 bytes and getting 60 then 0
			// returns 60.
			while (bytesLeft > 0)
			{
				int retryCount = 0;
				while (true)
				{
					try
					{
						// The offset advances with progress: after 60 of 100 bytes, this reads
						// into start+60 for the remaining 40.
						numBytesRead = m_netStream.Read(buffer, start + length - bytesLeft, bytesLeft);
					}
					catch (IOException ioe)
					{
						SocketException soe = ioe.InnerException as SocketException;
						if (soe != null)
						{
							// A would-block error switches the socket back to blocking mode and
							// retries the same read. After three retries it is rethrown like any
							// other error.
							if (soe.ErrorCode == (int)System.Net.Sockets.SocketError.WouldBlock // 10035. NOTE: SocketErrorCode property doesn't exist pre MS Framework 2.0. Instead the socket error code is the ErrorCode property. 
								&&retryCount < 3
							)
							{
								m_tcpClient.Client.Blocking = true;
								CommonTrace.TraceExceptionWithoutRethrow(ioe);
								retryCount++;
								continue;
							}
							else if (soe.ErrorCode == (int)System.Net.Sockets.SocketError.TimedOut) // WSATIMEDOUT = 10060, Connection timed out.
							{
								// A timeout also restores blocking mode before the exception is
								// rethrown to the caller.
								m_tcpClient.Client.Blocking = true;
								CommonTrace.TraceExceptionWithRethrow(ioe);
								throw;
							}
							else
							{
								CommonTrace.TraceExceptionWithRethrow(ioe);
								throw;
							}
						}
						else { CommonTrace.TraceExceptionWithRethrow(ioe); throw; }
					}
					break;
				}

				// Zero bytes means end of stream, and leaving the loop here returns fewer bytes
				// than were asked for.
				if (numBytesRead == 0)
				{
					// check for EOF from the server
					break;
				}

				bytesLeft -= numBytesRead;
			}

			int bytesRead = length - bytesLeft;

			return bytesRead;
		}

		internal void write(byte[] buffer, int start, int length)
		{
			try
			{
				m_netStream.Write(buffer, start, length);
			}
			catch (IOException ioe)
			{
				// Write failures surface as link failures, while flush is not wrapped, so its
				// IOException propagates unchanged.
				throw SEM.CommunicationLinkFailure(ioe);
			}
		}

		internal void flush()
		{
			m_netStream.Flush();
		}
	}
}
