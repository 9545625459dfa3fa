using System;

namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// The login message (packet type 2): the TDS 5.0 login record, fixed-width fields each
	/// followed by its used length, then the client's CAPABILITY token. Integers and floats are
	/// asked for big-endian, as TdsReader and TdsWriter use them. The server answers with
	/// ENVCHANGE, messages, LOGINACK and DONE; a refused login comes back as an error message.
	/// </summary>
	internal class TdsLoginRequest : TdsSession
	{
		private readonly string _host;
		private readonly string _user;
		private readonly string _password;
		private readonly string _application;
		private readonly string _server;
		private readonly string _language;
		private readonly string _charset;
		private readonly int _packetSize;

		internal TdsLoginRequest(TdsConnection transport, string host, string user, string password,
			string application, string server, string language, string charset, int packetSize)
			: base(transport, ProtocolConstants.PacketLogin)
		{
			_host = host;
			_user = user;
			_password = password;
			_application = application;
			_server = server;
			_language = language;
			_charset = charset;
			_packetSize = packetSize;
		}

		internal override void Run()
		{
			SendRequest();
			ReadResponse();
		}

		protected override void WriteRequest()
		{
			BeginRequest();
			WriteField(_host, 30);				// lhostname
			WriteField(_user, 30);				// lusername
			WriteField(_password, 30);			// lpw
			WriteField(System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), 30);	// lhostproc
			Writer.WriteByte(2);				// lint2: big-endian
			Writer.WriteByte(0);				// lint4: big-endian
			Writer.WriteByte(6);				// lchar: ASCII
			Writer.WriteByte(4);				// lflt: IEEE big-endian
			Writer.WriteByte(8);				// ldate: big-endian
			Writer.WriteByte(1);				// lusedb
			Writer.WriteByte(0);				// ldmpld
			Writer.WriteByte(0);				// linterfacespare
			Writer.WriteByte(0);				// ltype
			Writer.WriteInt32(0);				// lbufsize
			Writer.WriteBytes(new byte[3]);		// lspare
			WriteField(_application, 30);		// lappname
			WriteField(_server, 30);			// lservname
			// lrempw: one remote password entry (no server name, the login password).
			byte[] remote = new byte[255];
			byte[] password = Writer.Encoding.GetBytes(_password ?? "");
			int remoteLength = Math.Min(password.Length, 253);
			remote[0] = 0;
			remote[1] = (byte)remoteLength;
			Array.Copy(password, 0, remote, 2, remoteLength);
			Writer.WriteBytes(remote);
			Writer.WriteByte(remoteLength + 2);
			Writer.WriteBytes(new byte[] { 5, 0, 0, 0 });	// ltdsversion
			WriteField("JalroNia", 10);			// lprogname
			Writer.WriteBytes(new byte[] { 15, 0, 0, 0 });	// lprogvers
			Writer.WriteByte(0);				// lnoshort
			Writer.WriteByte(14);				// lflt4: IEEE big-endian
			Writer.WriteByte(16);				// ldate4: big-endian
			WriteField(_language, 30);			// llanguage
			Writer.WriteByte(1);				// lsetlang
			Writer.WriteInt16(0);				// loldsecure
			Writer.WriteByte(0);				// lseclogin
			Writer.WriteByte(0);				// lsecbulk
			Writer.WriteByte(0);				// lhalogin
			Writer.WriteBytes(new byte[6]);		// lhasessionid
			Writer.WriteInt16(0);				// lsecspare
			WriteField(_charset, 30);			// lcharset
			Writer.WriteByte(1);				// lsetcharset
			WriteField(_packetSize.ToString(), 6);	// lpacketsize
			Writer.WriteBytes(new byte[4]);		// ldummy
			// CAPABILITY: the request and response bitmaps. Of the requests only wide tables (bit
			// 59) is asked for: with it the server describes columns in ROWFMT2, which names each
			// column's table, and takes parameters in PARAMFMT2.
			Writer.WriteByte(ProtocolConstants.TokenCapability);
			Writer.WriteInt16(2 + 14 + 2 + 14);
			Writer.WriteByte(1);
			Writer.WriteByte(14);
			byte[] requests = new byte[14];
			requests[14 - 1 - 59 / 8] = 1 << (59 % 8);
			Writer.WriteBytes(requests);
			Writer.WriteByte(2);
			Writer.WriteByte(14);
			Writer.WriteBytes(new byte[14]);
		}

		/// <summary>
		/// A field of the login record: the text cut or zero-padded to its width, then its used
		/// length in one byte.
		/// </summary>
		private void WriteField(string value, int width)
		{
			byte[] field = new byte[width];
			byte[] bytes = Writer.Encoding.GetBytes(value ?? "");
			int length = Math.Min(bytes.Length, width);
			Array.Copy(bytes, field, length);
			Writer.WriteBytes(field);
			Writer.WriteByte(length);
		}
	}
}
