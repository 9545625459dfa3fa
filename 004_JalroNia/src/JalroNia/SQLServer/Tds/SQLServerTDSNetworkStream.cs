/*
 * Wraps the socket's stream so a TLS handshake can travel inside TDS packets. While StripHeader is
 * on, Read consumes the 8-byte packet header before each incoming packet and limits reads to the
 * payload length that header gave. While WriteHeader is on, Write puts a packet header with a
 * filled-in length in front of outgoing data, and the TLS record type in the data's first byte
 * decides what is queued and what is sent at once. With both flags off, all data passes straight
 * through. Every other Stream member forwards to the socket stream.
 */
namespace JalroNia.SQLServer.Tds
{
	using System;
	using System.Data;
	using System.Data.SqlTypes;
	using System.Net.Sockets;
	using System.IO;
	using System.Security.Cryptography;
	using System.Collections;

	internal class SQLServerTDSNetworkStream : Stream
	{
		private NetworkStream m_networkStream;
		bool m_stripHeader;
		bool m_writeHeader;
		/// <summary>
		/// This counts payload bytes still due in the current incoming packet; 0 means the next
		/// Read starts by consuming a header.
		/// </summary>
		int m_bytesInPacket;
		/// <summary>
		/// One header array is reused for every outgoing packet and queued by reference, so its
		/// length bytes are rewritten in place before each send.
		/// </summary>
		byte[] m_header = {0x12,  /* type */
			               0x01,  /* status */
			               0x00,  /* length - 2 bytes */
			               0x00,
			               0x00,  /* channel */
			               0x00,
			               0x00,  /* packet */
			               0x00}; /* window */

		// summary:
		//   TDS only sends this header. If the server sends back this header, the stream 
		//   will contain a 8-byte header followed by TLS payload.
		private ArrayList m_buffers;
		const byte TLS_CHANGE_CHIPHER = 0x14; // 20
		const byte TLS_ALERT = 0x15; // 21
		const byte TLS_HANDSHAKE = 0x16; // 22
		const byte TLS_APP_DATA = 0x17; // 23

		// This is the first byte of a new SSL version 2 hello message
		// indicating compatible SSL versions.
		const byte SSL_V2_HELLO = 0x80;
		/// <summary>
		/// This is set once a change-cipher record is written; after that, handshake records go
		/// straight out instead of being queued.
		/// </summary>
		private bool encrypted = false;
		/// <summary>
		/// This is the running total of header plus payload, stored high byte first in header bytes
		/// 2 and 3.
		/// </summary>
		private int m_totalLength = 0;

		public SQLServerTDSNetworkStream (System.Net.Sockets.TcpClient tcpClient)
		{
			m_networkStream = tcpClient.GetStream();
			m_buffers = new ArrayList();
		}


		public bool StripHeader
		{
			set
			{
				m_stripHeader = value;
			}
		}


		public bool WriteHeader
		{
			set
			{
				m_writeHeader = value;
			}
		}


		public override int Read (byte [] buffer, int offset, int size)
		{
			if (m_stripHeader)
			{
				// The header is read as two skipped bytes, then two length bytes with the high
				// byte first, then four more skipped bytes. The length includes the header itself,
				// so 8 is taken off; for example, 0x01,0x00 gives 256, leaving 248 payload bytes.
				if (m_bytesInPacket == 0)
				{
					m_networkStream.ReadByte();
					m_networkStream.ReadByte();
					m_bytesInPacket = m_networkStream.ReadByte() << 8;
					m_bytesInPacket += m_networkStream.ReadByte();
					m_bytesInPacket -= 8;

					m_networkStream.ReadByte();
					m_networkStream.ReadByte();
					m_networkStream.ReadByte();
					m_networkStream.ReadByte();				
				}
			}
			
			// The read is capped at what remains of the packet, so the next header is never handed
			// to the caller as payload. With 248 bytes left and a size of 4096, at most 248 bytes
			// are read.
			int result = m_networkStream.Read(buffer, offset, (m_stripHeader && m_bytesInPacket > 0 && size > m_bytesInPacket) ? m_bytesInPacket : size);
			
			if (m_stripHeader)
			{
				if (m_bytesInPacket > 0)
				{
					m_bytesInPacket -= result;
					// This clamps at zero so the next call starts by reading a fresh header.
					if (m_bytesInPacket < 0)
						m_bytesInPacket = 0;
				}	
			}
			
			return result;
		}


		/// <summary>
		/// Sends the queued pieces in order, nulling each slot as it goes, then empties the queue
		/// so the next Write starts a new packet with the header.
		/// </summary>
		void writeBuffers()
		{
			if (m_buffers.Count > 0)
			{
				for (int i = 0; i < m_buffers.Count; i++)
				{
					byte[] b = (byte[])m_buffers[i];
					m_buffers[i] = null;
					m_networkStream.Write(b, 0 /* offset */, b.Length);
				}

				m_buffers.Clear();
			}
		}


		public override void Write (byte [] buffer, int offset, int size)
		{
			if (m_writeHeader)
			{
                byte[] header = null;
				// if this is the first packet
				if (m_buffers.Count == 0)
				{
					// For the first piece of a packet, the length is the payload plus the 8 header
					// bytes. For example, a 300-byte record gives 308, written as 0x01 and 0x34.
					m_totalLength = size + 8;

					m_header[2] = (byte) ((m_totalLength & 0xff00) >> 8);
					m_header[3] = (byte) (m_totalLength & 0xff);
					m_buffers.Add(m_header);
				}
				else // this is a subsequent, so change the length in the packet header
				{
					m_totalLength += size;

					m_header[2] = (byte) ((m_totalLength & 0xff00) >> 8);
					m_header[3] = (byte) (m_totalLength & 0xff);
				}				

				byte msgType = buffer[0];

				// The TLS record type in the first byte decides whether the data is queued behind
				// the header or written at once.
				switch (msgType)
				{
					case TLS_HANDSHAKE: // Client hello, server hello, key exchange, and finish message during handshake phase
						// Once change-cipher has been seen, handshake records are sent right after
						// whatever is queued, with no copy kept.
						if (encrypted) // already encrypted => use encrypted channel
						{
							if (m_buffers.Count > 0) // flush out the prelogin message
							{
								writeBuffers();
							}

							m_networkStream.Write(buffer, offset, size);
							m_networkStream.Flush();
						}
						else // not yet encrypted
						{
							header = new byte[size];
							Array.Copy(buffer, offset, header, 0, size);
							// queue a copy of the handshake message behind the packet header
							m_buffers.Add(header);
						}
						break;

					case TLS_ALERT: // TLS Alerts can come at any time during the handshake
					case TLS_APP_DATA: // TLS app data used for the login before DONE recvd on automatic end of SSL
					case SSL_V2_HELLO: // v2 supports SSL
						// Must flush what we might back up since we won't back up these messages
						// as we need to set up the SSL.
						if (m_buffers.Count > 0)
						{
							// The header queued above is sent first, so the record written next
							// follows it on the wire as that packet's payload.
							writeBuffers();
						}
						m_networkStream.Write(buffer, offset, size);
						m_networkStream.Flush();
						break;

					case TLS_CHANGE_CHIPHER: // Indicates the handshake phase is complete
						// This marks the stream as encrypted, but the record itself is still
						// queued behind the header and sent by the flush below.
						encrypted = true;
						header = new byte[size];
						Array.Copy(buffer, offset, header, 0, size);
						m_buffers.Add(header);
						break;

					default: // In pre-login (before handshake) client does not sent TLS, just TDS
						header = new byte[size];
						Array.Copy(buffer, offset, header, 0, size);
						m_buffers.Add(header);
						break;
				}

				// Every header-mode Write ends with the queue sent, so each call produces one
				// header followed by its payload on the wire.
				if (m_buffers.Count > 0)
				{
					writeBuffers();
				}
			}
			else
			{
				// With WriteHeader off, as during prelogin and after the handshake, bytes go out
				// unchanged.
				m_networkStream.Write(buffer, offset, size);
			}

			return;
		}


		// override Stream properties
		public override bool CanRead
		{
			get
			{
				return m_networkStream.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return m_networkStream.CanSeek;
			}
		}

		public override bool CanTimeout
		{
			get
			{
				return m_networkStream.CanTimeout;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return m_networkStream.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				return m_networkStream.Length;
			}
		}

		public override long Position
		{
			get
			{
				return m_networkStream.Position;
			}
			set
			{
				m_networkStream.Position = value;
			}
		}

		public override int ReadTimeout
		{
			get
			{
				return m_networkStream.ReadTimeout;
			}
			set
			{
				m_networkStream.ReadTimeout = value;
			}
		}

		public override int WriteTimeout
		{
			get
			{
				return m_networkStream.WriteTimeout;
			}
			set
			{
				m_networkStream.WriteTimeout = value;
			}
		}


		// (possibly overriden) methods on NetworkStream that are not overridden in Stream
	
		public override IAsyncResult BeginRead (byte [] buffer, int offset, int size, AsyncCallback callback, Object state)
		{
			return m_networkStream.BeginRead( buffer, offset, size, callback, state);
		}

		public override IAsyncResult BeginWrite (byte [] buffer, int offset, int size, AsyncCallback callback, Object state)
		{
			return m_networkStream.BeginWrite( buffer, offset, size, callback, state);
		}


		/// <summary>
		/// Only the socket stream is closed; the queue and packet counters are left as they are.
		/// </summary>
		public override void Close ()
		{
			m_networkStream.Close();
		}

		
		public void Close (int timeout)
		{
			m_networkStream.Close( timeout);
		}


		public void Dispose ()
		{
			m_networkStream.Dispose();
		}


		public override int EndRead (IAsyncResult asyncResult)
		{
			return m_networkStream.EndRead( asyncResult);
		}


		public override void EndWrite (IAsyncResult asyncResult)
		{
			m_networkStream.EndWrite( asyncResult);
		}


		public override bool Equals (System.Object obj)
		{
			// Equality and the hash code come from the wrapped socket stream, not from this
			// wrapper.
			return m_networkStream.Equals( obj);
		}


		public override void Flush ()
		{
			m_networkStream.Flush();
		}


		public override int GetHashCode ()
		{
			return m_networkStream.GetHashCode();
		}


		public object GetLifetimeService ()
		{
			return m_networkStream.GetLifetimeService();
		}


		public override object InitializeLifetimeService ()
		{
			return m_networkStream.InitializeLifetimeService();
		}

		
		public override int ReadByte ()
		{
			// ReadByte and WriteByte bypass both header stripping and header writing, regardless
			// of the flags.
			return m_networkStream.ReadByte();
		}


		public override long Seek (long offset, System.IO.SeekOrigin origin)
		{
			return m_networkStream.Seek( offset, origin);
		}


		public override void SetLength (long value)
		{
			m_networkStream.SetLength( value);
		}


		public override string ToString ()
		{
			return m_networkStream.ToString();
		}


		public override void WriteByte (byte value)
		{
			m_networkStream.WriteByte( value);
		}
	}
}
