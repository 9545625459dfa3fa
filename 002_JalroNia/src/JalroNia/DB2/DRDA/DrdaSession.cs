using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// The network side of one DB2 session: the socket to the DRDA server, the request writer and
	/// the reply reader that share it, the encodings and byte order agreed with the server and
	/// the server's platform, release and manager levels learned during the login.
	/// </summary>
	internal sealed class DrdaSession
	{
		internal const int DefaultTimeOutValue = 90;

		private DRDATcpClient tcpClient;
		private PacketWriter writer;
		private DrdaDataReader reader;
		private readonly Stack<byte[]> spareBuffers = new Stack<byte[]>();
		private int socketBufferSize;

		/// <summary> The connection statistics, or null while statistics are off. </summary>
		internal DefaultSessionHandler Statistics;

		/// <summary> The key exchange and DES cipher of the encrypting security mechanisms. </summary>
		internal DRDACrypto Crypto = new DRDACrypto();

		/// <summary>
		/// Set, a text parameter keeps its declared type whatever its length; clear (as nothing
		/// sets it, and as the older AdjustTypeIfNeeded always did), a long value is promoted.
		/// </summary>
		internal bool KeepDeclaredTypes;

		internal Encoding EbcdicEncoding;
		internal Encoding ClientEncoding;
		internal Encoding ClientMBCSEncoding;
		internal Encoding ClientDBCSEncoding;

		internal int ClientSBCS = 1208;
		internal int ClientDBCS = 1200;
		internal int ClientMBCS = 1208;
		internal int ServerSBCS;
		internal int ServerMBCS;
		internal int ServerDBCS;
		private int serverDefaultSBCS;
		private int serverDefaultMBCS;
		private int serverDefaultDBCS;

		internal int AgentLevel;
		internal int SqlamLevel;
		internal int SecurityManagerLevel;
		internal int XAManagerLevel;

		internal string ServerExternalName;
		internal string ServerClassName;
		internal string ServerName;
		internal string ServerReleaseLevel;
		internal string ServerProductId;
		internal string ServerDefaultTypDefname;
		internal string ServerTypDefname;
		internal bool OverridesAreInUse;

		internal DRDAPlatform Platform;
		internal int ServerMajorVersion;
		internal int ServerMinorVersion;
		internal int ServerRelease;

		internal bool SupportsBigInt;
		internal bool SupportsFullSizeLobs;
		internal bool SupportsDescribeParam;
		internal bool SupportsArrayBinding;
		internal string CatalogSchema;
		/// <summary>A DB2 for Linux, UNIX and Windows server before version 8 (the catalog
		/// collections cast long text to LONG VARCHAR for it).</summary>
		internal bool ServerIsOldUDB;

		/// <summary>
		/// Opens the socket to the server and makes the writer and reader that use it. Both start
		/// in EBCDIC until the server's code pages are known.
		/// </summary>
		internal DrdaSession(string host, int port, int bufferSize)
		{
			try
			{
				tcpClient = new DRDATcpClient(host, port);
			}
			catch (Exception)
			{
				throw DB2Exception.CreateReasonException(DB2ExceptionReason.NO_SOCKET,
					new string[] { host, port.ToString(System.Globalization.CultureInfo.InvariantCulture) });
			}

			socketBufferSize = bufferSize > 0 ? bufferSize : 32767;
			tcpClient.ReceiveBufferSize = socketBufferSize;
			tcpClient.SendBufferSize = socketBufferSize;
			tcpClient.NoDelay = true;
			tcpClient.ReceiveTimeout = DefaultTimeOutValue * 1000;

			EbcdicEncoding = Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(500));
			ClientEncoding = Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(ClientSBCS));
			ClientMBCSEncoding = Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(ClientMBCS));
			ClientDBCSEncoding = Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(ClientDBCS));

			writer = new PacketWriter(this, EbcdicEncoding);
			reader = new DrdaDataReader(this, tcpClient, EbcdicEncoding, socketBufferSize);
		}

		internal PacketWriter Writer
		{
			get { return writer; }
		}

		internal DrdaDataReader Reader
		{
			get { return reader; }
		}

		internal DRDATcpClient Socket
		{
			get { return tcpClient; }
		}

		/// <summary> Another reader of the session's socket, decoding in the server's encoding. </summary>
		internal DrdaDataReader CreateReader()
		{
			return new DrdaDataReader(this, tcpClient, ServerEncoding, socketBufferSize);
		}

		/// <summary> True when the server's numbers come in big-endian byte order. </summary>
		internal bool IsBigEndian
		{
			get
			{
				string name = ServerTypDefname ?? ServerDefaultTypDefname;
				if (name == null)
				{
					return true;
				}
				name = name.ToUpperInvariant();
				return !(name.Equals("QTDSQLX86") || name.Equals("QTDSQLVAX"));
			}
		}

		/// <summary> The server's single-byte encoding, EBCDIC until the server names one. </summary>
		internal Encoding ServerEncoding
		{
			get
			{
				if (ServerSBCS > 0)
				{
					return Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerSBCS));
				}
				return EbcdicEncoding;
			}
		}

		/// <summary> Hands out a buffer of the socket buffer's size. </summary>
		internal byte[] RentBuffer()
		{
			lock (spareBuffers)
			{
				if (spareBuffers.Count > 0)
				{
					return spareBuffers.Pop();
				}
			}
			return new byte[socketBufferSize];
		}

		/// <summary> Takes back a buffer handed out by RentBuffer. </summary>
		internal void ReturnBuffer(byte[] buffer)
		{
			if (buffer != null && buffer.Length == socketBufferSize)
			{
				lock (spareBuffers)
				{
					spareBuffers.Push(buffer);
				}
			}
		}

		/// <summary> Sends the bytes of a request. </summary>
		internal void Send(byte[] buffer, int offset, int count)
		{
			tcpClient.GetStream().Write(buffer, offset, count);
		}

		/// <summary>
		/// Stores the server's code pages, the first time as its defaults; a later reply that
		/// names other ones marks the overrides as in use.
		/// </summary>
		internal void SetServerCodePages(int sbcs, int mbcs, int dbcs)
		{
			if (sbcs > 0) ServerSBCS = sbcs;
			if (mbcs > 0) ServerMBCS = mbcs;
			if (dbcs > 0) ServerDBCS = dbcs;
			if (serverDefaultSBCS == 0 && serverDefaultMBCS == 0 && serverDefaultDBCS == 0)
			{
				serverDefaultSBCS = ServerSBCS;
				serverDefaultMBCS = ServerMBCS;
				serverDefaultDBCS = ServerDBCS;
			}
			else
			{
				OverridesAreInUse = true;
			}
		}

		/// <summary> Puts the code pages and type definition back to the server defaults. </summary>
		internal void ResetOverrides()
		{
			if (OverridesAreInUse)
			{
				ServerSBCS = serverDefaultSBCS;
				ServerMBCS = serverDefaultMBCS;
				ServerDBCS = serverDefaultDBCS;
				ServerTypDefname = ServerDefaultTypDefname;
			}
		}

		/// <summary>
		/// Reads the release from the server's product id (pppvvrrm: version, release,
		/// modification).
		/// </summary>
		internal void SetProductId(string productId)
		{
			ServerProductId = productId;
			if (productId == null || productId.Length < 8)
			{
				return;
			}
			int value;
			if (Int32.TryParse(productId.Substring(3, 2), out value)) ServerMajorVersion = value;
			if (Int32.TryParse(productId.Substring(5, 2), out value)) ServerMinorVersion = value;
			if (Int32.TryParse(productId.Substring(7, 1), out value)) ServerRelease = value;
		}

		/// <summary>
		/// Chooses the platform and what it supports from the server class name; a name that
		/// isn't one of DB2's platforms is taken as DB2 for Windows.
		/// </summary>
		internal void SetServerInfo()
		{
			string name = ServerClassName == null ? String.Empty : ServerClassName.ToUpperInvariant();
			bool current = ServerMajorVersion >= 8;
			CatalogSchema = "SYSCAT";
			switch (name)
			{
			case "QDB2/LINUX":
				Platform = DRDAPlatform.LINUX;
				break;
			case "QDB2/LINUX390":
				Platform = DRDAPlatform.LINUX390;
				break;
			case "QDB2/6000":
				Platform = DRDAPlatform.AIX;
				break;
			case "QDB2/SUN":
				Platform = DRDAPlatform.SUN;
				break;
			case "QDB2/HPUX":
				Platform = DRDAPlatform.HPUX;
				break;
			case "QDB2":
				Platform = DRDAPlatform.MVS;
				CatalogSchema = "SYSIBM";
				SupportsFullSizeLobs = true;
				SupportsDescribeParam = true;
				SupportsBigInt = current;
				return;
			case "QAS":
				Platform = DRDAPlatform.AS400;
				CatalogSchema = "QSYS2";
				SupportsBigInt = true;
				if (ServerMajorVersion == 5 && ServerMinorVersion > 1)
				{
					SupportsDescribeParam = true;
					SupportsFullSizeLobs = true;
				}
				return;
			default:
				Platform = DRDAPlatform.NT;
				break;
			}
			SupportsFullSizeLobs = current;
			SupportsDescribeParam = current;
			SupportsBigInt = current;
			SupportsArrayBinding = current && Platform != DRDAPlatform.LINUX390;
			if (!current)
			{
				SqlamLevel = Math.Min(SqlamLevel, 5);
				ServerIsOldUDB = Platform != DRDAPlatform.LINUX390;
			}
		}

		/// <summary> Closes the reader and the socket. </summary>
		internal void Close()
		{
			try
			{
				if (reader != null)
				{
					reader.Close();
				}
				else if (tcpClient != null)
				{
					tcpClient.Close();
				}
			}
			catch (System.IO.IOException)
			{
			}
			reader = null;
			tcpClient = null;
		}
	}
}
