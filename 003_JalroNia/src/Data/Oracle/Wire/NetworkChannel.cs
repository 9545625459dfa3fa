/*
 * Opens a TCP connection to the address and wraps it in TLS when the address uses TCPS. It then
 * sizes the socket buffers and builds a packet writer and a packet reader over the resulting
 * stream. The reader and writer share that stream and the connection context, and callers reach
 * them through the getters. Close releases the reader, then the writer, then the socket.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace JalroNia.Oracle.Wire
{	
	internal class NetworkChannel
	{
		internal const string Revision = "$Revision:   1.43.5.0  $";
		private MiviTra.Common.TcpSocketClient socket;
		private PacketWriter writer;
		private PacketReader reader;
		private ConnectionContext context;
		private int receiveTimeout;

		internal NetworkChannel(ConnectionContext connectionContext, JalroNia.Oracle.TNS.Address address, string targetHost, int timeout)
		{
			// num counts retries: socket error 10061 is retried at most five times, so there are
			// six attempts in all. Any other error, or a sixth 10061, becomes TNS error 12203.
			int num = 0;
			this.context = connectionContext;
			MiviTra.Common.TcpSocketClient tc = null;
			while (true)
			{
				try
				{
					tc = new MiviTra.Common.TcpSocketClient(address.GetHost(), address.GetPort());
					tc.NoDelay = connectionContext.Connection.TcpNoDelay;
					break;
				}
				catch (SocketException ex2)
				{
					if (ex2.ErrorCode == 10061 && num < 5)
					{
						num++;
						continue;
					}
					throw OracleExceptionFactory.CreateTnsError(12203, ex2);
				}
			}
			this.socket = tc;
			// Must run after the socket field is assigned, because SetReceiveTimeout writes to it.
			// receiveTimeout starts at 0, so a timeout of 0 leaves the socket untouched.
			this.SetReceiveTimeout(timeout);
			Stream stream = tc.GetStream();
			SslStream sslStream;
			if (address.GetProtocol() == JalroNia.Oracle.TNS.ProtocolKind.Tcps)
			{
				sslStream = new SslStream(stream, false, new RemoteCertificateValidationCallback(this.ValidateServerCertificate), null);
				X509Store certStore = connectionContext.CertStore;
				try
				{
					// The handshake offers the context store's certificates as client
					// certificates. An AuthenticationException maps to 542, and an IOException
					// wrapping socket error 10060 maps to 12170. Any other IOException becomes a
					// link failure.
					sslStream.AuthenticateAsClient(targetHost, certStore.Certificates, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
				}
				catch (AuthenticationException inner)
				{
					throw OracleExceptionFactory.CreateTnsError(542, inner);
				}
				catch (IOException ex3)
				{
					SocketException ex4 = ex3.InnerException as SocketException;
					if (ex4 != null && ex4.ErrorCode == 10060)
					{
						throw OracleExceptionFactory.CreateTnsError(12170, ex3);
					}
					throw OracleExceptionFactory.CommunicationLinkFailureWithInner(ex3);
				}
				stream = sslStream;
			}
			if (this.context.Connection.TcpSendBufferSize > 0)
			{
				tc.SendBufferSize = this.context.Connection.TcpSendBufferSize;
			}
			this.writer = new PacketWriter(this.context, stream);
			// The buffer size is never below 8192: an SDU of 2048 gives 8192, while 32767 stays
			// 32767.
			int num2 = Math.Max(this.context.SDU, 8192);
			// A setting of -1 keeps the socket's existing size, 0 applies num2, and any other
			// value is applied as given.
			if (this.context.Connection.TcpReceiveBufferSize != -1)
			{
				if (this.context.Connection.TcpReceiveBufferSize == 0)
				{
					tc.ReceiveBufferSize = num2;
				}
				else
				{
					tc.ReceiveBufferSize = this.context.Connection.TcpReceiveBufferSize;
				}
			}
			this.reader = new PacketReader(this.context, tc, stream, num2);
		}

		internal bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			// Policy errors are traced when tracing is on; the result then depends on the
			// connection's ValidateServerCertificate setting.
			if (MiviTra.Common.Tracer.TraceLevel > 0)
			{
				MiviTra.Common.Tracer.TraceCertificateErrors(certificate, chain, sslPolicyErrors);
			}
			if (!this.context.Connection.ValidateServerCertificate)
			{
				return true;
			}
			return false;
		}

		internal MiviTra.Common.TcpSocketClient GetSocket()
		{
			return this.socket;
		}

		/// <summary>
		/// The timeout is in seconds and is converted to milliseconds, so 30 becomes 30000. An
		/// unchanged value skips the socket write.
		/// </summary>
		internal void SetReceiveTimeout(int timeout)
		{
			if (timeout != this.receiveTimeout)
			{
				this.socket.ReceiveTimeout = timeout * 1000;
				this.receiveTimeout = timeout;
			}
		}

		internal PacketReader GetReader()
		{
			return this.reader;
		}

		internal PacketWriter GetWriter()
		{
			return this.writer;
		}

		internal int GetReaderState()
		{
			return this.reader.PacketType;
		}

		internal void SetWriterSequence(int sequence)
		{
			this.writer.SetSequence(sequence);
		}

		internal void SetStatistics(PacketStatistics statistics)
		{
			this.reader.Monitor = statistics;
			this.writer.SetStatistics(statistics);
		}

		/// <summary>
		/// Each part is nulled after closing, so a repeated Close does nothing; the context
		/// reference is dropped too.
		/// </summary>
		internal void Close()
		{
			if (this.reader != null)
			{
				this.reader.Close();
				this.reader = null;
			}
			if (this.writer != null)
			{
				this.writer.Close();
				this.writer = null;
			}
			if (this.socket != null)
			{
				this.socket.Close();
				this.socket = null;
			}
			this.context = null;
		}
	}
}
