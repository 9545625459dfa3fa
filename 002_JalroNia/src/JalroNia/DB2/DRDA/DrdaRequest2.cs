using System;
using System.Globalization;

namespace JalroNia.DB2.DRDA
{
    /// <summary>
    /// The login half of DrdaRequest2: the exchange of server attributes, the security check and
    /// the access to the database (EXCSAT, ACCSEC, SECCHK, ACCRDB) and the handling of their
    /// replies, which fill in the session's levels, code pages and server names; and the end of a
    /// unit of work (RDBCMM, RDBRLLBCK).
    /// </summary>
    internal partial class DrdaRequest2
    {
        private string userId;
        private string password;
        private string newPassword;
        private bool useXAManager;
        private int securityCheckCode;
        private DRDAUowDsp disposition;

        /// <summary> The interrupt token and address the server hands out for cancels. </summary>
        internal byte[] InterruptToken;
        internal string InterruptHost;
        internal int InterruptPort;

        internal DrdaRequest2(ConnectionSession session)
            : base(session)
        {
        }

        /// <summary> The product id sent with ACCRDB: vendor prefix and product version. </summary>
        private string ProductId
        {
            get {
                return (this.VendorPrefix + DrdaConstants.ProductVersion).PadRight(8);
            }
        }

        /// <summary>
        /// Logs in: exchanges attributes, sends the security check for the mechanism and opens
        /// the database. Mechanisms that need the server's key first send ACCSEC on its own.
        /// </summary>
        internal void Login(string database, string user, string pwd, string newPwd,
            DRDASecMec mechanism, bool enlist)
        {
            if (mechanism != DRDASecMec.USRIDONL && (pwd == null || pwd.Length == 0)) {
                throw JalroNia.DB2.ExceptionFactory.CreatePasswordMissingException();
            }
            if (user == null || user.Length == 0) {
                throw JalroNia.DB2.ExceptionFactory.CreateUserIdMissingException();
            }
            this.ObjectName = database;
            this.userId = user;
            this.password = pwd;
            this.newPassword = newPwd;
            this.securityMechanism = mechanism;
            this.useXAManager = enlist;

            Session.XAManagerLevel = 0;
            if (useXAManager) {
                WriteExchangeAttributes(false);
                this.SendAndReceive(true);
            }
            if (Session.XAManagerLevel == 0) {
                useXAManager = false;
                WriteExchangeAttributes(true);
            }
            if (mechanism == DRDASecMec.USRIDPWD || mechanism == DRDASecMec.USRIDNWPWD
                || mechanism == DRDASecMec.USRIDONL) {
                WriteAccessSecurity(true);
            }
            else {
                WriteAccessSecurity(false);
                this.SendAndReceive(true);
            }
            WriteSecurityCheck();
            WriteAccessDatabase();
            this.SendAndReceive(true);
            Session.SetServerInfo();
            this.IsCompleted = true;
        }

        /// <summary>
        /// Ends the unit of work (RDBCMM or RDBRLLBCK); the server's ENDUOWRM tells how it
        /// ended, and anything but committed or rolled back fails.
        /// </summary>
        internal void EndUnitOfWork(bool commit)
        {
            disposition = 0;
            int dssStart = Binder.BeginDssHeader((short)1, (short)0);
            int sectionStart = Binder.BeginTypedSection(commit ? (short)0x200E : (short)0x200F);
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
            this.SendAndReceive(true);
            if (disposition != DRDAUowDsp.COMMITTED && disposition != DRDAUowDsp.ROLLEDBACK) {
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.COMMIT_FAILED, new string[0]);
            }
        }

        /// <summary>
        /// INTRDBRQS on a link of its own (as the older DRDACancelRequest): the attributes
        /// exchange, then the interrupt request with the session's interrupt token and the
        /// database; returns once the server has answered.
        /// </summary>
        internal void Interrupt(DrdaSession link, string database, byte[] interruptToken)
        {
            BindSession(link);
            this.ObjectName = database;
            WriteExchangeAttributes(true);
            int dssStart = Binder.BeginDssHeader((short)1, (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x2003);
            int tokenStart = Binder.BeginTypedSection((short)0x2103);
            Binder.WriteBytes(interruptToken);
            Binder.EndLongSection(tokenStart);
            WriteDatabaseName();
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
            SendAndReceive(true);
        }

        /// <summary> Sends what the writer holds and, when asked, reads and handles the reply. </summary>
        internal void SendAndReceive(bool readReply)
        {
            Binder.Flush();
            if (readReply) {
                Buffer.StartChain();
                ProcessReplyStream();
                Buffer.Flush();
            }
        }

        private void WriteStringParameter(short codePoint, string value)
        {
            int start = Binder.BeginTypedSection(codePoint);
            Binder.WriteString(value);
            Binder.EndLongSection(start);
        }

        private void WriteDatabaseName()
        {
            Binder.WriteBigEndianShortFromInt(Math.Max(22, this.ObjectName.Length + 4));
            Binder.WriteInt16BigEndian((short)8464);
            Binder.WriteString(this.ObjectName.PadRight(Math.Max(18, this.ObjectName.Length)));
        }

        /// <summary> EXCSAT: the client's names and the manager levels it asks for. </summary>
        private void WriteExchangeAttributes(bool chained)
        {
            int dssStart = Binder.BeginDssHeader((short)1, chained ? (short)64 : (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x1041);
            WriteStringParameter((short)0x115E, this.ProductPrefix.PadRight(8));

            Binder.WriteBytes(this.ManClassLevel);
            Binder.WriteBytes(this.ServerAttributes);
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
        }

        /// <summary>
        /// MGRLVLLS: the managers the client asks for, each with its level (the XA manager too
        /// when the connection enlists).
        /// </summary>
        private void BuildManagerLevels()
        {
            short[] levels = useXAManager
                ? new short[] { 0x1403, 7, 0x2407, 7, 0x1474, 5, 0x240F, 7, 0x1440, 7, 0x1C01, 7 }
                : new short[] { 0x1403, 7, 0x2407, 7, 0x1474, 5, 0x240F, 7, 0x1440, 7 };
            byte[] bytes = new byte[4 + levels.Length * 2];
            PutInt16(bytes, 0, (short)bytes.Length);
            PutInt16(bytes, 2, (short)0x1404);
            for (int i = 0; i < levels.Length; i++) {
                PutInt16(bytes, 4 + i * 2, levels[i]);
            }
            this.manClassLevel = bytes;
        }

        /// <summary>
        /// The client's own attributes sent with EXCSAT: its class name (SRVCLSNM), name (SRVNAM)
        /// and product release level (SRVRLSLV), in EBCDIC.
        /// </summary>
        private void BuildServerAttributes()
        {
            string[] values = { DrdaConstants.ServiceName + ".NET", this.ProductPrefix.PadRight(8), this.ProductId };
            short[] codePoints = { 0x1147, 0x116D, 0x115A };
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            for (int i = 0; i < values.Length; i++) {
                byte[] text = Session.EbcdicEncoding.GetBytes(values[i]);
                byte[] header = new byte[4];
                PutInt16(header, 0, (short)(text.Length + 4));
                PutInt16(header, 2, codePoints[i]);
                stream.Write(header, 0, 4);
                stream.Write(text, 0, text.Length);
            }
            this.serverAttributes = stream.ToArray();
        }

        private static void PutInt16(byte[] bytes, int offset, short value)
        {
            bytes[offset] = (byte)(value >> 8);
            bytes[offset + 1] = (byte)value;
        }

        /// <summary> SECCHK: the database, the mechanism and the user's credentials. </summary>
        private void WriteSecurityCheck()
        {
            string user = userId;
            if (Session.Platform == DRDAPlatform.MVS) {
                user = user.ToUpper(CultureInfo.InvariantCulture);
            }
            int dssStart = Binder.BeginDssHeader((short)1, (short)64);
            int sectionStart = Binder.BeginTypedSection((short)0x106E);
            WriteDatabaseName();
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)4514);
            Binder.WriteInt16BigEndian((short)securityMechanism);

            switch (securityMechanism) {
            case DRDASecMec.USRIDPWD:
            case DRDASecMec.USRIDNWPWD:
            case DRDASecMec.USRIDONL:
            case DRDASecMec.USRENCPWD:
                WriteStringParameter((short)0x11A0, user);
                break;
            }
            if (securityMechanism == DRDASecMec.USRIDPWD || securityMechanism == DRDASecMec.USRIDNWPWD) {
                WriteStringParameter((short)0x11A1, password);
            }
            if (securityMechanism == DRDASecMec.USRIDNWPWD) {
                WriteStringParameter((short)0x11DE, newPassword);
            }
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
        }

        /// <summary> ACCRDB: the database with the client's product id and code pages. </summary>
        private void WriteAccessDatabase()
        {
            int dssStart = Binder.BeginDssHeader((short)1, (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x2001);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x210F);
            Binder.WriteInt16BigEndian((short)0x2407);

            // The correlation token: the local address and port in hex, then the connection time.
            int token = Binder.BeginTypedSection((short)0x2135);
            Binder.WriteString(Session.Socket.LocalIpAddressHex + "." + Session.Socket.LocalPortHex);
            Binder.WriteBytes(this.ConnectionTime);
            Binder.EndLongSection(token);
            WriteDatabaseName();
            WriteStringParameter((short)0x112E, this.ProductId);
            WriteStringParameter((short)0x002F, DrdaConstants.ProductIdQtdsqlX86);

            int overrides = Binder.BeginTypedSection((short)0x0035);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x119C);
            Binder.WriteInt16BigEndian((short)Session.ClientSBCS);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x119D);
            Binder.WriteInt16BigEndian((short)Session.ClientDBCS);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x119E);
            Binder.WriteInt16BigEndian((short)Session.ClientMBCS);
            Binder.EndLongSection(overrides);

            Binder.WriteBigEndianShortFromInt(5);
            Binder.WriteInt16BigEndian((short)0x211A);
            Binder.WriteTruncatedByte(0xF1);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x2121);
            Binder.WriteInt16BigEndian((short)0x243C);
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)0x2120);
            Binder.WriteInt16BigEndian((short)0x2426);
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
        }

        /// <summary> The reply objects of the login; everything else goes to the base. </summary>
        internal override bool HandleCodepoint(short length, short codePoint)
        {
            switch (codePoint) {
            case 0x1443:    // EXCSATRD
            case 0x14AC:    // ACCSECRD
                break;
            case 0x1219:    // SECCHKRM
            case 0x2201:    // ACCRDBRM
            case 0x220C:    // ENDUOWRM
                Session.ResetOverrides();
                break;
            case 0x2115:    // UOWDSP
                disposition = (DRDAUowDsp)Buffer.ReadByte();
                if (length > 1) {
                    Buffer.Skip(length - 1);
                }
                break;
            case 0x115E:
                Session.ServerExternalName = Buffer.ReadString(length);
                break;
            case 0x116D:
                Session.ServerName = Buffer.ReadString(length);
                break;
            case 0x1147:
                Session.ServerClassName = Buffer.ReadString(length);
                break;
            case 0x115A:
                Session.ServerReleaseLevel = Buffer.ReadString(length);
                break;
            case 0x112E:
                Session.SetProductId(Buffer.ReadString(length));
                break;
            case 0x1404:
                for (int read = 0; read + 4 <= length; read += 4) {
                    short manager = Buffer.ReadInt16BigEndian();
                    short level = Buffer.ReadInt16BigEndian();
                    switch (manager) {
                    case 0x1403: Session.AgentLevel = level; break;
                    case 0x2407: Session.SqlamLevel = level; break;
                    case 0x1440: Session.SecurityManagerLevel = level; break;
                    case 0x1C01: Session.XAManagerLevel = level; break;
                    }
                }
                break;
            case 0x002F:
                Session.ServerDefaultTypDefname = Buffer.ReadString(length);
                Session.ServerTypDefname = Session.ServerDefaultTypDefname;
                break;
            case 0x0035: {
                int sbcs = 0, mbcs = 0, dbcs = 0;
                for (int read = 0; read + 6 <= length; read += 6) {
                    Buffer.Skip(2);
                    short ccsidCode = Buffer.ReadInt16BigEndian();
                    short value = Buffer.ReadInt16BigEndian();
                    switch (ccsidCode) {
                    case 0x119C: sbcs = value; break;
                    case 0x119D: dbcs = value; break;
                    case 0x119E: mbcs = value; break;
                    }
                }
                Session.SetServerCodePages(sbcs, mbcs, dbcs);
                break;
            }
            case 0x11A4:    // SECCHKCD
                securityCheckCode = Buffer.ReadByte();
                if (length > 1) {
                    Buffer.Skip(length - 1);
                }
                if (securityCheckCode != 0) {
                    DB2ExceptionReason? reason = SecurityCheckReason(securityCheckCode);
                    string message = reason.HasValue
                        ? DB2Exception.BuildReasonMessage(reason.Value, new string[0]) : String.Empty;
                    throw DB2Exception.CreateReasonException(DB2ExceptionReason.ACCRDB_FAILED, new string[] { message });
                }
                break;
            case 0x11DC:    // SECTKN
                this.seed = new byte[length];
                Buffer.ReadBytes(this.seed, 0, length);
                break;
            case 0x2103:    // RDBINTTKN
                InterruptToken = new byte[length];
                Buffer.ReadBytes(InterruptToken, 0, length);
                break;
            case 0x11E8: {  // IPADDR
                byte[] address = new byte[length];
                Buffer.ReadBytes(address, 0, length);
                if (length >= 6) {
                    InterruptHost = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}",
                        address[0], address[1], address[2], address[3]);
                    InterruptPort = address[4] * 256 + address[5];
                }
                break;
            }
            case 0x11A0:    // USRID
            case 0x11A2:    // SECMEC
            case 0x2125:    // PKGDFTCST
            case 0x2135:    // CRRTKN
            case 0x244E:    // SRVLST
                Buffer.Skip(length);
                break;
            default:
                return base.HandleCodepoint(length, codePoint);
            }
            return true;
        }

        /// <summary> The reason that stands for a security check code. </summary>
        private static DB2ExceptionReason? SecurityCheckReason(int code)
        {
            switch (code) {
            case 0x01: return DB2ExceptionReason.SECMEC_INVALID;
            case 0x02: return DB2ExceptionReason.DCE_INFO;
            case 0x03: return DB2ExceptionReason.DCE_RETRYABLE;
            case 0x04: return DB2ExceptionReason.DCE_NONRETRYABLE;
            case 0x05: return DB2ExceptionReason.GSSAPI_INFO;
            case 0x06: return DB2ExceptionReason.GSSAPI_RETRYABLE;
            case 0x07: return DB2ExceptionReason.GSSAPI_NONRETRYABLE;
            case 0x08: return DB2ExceptionReason.LOCAL_SEC_INFO;
            case 0x09: return DB2ExceptionReason.LOCAL_SEC_RETRYABLE;
            case 0x0A: return DB2ExceptionReason.LOCAL_SEC_NONRETRYABLE;
            case 0x0B: return DB2ExceptionReason.SECTKN_INVALID;
            case 0x0E: return DB2ExceptionReason.PWD_EXPIRED;
            case 0x0F: return DB2ExceptionReason.PWD_INVALID;
            case 0x10: return DB2ExceptionReason.PWD_MISSING;
            case 0x12: return DB2ExceptionReason.UID_MISSING;
            case 0x13: return DB2ExceptionReason.UID_INVALID;
            case 0x14: return DB2ExceptionReason.UID_REVOKED;
            case 0x15: return DB2ExceptionReason.NPWD_INVALID;
            default: return null;
            }
        }
    }
}
