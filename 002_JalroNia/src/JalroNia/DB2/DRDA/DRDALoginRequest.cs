namespace JalroNia.DB2.DRDA
{
	using System;
	using System.Text;
	using MiviTra.Utility;

	/// <summary>
	/// This class understands how to build a LOGONREQUEST. This
	/// class is also responsible for processing  the
	/// LOGONRESPONSE replies.
	/// </summary>
	internal class DRDALoginRequest : DRDARequest
	{
		private const string footprint = "$Revision:   1.26  $";

		/// <summary>DSS request type and chaining flags</summary>
		private const int DSS_RQSDSS = 1;
		private const int DSS_CHAINED = 0x40;
		private const int DSS_UNCHAINED = 0;

		// DDM code points and values used by this request
		private const short CP_EXCSAT = 0x1041;
		private const short CP_EXCSATRD = 0x1443;
		private const short CP_ACCSECRD = 0x14AC;
		private const short CP_SECCHKRM = 0x1219;
		private const short CP_RDBINTTKN = 0x2103;
		private const short CP_RDBALWUPD = 0x211A;
		private const short CP_STTSTRDEL = 0x2120;
		private const short CP_STTDECDEL = 0x2121;
		private const short CP_PKGDFTCST = 0x2125;
		private const short CP_IPADDR = 0x11E8;
		private const short CP_SRVLST = 0x244E;
		private const short CP_STRDELAP = 0x2426;
		private const short CP_DECDELPRD = 0x243C;
		private const byte DDM_TRUE = 0xF1;

		// instance variables
		internal bool useXAMGR;
		private string username;
		private string password;
		private string newPassword;
		internal DRDASecMec secMec;
		/// <summary>for interrupts</summary>
		internal byte[] interruptToken;
		/// <summary>for interrupts</summary>
		internal string interruptHost;
		/// <summary>for interrupts</summary>
		internal int interruptPort;
		/// <summary>for userid and encypted password DRDA security mechanism</summary>
		internal byte[] serverSecToken;

		internal DRDALoginRequest(DB2ConnectionImpl conn, DRDACommunication commObj,
			DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer) : base(conn, commObj, reader, writer)
		{
			username = conn.UserID;
			password = conn.Password;
			newPassword = conn.NewPassword;
			// The database name is uppercased once here and reused by every RDBNAM written.
			m_database = conn.Database.ToUpper();
			useXAMGR = connImpl.Enlist;
			secMec = conn.SecMec;
			// A password is required for every mechanism except USRIDONL, and a user id always.
			if (secMec != DRDASecMec.USRIDONL)
				if (password == null || password.Length == 0)
					throw DB2Exception.create(DB2ExceptionReason.PWD_MISSING);
			if (username == null || username.Length == 0)
				throw DB2Exception.create(DB2ExceptionReason.UID_MISSING);
		}

		/// <summary>
		/// submit the request through the socket before going to the actual
		/// set of instructions.  This applies for the LOGIN REQUEST because
		/// it needs to check to see if the XA manager is available from the server before
		/// continuing
		/// </summary>
		/// <param name="timeout">the value in seconds</param>
		/// <returns> True if the request is succesful.
		/// Otherwise throw an exception.</returns>
		internal override bool submitRequest(int timeout)
		{
			try
			{
				// initialize the XA Manager level to 0
				comm.XAMGRLevel = 0;
				// When XA is wanted, EXCSAT is sent alone so the server's MGRLVLLST can be read
				// before anything else goes out.
				if (useXAMGR) {
					// first try with XAMGR
					writeEXCSAT (false);
					base.submitRequest(timeout);
					processReply();
				}
				// the check on XAManager level must be done before
				// doing the EXCSAT
				if (comm.XAMGRLevel == 0) {
					this.useXAMGR = false;
					writeEXCSAT(true);
				}
				// For the clear-text mechanisms, ACCSEC is chained with SECCHK and ACCRDB into one
				// flow. The encrypted mechanisms need ACCSEC's reply first, because SECCHK builds
				// its key from the server token read in processCodePoint.
				if ((secMec == DRDASecMec.USRIDPWD
						|| secMec == DRDASecMec.USRIDNWPWD
						|| secMec == DRDASecMec.USRIDONL))
					writeACCSEC(true);
				else {
					writeACCSEC (false);
					base.submitRequest (timeout);
					processReply ();
				}
				writeSECCHK ();
				writeACCRDB ();
				base.submitRequest (timeout);
				connImpl.allowReconnect = false;
			}
			catch (UtilException e)
			{
				throw e;
			}
			return true;
		}


		/// <summary>
		/// write the Exchange Server Attribute
		/// <para>Command Instance Event</para>
		/// <para>Required Object Parameter:Manager Level List
		///       PREPARATION</para>
		/// </summary>
		protected void writeEXCSAT(bool chainCommit)
		{
			int LengthPos_exchangeattributes;
			// EXCSAT is chained only when it opens the combined login flow. Unchained, it gets its
			// own reply.
			if (chainCommit)
				LengthPos_exchangeattributes = writer.writePacketHeader (
					DSS_RQSDSS,
					DSS_CHAINED);
			else
				LengthPos_exchangeattributes = writer.writePacketHeader (
					DSS_RQSDSS,
					DSS_UNCHAINED);
			int LengthPos_excsat = writer.writeCodePoint(CP_EXCSAT);
			string exname = this.DEFAULT_CNSTKN;
			int LengthPos_nocode = writer.writeCodePoint(DRDAConst.CP_EXTNAM);
			writer.writeString(exname);
			writer.writeCodePointLength(LengthPos_nocode);

			int codepoint_mgrlvllst = writer.writeCodePoint(DRDAConst.CP_MGRLVLLST);
			writer.writeInt16(DRDAConst.CP_AGENT);
			writer.writeInt16(7);
			writer.writeInt16(DRDAConst.CP_SQLAM);
			writer.writeInt16(7);
			writer.writeInt16(DRDAConst.CP_CMNTCPIP);
			writer.writeInt16(5);
			writer.writeInt16(DRDAConst.CP_RDB);
			writer.writeInt16(7);
			writer.writeInt16(DRDAConst.CP_SECMGR);
			writer.writeInt16(7);
			// XAMGR is listed only while XA is being negotiated, so the fallback EXCSAT omits it.
			if (useXAMGR) {
				writer.writeInt16 (DRDAConst.CP_XAMGR);
				writer.writeInt16 (7);
			}
			writer.writeCodePointLength(codepoint_mgrlvllst);

			string procname = "JALRONIA.NET";

			int LengthPos_procname = writer.writeCodePoint(DRDAConst.CP_SRVCLSNM);
			writer.writeString(procname);
			writer.writeCodePointLength(LengthPos_procname);

			string proctkn = this.DEFAULT_CNSTKN;

			int LengthPos_proctkn = writer.writeCodePoint(DRDAConst.CP_SRVNAM);
			writer.writeString(proctkn);
			writer.writeCodePointLength(LengthPos_proctkn);

			string procvers = PROVIDERVERSION;

			int LengthPos_procvers = writer.writeCodePoint(DRDAConst.CP_SRVRLSLV);
			writer.writeString(procvers);
			writer.writeCodePointLength(LengthPos_procvers);

			writer.writeCodePointLength(LengthPos_excsat);
			writer.writePacketLength(LengthPos_exchangeattributes);
		}

		/// <summary>
		/// write the Access Security Attribute to the server
		/// <para>Command Instance Event
		/// Command-Checking Event</para>
		/// <para>Requried Object and Parameters:
		///       Security Mechanism</para>
		/// <para>Optional Object IF TARGET SERVER SUPPORTS IT
		///       Security Token (USRENCPWD or EUSRIDPWD or EUSRIDNWPWD)</para>
		/// <para>Access Rule Checked at Bind Time:  V;2
		/// PREPARATION</para>
		/// </summary>
		protected void writeACCSEC(bool chained)
		{
			int LengthPos_accesssecurity;

			if (chained)
				LengthPos_accesssecurity = writer.writePacketHeader(DSS_RQSDSS, DSS_CHAINED);
			else
				LengthPos_accesssecurity = writer.writePacketHeader(DSS_RQSDSS, DSS_UNCHAINED);

			int LengthPos_accsec = writer.writeCodePoint(DRDAConst.CP_ACCSEC);
			// 6 is 2 length bytes, 2 code point bytes and the 2-byte mechanism value.
			writer.writeInt16(6);
			writer.writeInt16(DRDAConst.CP_SECMEC);
			writer.writeInt16((short)secMec);
			switch( secMec )
			{
			case DRDASecMec.USRENCPWD:
			case DRDASecMec.EUSRIDPWD:
			case DRDASecMec.EUSRIDNWPWD:
				int LengthPos_sectoken = writer.writeCodePoint(DRDAConst.CP_SECTKN);
				writer.writeBytes(comm.SecDHCalculateClientSessionKey().getBytes());
				writer.writeCodePointLength(LengthPos_sectoken);
				// RDBNAM is padded to at least 18 characters after a 4-byte length and code point
				// header. "SAMPLE" gives 22, and a 20-character name gives 24.
				writer.writeInt16(Math.Max(22, this.DataBase.Length+4));
				writer.writeInt16(DRDAConst.CP_RDBNAM);
				writer.writeString(this.DataBase.PadRight(Math.Max(18, this.DataBase.Length)));
				break;
			}   // end switch
			writer.writeCodePointLength(LengthPos_accsec);

			writer.writePacketLength(LengthPos_accesssecurity);
		}
		/// <summary>
		/// write the Security check to the server
		/// <para>Command Instance Event</para>
		/// <para>Required Object and Parameters :  Security Mechanism
		///       User ID (USRIDNWPWD, USRIDONL, USRENCPWD, or USRIDPWD)</para>
		/// <para>Required Object IF REQUIRED BY SECURITY MECHANISM
		///       Password (USRIDNWPWD, USRIDPWD)
		///       New Password (USRIDNWPWD)</para>
		/// <para>Optional Object IF SUPPORTED BY SENDER AND TARGET SERVER
		///       Encrypted UserID (USRENCPWD, EUSRIDPWD, EUSRIDNWPWD)
		///       Encrypted Password Token (USRENCPWD, EUSRIDPWD, USRIDNWPWD)
		///       Encrypted New Password (EUSRIDNWPWD, )</para>
		/// <para>Access Rule Checked at Bind Time:  V;3</para>
		/// <para>PREPARATION</para>
		/// </summary>
		protected void writeSECCHK()
		{
			string user = username;
			// The uppercased id is also the USRENCPWD init vector source, so what is encrypted and
			// the vector stay consistent.
			if (comm.ServerType == DRDAPlatform.MVS)
				user = username.ToUpper();

			// SECCHK is chained so that ACCRDB, which ends the chain unchained, goes in the same
			// flow.
			int LengthPos_secchk = writer.writePacketHeader(DSS_RQSDSS, DSS_CHAINED);

			int LengthPos_csecchk = writer.writeCodePoint(DRDAConst.CP_SECCHK);
			writer.writeInt16(Math.Max(22, DataBase.Length + 4));
			writer.writeInt16(DRDAConst.CP_RDBNAM);
			writer.writeString(DataBase.PadRight(Math.Max(18, DataBase.Length)));

			writer.writeInt16(6);
			writer.writeInt16(DRDAConst.CP_SECMEC);
			writer.writeInt16((short)secMec);

			if (secMec == DRDASecMec.USRIDNWPWD
					|| secMec == DRDASecMec.USRIDONL
					|| secMec == DRDASecMec.USRENCPWD
					|| secMec == DRDASecMec.USRIDPWD) {
				int LengthPos_user = writer.writeCodePoint(DRDAConst.CP_USRID);
				writer.writeString(user);
				writer.writeCodePointLength(LengthPos_user);
			}
			if (secMec == DRDASecMec.USRIDNWPWD ||
					secMec == DRDASecMec.USRIDPWD) {
				int LengthPos_password = writer.writeCodePoint(DRDAConst.CP_PASSWORD);
				writer.writeString(password);
				writer.writeCodePointLength(LengthPos_password);
			}

			if (secMec == DRDASecMec.USRIDNWPWD) {
				int LengthPos_newpass = writer.writeCodePoint(DRDAConst.CP_NEWPASSWORD);
				writer.writeString(newPassword);
				writer.writeCodePointLength (LengthPos_newpass);
			}

			if (secMec == DRDASecMec.EUSRIDNWPWD ||
					secMec == DRDASecMec.EUSRIDPWD ||
					secMec == DRDASecMec.USRENCPWD) {
				// now encrypt the password with DES encryption
				comm.SecDHCalculateSharedSessionKey ();
				comm.SecDeriveDESKey (comm.SecSharedSessionKey.getBytes ());
				UtilTextDESEncryption crypt;
				// The EUSRID mechanisms take the vector from the server token of the ACCSEC reply.
				// USRENCPWD takes it from the EBCDIC bytes of the user id.
				if (secMec != DRDASecMec.USRENCPWD)
					comm.SecDeriveDESInitVector (serverSecToken);
				else {
					byte[] userTemp = comm.EbcdicEncoding.GetBytes (user);
					comm.SecDeriveDESInitVector (userTemp);
				}
				crypt = new UtilTextDESEncryption (comm.SecDESKey, comm.SecDESInitVector);
				// USRENCPWD already sent the user id in clear above, so only the password token
				// follows.
				if (secMec != DRDASecMec.USRENCPWD) {
					int token_length_usr = writer.writeCodePoint (DRDAConst.CP_SECTKN);
					writer.writeBytes(crypt.DES_Encrypt(user, comm.EbcdicEncoding));
					writer.writeCodePointLength (token_length_usr);
				}
				int token_length_pwd = writer.writeCodePoint (DRDAConst.CP_SECTKN);
				writer.writeBytes(crypt.DES_Encrypt(password, comm.EbcdicEncoding));
				writer.writeCodePointLength (token_length_pwd);
				if (secMec == DRDASecMec.EUSRIDNWPWD) {
					int token_length_newpwd = writer.writeCodePoint (DRDAConst.CP_SECTKN);
					writer.writeBytes(crypt.DES_Encrypt(newPassword, comm.EbcdicEncoding));
					writer.writeCodePointLength (token_length_newpwd);
				}
			}
			writer.writeCodePointLength(LengthPos_csecchk);
			writer.writePacketLength(LengthPos_secchk);
		}
		/// <summary>
		/// write the Access to RDB command
		/// <para>Command Instance Event</para>
		/// <para>Required Object Parameter:  RDB Access Managerm,
		///       RDB Name, Product Specific Data
		///       PREPARATION</para>
		/// </summary>
		protected void writeACCRDB()
		{
			int LengthPos_accessdb = writer.writePacketHeader(DSS_RQSDSS, DSS_UNCHAINED);
			int LengthPos_accrdb = writer.writeCodePoint(DRDAConst.CP_ACCRDB);
			writer.writeInt16(6);
			writer.writeInt16(DRDAConst.CP_RDBACCCL);
			writer.writeInt16(DRDAConst.CP_SQLAM);
			// 23 is the 4-byte header plus the 19 bytes that writeCorrelationToken must emit.
			writer.writeInt16(23);
			writer.writeInt16(DRDAConst.CP_CRRTKN);
			writeCorrelationToken();
			// RDBNAM as DataBase name set by user, database name client supports max 18 bytes
			writer.writeInt16(Math.Max(22, this.DataBase.Length+4));
			writer.writeInt16(DRDAConst.CP_RDBNAM);
			writer.writeString(this.DataBase.PadRight(Math.Max(18, this.DataBase.Length)));

			// 12 is the 4-byte header plus the 8-character padded product id.
			writer.writeInt16 (12);
			writer.writeInt16 (DRDAConst.CP_PRDID);
			writer.writeString (this.DEFAULT_CNSTKN.PadRight (8));
			// The length is the typedef name plus its 4-byte header.
			writer.writeInt16 (this.QTDSQLX86.Length + 4);
			writer.writeInt16 (DRDAConst.CP_TYPDEFNAM);
			writer.writeString (QTDSQLX86);

			// table 86, Targeted Return Data formats - SBCS/DBCS/MBCS fields only
			writer.writeInt16 (22);
			writer.writeInt16 (DRDAConst.CP_TYPDEFOVR);
			writer.writeInt16 (6);
			// The 22 before TYPDEFOVR is its 4-byte header plus three 6-byte CCSID entries.
			writer.writeInt16(DRDAConst.CP_CCSIDSBC);
			writer.writeInt16(comm.ClientSBCS);
			writer.writeInt16(6);
			writer.writeInt16(DRDAConst.CP_CCSIDDBC);
			writer.writeInt16(comm.ClientDBCS);
			writer.writeInt16(6);
			writer.writeInt16(DRDAConst.CP_CCSIDMBC);
			writer.writeInt16(comm.ClientMBCS);

			// updates allowed on the database
			writer.writeInt16 (5);
			// 5 is the 4-byte header plus the single DDM_TRUE byte.
			writer.writeInt16 (CP_RDBALWUPD);
			writer.writeUInt8 (DDM_TRUE);

			// statement decimal delimiter: period
			writer.writeInt16 (6);
			writer.writeInt16 (CP_STTDECDEL);
			writer.writeInt16 (CP_DECDELPRD);

			// statement string delimiter: apostrophe
			writer.writeInt16 (6);
			writer.writeInt16 (CP_STTSTRDEL);
			writer.writeInt16 (CP_STRDELAP);

			writer.writeCodePointLength(LengthPos_accrdb);
			writer.writePacketLength(LengthPos_accessdb);
		}

		/// <summary>
		/// Set the state of the lengths and codepoints based on the byte code
		/// stream received of the request from the DB2 server.
		/// </summary>
		/// <param name="codePoint"></param>
		/// <param name="length"></param>
		/// <returns> True, always, unless class not handled so pass to parent class</returns>
		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
				switch (codePoint)
				{

				// Nothing is read here, so the parameters inside these replies arrive through
				// their own cases.
				case  CP_EXCSATRD:
				case  CP_ACCSECRD:
					break;

				case CP_SECCHKRM:
				case DRDAConst.CP_ACCRDBRM:
					comm.ResetOverrides();
					break;
				case  DRDAConst.CP_EXTNAM:
					comm.ServerExternalName = reader.readString(length);
					break;
				case  DRDAConst.CP_PRDID:
					comm.ServerProductID = reader.readString(length);
					StringBuilder major = new StringBuilder();
					StringBuilder minor = new StringBuilder();
					// Characters 3-4 hold the major version and 5-6 the minor, with a leading zero
					// dropped. "0907" there gives 9 and 7, and "1005" gives 10 and 5. The id needs
					// at least 7 characters.
					if (comm.ServerProductID.Substring(3,1).CompareTo("0") != 0)
					{
						major.Append(comm.ServerProductID.Substring(3,2));
					}
					else if (comm.ServerProductID.Substring(4,1).CompareTo("0") != 0)
					{
						major.Append(comm.ServerProductID.Substring(4,1));
					}
					if (comm.ServerProductID.Substring(5,1).CompareTo("0") != 0)
					{
						minor.Append(comm.ServerProductID.Substring(5,2));
					}
					else if (comm.ServerProductID.Substring(6,1).CompareTo("0") != 0)
					{
						minor.Append(comm.ServerProductID.Substring(6,1));
					}
					// An all-zero pair yields "0" so Convert.ToInt32 never sees an empty string.
					if (minor.Length == 0)
						minor.Append('0');
					if (major.Length == 0)
						major.Append('0');
					comm.ServerMajorVersion = Convert.ToInt32(major.ToString());
					comm.ServerMinorVersion = Convert.ToInt32(minor.ToString());
					break;
				case  DRDAConst.CP_SECCHKCD:
					int code = reader.readInt8();
					string msg = "";
					if (code != 0)
					{
						// The code byte is already read, so one less remains.
						reader.readAndDiscardBytes(length - 1);
						// Codes not listed leave the message empty.
						switch (code)
						{
							case 0x01:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.SECMEC_INVALID);
								break;
							case 0x02:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.DCE_INFO);
								break;
							case 0x03:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.DCE_RETRYABLE);
								break;
							case 0x04:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.DCE_NONRETRYABLE);
								break;
							case 0x05:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.GSSAPI_INFO);
								break;
							case 0x06:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.GSSAPI_RETRYABLE);
								break;
							case 0x07:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.GSSAPI_NONRETRYABLE);
								break;
							case 0x08:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.LOCAL_SEC_INFO);
								break;
							case 0x09:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.LOCAL_SEC_RETRYABLE);
								break;
							case 0x0A:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.LOCAL_SEC_NONRETRYABLE);
								break;
							case 0x0B:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.SECTKN_INVALID);
								break;
							case 0x0E:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.PWD_EXPIRED);
								break;
							case 0x0F:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.PWD_INVALID);
								break;
							case 0x10:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.PWD_MISSING);
								break;
							case 0x12:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.UID_MISSING);
								break;
							case 0x13:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.UID_INVALID);
								break;
							case 0x14:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.UID_REVOKED);
								break;
							case 0x15:
								msg = DB2Exception.getReasonMessage(DB2ExceptionReason.NPWD_INVALID);
								break;
						}
						// Any nonzero code ends the login with ACCRDB_FAILED, whatever the
						// severity.
						if (severityCode >= DRDAConst.SVRCOD_ERROR)
							throw DB2Exception.create(DB2ExceptionReason.ACCRDB_FAILED, msg);
						else
							throw DB2Exception.create(DB2ExceptionReason.ACCRDB_FAILED, msg);
					}
					break;													// end SECCHKCD
				case  DRDAConst.CP_MGRLVLLST:
					// Each entry is a 2-byte manager followed by a 2-byte level. Managers not
					// listed are still consumed, and the loop also stops if the read position
					// drops to zero.
					int lastReadPosition = reader.CurrentReadPosition + length;
					do
					{
						short mgr = reader.readInt16();
						short lvl = reader.readInt16();

						switch (mgr)
						{
							case  DRDAConst.CP_AGENT:
								comm.DDMAgentLevel = lvl;
								break;
							case  DRDAConst.CP_SQLAM:
								comm.SQLAMLevel = lvl;
								break;
							case  DRDAConst.CP_CMNTCPIP:
								comm.CMNTCPIPLevel = lvl;
								break;
							case  DRDAConst.CP_RDB:
								comm.RDBLevel = lvl;
								break;
							case  DRDAConst.CP_SECMGR:
								comm.SECMGRLevel = lvl;
								break;
							case  DRDAConst.CP_SYNCPTMGR:
								comm.SYNCPTMGRLevel = lvl;
								break;
							case  DRDAConst.CP_RSYNCMGR:
								comm.RSYNCMGRLevel = lvl;
								break;
							case DRDAConst.CP_XAMGR:
								comm.XAMGRLevel = lvl;
								break;
						}
					} while (reader.CurrentReadPosition < lastReadPosition
						&& reader.CurrentReadPosition != 0);
					break;
				case  DRDAConst.CP_SRVNAM:
					comm.ServerName = reader.readString(length);
					break;
				case  DRDAConst.CP_SRVCLSNM:
					comm.ServerClassName = reader.readString(length);
					break;
				case  DRDAConst.CP_SRVRLSLV:
					comm.ServerReleaseLevel = reader.readString(length);
					break;
				case  DRDAConst.CP_TYPDEFNAM:
					comm.ServerDefaultTypDefname = reader.readString(length);
					comm.ServerTypDefname = comm.ServerDefaultTypDefname;
					bool isBigEndian = comm.ServerDefaultEndianness;
					break;
				case  DRDAConst.CP_TYPDEFOVR:
					int lastPos = reader.CurrentReadPosition + length;
					do
					{
						// Each override is 6 bytes: its own 2-byte length, which is skipped, then
						// the CCSID code point and value.
						reader.readAndDiscardBytes (2);
						short ccsidCode = reader.readInt16();
						short value = reader.readInt16();
						switch (ccsidCode)
						{
						case DRDAConst.CP_CCSIDSBC:
							comm.ServerDefaultSBCS = value;
							comm.ServerSBCS = value;
							// Only the SBCS CCSID sets the server string encoding.
							comm.ServerDefaultEncoding = UtilTransliterator.GetEncoding (DRDAUtil.GetCodePageIANAName (value));
							comm.ServerEncoding = comm.ServerDefaultEncoding;
							break;
						case DRDAConst.CP_CCSIDDBC:
							comm.ServerDefaultDBCS = value;
							comm.ServerDBCS = value;
							break;
						case  DRDAConst.CP_CCSIDMBC:
							comm.ServerDefaultMBCS = value;
							comm.ServerMBCS = value;
							break;
						}   // Code Switch
					} while (reader.CurrentReadPosition < lastPos
						&& reader.CurrentReadPosition != 0);
					break;
				case DRDAConst.CP_USRID:
				case DRDAConst.CP_SECMEC:
				case CP_PKGDFTCST:
				case DRDAConst.CP_CRRTKN:
				case CP_SRVLST:
					reader.readAndDiscardBytes(length);
					break;
				case DRDAConst.CP_SECTKN:
					// The token is kept as the init vector source for the EUSRID mechanisms and as
					// the server session key. Both must be set before writeSECCHK runs.
					serverSecToken = new byte[length];
					reader.readBytes(serverSecToken, 0, length);
					comm.SecServerSessionKey = new BigInteger (serverSecToken);
					break;
				case CP_RDBINTTKN:
					// This is kept with interruptHost and interruptPort for later interrupt
					// requests.
					interruptToken = new byte[length];
					reader.readBytes(interruptToken, 0, length);
					break;
				case CP_IPADDR:
					byte[]   tmp_port = new byte[length];
					StringBuilder python = new StringBuilder();

					reader.readBytes(tmp_port, 0, length);
					for (int i = 0; i < 4; ++i)
					{
						python.Append(System.String.Format("{0:D}", tmp_port[i]));
						if (i < 3)
							python.Append(".");
					}
					interruptHost = python.ToString();
					// The last two bytes are the port, high byte first: bytes 0x1F, 0x90 give
					// 31*256 + 144 = 8080. The reply must hold at least 6 bytes, or the indexing
					// throws.
					interruptPort = tmp_port[4]*256 + tmp_port[5];
					break;
				default:
					// Code points not handled here go to DRDARequest.
					return base.processCodePoint (length, codePoint);
				}
			}
			catch (UtilException e)
			{
				throw e;
			}
			return true;
		}

		/// <summary>
		/// Writes a hex address, ".", a hex port, then 6 time bytes. The text part must therefore
		/// be 13 characters to fill the 23-byte CRRTKN.
		/// </summary>
		private void writeCorrelationToken ()
		{
			StringBuilder buf = new StringBuilder();
// Can not echo back IPV6 - require 74 bytes and only 37 reserved
// So assume 4 by 2 byte format for ip address for now
			buf.Append (comm.Socket.LocalIpAddressHex);
			buf.Append (".");
			buf.Append (comm.Socket.LocalPortHex);
			// The EBCDIC encoding stays set on the writer for the strings written later in
			// writeACCRDB.
			writer.Encoding = comm.EbcdicEncoding;
			writer.writeString (buf.ToString ());

			//report true unicode global time..useful if comparing across timezones
			DateTime d1 = DateTime.UtcNow;
			long time1 = d1.Ticks;
			byte[] tmpbuffer = BitConverter.GetBytes(time1);
		   //first byte is least significant - little endian
		   for (int i=0;i<6;i++)
			  writer.writeUInt8(tmpbuffer[5-i]);
		}
	}
}
