/*
 * Builds and parses the key/value messages of a password login exchange, plus two small requests
 * that each send one short value. AuthMessage collects the user and client identity when it is
 * built, then writes one of three field layouts chosen by its mode bits, the initial flag and
 * whether a server session key has arrived. Replies are read back into the same instance. A reply
 * read under message id 118 that carries AUTH_SESSKEY stores the server key, so the next WriteTo
 * sends the password layout instead of the identity layout.
 */
namespace JalroNia.Oracle.Wire
{
	using System;
	using System.Text;
	using System.Globalization;
	using System.Diagnostics;
	using JalroNia.Oracle;
	using JalroNia.Oracle.TNS;

	internal sealed class AuthMessage : ProtocolMessage
    {
        #region Variables
        internal const string Revision = "$Revision:   1.15.2.0  $";

        internal const int FlagAuthOnly = 1024;

        internal const int FlagSessionSetup = 32;

        internal const int FlagExternalAuth = 64;

        internal const int FlagPersistent = 2;

        internal const int FlagBasic = 1;

        internal const int FlagSessionKey = 256;

        private string userName;

        private byte[] passwordHash;

        private string machine;

        private string program;

        private string processId;

        private string terminal;

        private string osUser;

        private byte[] serverSessionKey;

        private bool useByteLengths;

        private int mode;

        private bool skipNameFields;

        private int sessionId;

        private int serialNumber;

        private byte[] newPassword;

        private bool isInitial;

        /// <summary>
        /// Filled once per process by the static constructor and shared by every instance, together
        /// with currentProcessId.
        /// </summary>
        private static string hostName;

        private static string currentProcessId;

        private byte[] clientSessionKey;

        /// <summary>
        /// The three verifier fields are set only by ReadFrom, when a reply read under id 118 holds
        /// AUTH_VFR_DATA. VerifierLength takes that entry's trailing flag value, not the length of
        /// the array.
        /// </summary>
        public bool HasVerifierData;

        public byte[] VerifierData;

        public int VerifierLength;

        private string internalName;

        private string externalName;

        #endregion


        internal int GetSessionId()
        {
            return sessionId;
        }

        internal void SetSessionId(int value)
        {
            sessionId = value;
        }

        internal int GetSerialNumber()
        {
            return serialNumber;
        }

        internal void SetSerialNumber(int value)
        {
            serialNumber = value;
        }

        /// <summary>
        /// Setting isInitial makes WriteTo skip the auth-only layout even when mode has bit 1024.
        /// Resetting the id to 118 makes ReadFrom look for the session key and verifier entries
        /// again.
        /// </summary>
        internal void MarkInitial()
        {
            isInitial = true;
            MessageId = 118;
        }

        /// <summary>
        /// Reading the environment can throw, so each value has a fallback: "UNKNOWN" for the host,
        /// and an empty process id, which later leaves out the AUTH_PID pair.
        /// </summary>
        static AuthMessage()
        {
            try
            {
                hostName = System.Environment.MachineName;
            }
            catch (Exception)
            {
                hostName = "UNKNOWN";
            }
            try
            {
                currentProcessId = Process.GetCurrentProcess().Id.ToString();
            }
            catch (Exception)
            {
                currentProcessId = "";
            }
        }

        internal AuthMessage(string user, string clientName,
             bool byteLengths, bool skipNames, int authMode, string machineName, string programName, string processIdText, string osUserName,
             string internalUserName, string externalUserName) : base(118)
		{
			// The id starts at 118 and becomes 115 when authMode holds bit 1024 (FlagAuthOnly) or
			// the user name is empty. The user name and the four text arguments must be non-null,
			// since their Length is read.
			if ((authMode & 1024) == 1024 || user.Length == 0)
			{
				this.MessageId = 115;
            }
            this.userName = user;
            if (machineName.Length != 0)
            {
                this.machine = machineName;
            }
            else
            {
                // With host "WS01" and client name "App", machine becomes "WS01/App". The terminal
                // is always the host name, whatever is passed in.
                this.machine = hostName + "/" + clientName;
            }
            this.terminal = hostName;
            if (programName.Length != 0)
            {
                this.program = programName;
            }
            else
            {
                // Empty program, process id and OS user arguments fall back to the client identity
                // default, this process's id and the current Windows user.
                this.program = ClientIdentity.Default.GetProgram();
            }
            if (processIdText.Length != 0)
            {
                this.processId = processIdText;
            }
            else
            {
                this.processId = currentProcessId;
            }
            if (osUserName.Length != 0)
            {
                this.osUser = osUserName;
            }
            else
            {
                this.osUser = System.Environment.UserName;
            }
            this.useByteLengths = byteLengths;
            this.internalName = internalUserName;
            this.externalName = externalUserName;
            this.skipNameFields = skipNames;
            this.mode = authMode;
        }

        internal void SetPasswordHash(byte[] value)
        {
            passwordHash = value;
        }

        internal void SetNewPassword(byte[] value)
        {
            // A null value changes nothing. Otherwise mode is replaced outright by 258, which is
            // FlagSessionKey | FlagPersistent (256 | 2), so earlier bits such as 1024 are dropped.
            if (value != null)
            {
                newPassword = value;
                mode = 258;
            }
        }

        internal byte[] GetServerSessionKey()
        {
            return serverSessionKey;
        }

        internal void SetClientSessionKey(byte[] value)
        {
            clientSessionKey = value;
        }

        /// <summary>
        /// Every layout starts with a true flag, the user name's encoded byte count, the mode and a
        /// second true flag. Then comes a pair count, which must equal the number of key/value
        /// pairs written after the user name bytes.
        /// </summary>
        internal override void WriteTo(PacketWriter writer)
        {
            byte[] bytes = writer.GetEncoding().GetBytes(userName);
            writer.WriteBoolean(true);
            writer.WriteCompactInt32(bytes.Length);
            writer.WriteCompactInt32(mode);
            writer.WriteBoolean(true);
            // Auth-only layout: the two pairs AUTH_SESSION_ID and AUTH_SERIAL_NUM are always sent.
            // The password pair is added when a server key exists, and the two name pairs unless
            // they are skipped. With a server key and names kept, the count is 2 + 1 + 2 = 5.
            if (!isInitial && (mode & 1024) != 0)
            {
                int num = 2;
                if (serverSessionKey != null)
                {
                    num++;
                }
                if (!skipNameFields)
                {
                    num += 2;
                }
                writer.WriteCompactInt32(num);
                writer.WriteBoolean(true);
                writer.WriteBoolean(true);
                // In byte-length mode the raw user bytes are written. Otherwise they go out
                // length-prefixed.
                if (useByteLengths)
                {
                    writer.WriteAllBytes(bytes);
                }
                else
                {
                    writer.WriteLengthPrefixedBytes(bytes);
                }
                if (serverSessionKey != null)
                {
                    // The caller must have called SetPasswordHash before this point, because
                    // passwordHash.Length is read here.
                    byte[] bytes2 = writer.GetEncoding().GetBytes("AUTH_PASSWORD");
                    writer.WriteCompactInt32(bytes2.Length);
                    writer.WriteLengthPrefixedBytes(bytes2);
                    writer.WriteCompactInt32(passwordHash.Length);
                    writer.WriteLengthPrefixedBytes(passwordHash);
                    writer.WriteCompactUInt32(0u);
                }
                // The values are sent as invariant-culture decimal text, so 42 goes out as "42"
                // whatever the thread culture.
                this.WriteKeyValue(writer, "AUTH_SESSION_ID", this.sessionId.ToString(CultureInfo.InvariantCulture));
                this.WriteKeyValue(writer, "AUTH_SERIAL_NUM", this.serialNumber.ToString(CultureInfo.InvariantCulture));
                if (!skipNameFields)
                {
                    this.WriteNameFields(writer);
                }
                // Returning here skips the isInitial reset at the end of WriteTo.
                return;
            }
            else
            {
                if (serverSessionKey != null)
                {
                    int num;
                    // Password layout: the base is 3 (password plus two name pairs) or 1 (password
                    // only). AUTH_NEWPASSWORD and AUTH_SESSKEY each add one. With names kept and
                    // both optional arrays set, the count is 3 + 1 + 1 = 5.
                    if (!skipNameFields)
                    {
                        num = 3;
                    }
                    else
                    {
                        num = 1;
                    }
                    if (this.newPassword != null)
                    {
                        num++;
                    }
                    if (this.clientSessionKey != null)
                    {
                        num++;
                    }
                    writer.WriteCompactInt32(num);
                    writer.WriteBoolean(true);
                    writer.WriteBoolean(true);
                    if (useByteLengths)
                    {
                        writer.WriteAllBytes(bytes);
                    }
                    else
                    {
                        writer.WriteLengthPrefixedBytes(bytes);
                    }
                    byte[] bytes3 = writer.GetEncoding().GetBytes("AUTH_PASSWORD");
                    writer.WriteCompactInt32(bytes3.Length);
                    writer.WriteLengthPrefixedBytes(bytes3);
                    writer.WriteCompactInt32(this.passwordHash.Length);
                    writer.WriteLengthPrefixedBytes(this.passwordHash);
                    writer.WriteCompactUInt32(0u);
                    if (this.newPassword != null)
                    {
                        byte[] bytes4 = writer.GetEncoding().GetBytes("AUTH_NEWPASSWORD");
                        writer.WriteCompactInt32(bytes4.Length);
                        writer.WriteLengthPrefixedBytes(bytes4);
                        writer.WriteCompactInt32(this.newPassword.Length);
                        writer.WriteLengthPrefixedBytes(this.newPassword);
                        writer.WriteCompactUInt32(0u);
                    }
                    if (this.clientSessionKey != null)
                    {
                        // Unlike the other pairs, the session key pair is written with
                        // WriteChunkedBytes and ends with flag 1 rather than 0.
                        byte[] bytes5 = writer.GetEncoding().GetBytes("AUTH_SESSKEY");
                        writer.WriteCompactInt32(bytes5.Length);
                        writer.WriteChunkedBytes(bytes5, 0, bytes5.Length);
                        writer.WriteCompactInt32(this.clientSessionKey.Length);
                        writer.WriteChunkedBytes(this.clientSessionKey, 0, this.clientSessionKey.Length);
                        writer.WriteCompactUInt32(1u);
                    }
                    if (!skipNameFields)
                    {
                        this.WriteNameFields(writer);
                    }
                    return;
                }
                else
                {
                    // Identity layout, used when no server key has arrived: four fixed pairs
                    // (terminal, program, machine, OS user), plus AUTH_PID when the process id is
                    // non-empty.
                    int num = 4;
                    if (this.processId.Length != 0)
                    {
                        num++;
                    }
                    writer.WriteCompactInt32(num);
                    writer.WriteBoolean(true);
                    writer.WriteBoolean(true);
                    if (useByteLengths)
                    {
                        writer.WriteAllBytes(bytes);
                    }
                    else
                    {
                        // In length-prefixed mode an empty user name writes no bytes at all,
                        // although its header length of 0 was already sent.
                        if (bytes.Length > 0)
                        {
                            writer.WriteLengthPrefixedBytes(bytes);
                        }
                    }
                    this.WriteKeyValue(writer, "AUTH_TERMINAL", terminal);
                    this.WriteKeyValue(writer, "AUTH_PROGRAM_NM", program);
                    this.WriteKeyValue(writer, "AUTH_MACHINE", machine);
                    this.WriteKeyValue(writer, "AUTH_SID", osUser);
                    if (this.processId.Length != 0)
                    {
                        this.WriteKeyValue(writer, "AUTH_PID", processId);
                    }
                }
            }
            // Only the identity layout reaches this line, because the other two layouts return
            // early.
            this.isInitial = false;
		}

		/// <summary>
		/// A reply is an Int16 entry count followed by that many key, value and flag triples. All
		/// keys are compared case-insensitively after decoding with the reader's encoding.
		/// </summary>
		internal override void ReadFrom(PacketReader reader)
		{
			int num = reader.ReadInt16();
			byte[][] keys = new byte[num][];
			byte[][] values = new byte[num][];
			int[] flags = new int[num];
			ReadKeyValues(reader, keys, values, flags, num);
			// 0x76 is 118, the id this message has after construction or MarkInitial, unless the
			// auth-only or empty-user rule changed it to 115.
			if (MessageId == 0x76)
			{
				for (int i = 0; i < num; i++)
				{
					if (StringComparer.InvariantCultureIgnoreCase.Equals(reader.get_Encoding().GetString(keys[i], 0, keys[i].Length), "AUTH_SESSKEY"))
					{
						serverSessionKey = values[i];
						// Switching the id to 115 means a later reply on this instance goes to the
						// session id and serial number loop instead.
						this.MessageId = 115;
						this.mode |= 256;
					}
                    else if (StringComparer.InvariantCultureIgnoreCase.Equals(reader.get_Encoding().GetString(keys[i], 0, keys[i].Length), "AUTH_VFR_DATA"))
                    {
                        this.HasVerifierData = true;
                        this.VerifierData = values[i];
                        this.VerifierLength = flags[i];
                    }
				}
				return;
			}
			// For any other id, only the session id and serial number are taken. Each is parsed as
			// invariant-culture decimal text, and int.Parse throws FormatException on text that is
			// not numeric.
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringComparer.InvariantCultureIgnoreCase.Equals(reader.get_Encoding().GetString(keys[i], 0, keys[i].Length), "AUTH_SESSION_ID"))
				{
					this.sessionId = int.Parse(reader.get_Encoding().GetString(values[i], 0, values[i].Length), CultureInfo.InvariantCulture);
				}
				if (StringComparer.InvariantCultureIgnoreCase.Equals(reader.get_Encoding().GetString(keys[i], 0, keys[i].Length), "AUTH_SERIAL_NUM"))
				{
					this.serialNumber = int.Parse(reader.get_Encoding().GetString(values[i], 0, values[i].Length), CultureInfo.InvariantCulture);
				}
			}
		}

		private void WriteNameFields(PacketWriter writer)
		{
			// Both name pairs pass isRequired, so the final byte of each key is overwritten with
			// 0.
			this.WriteKeyValue(writer, "AUTH_INTERNALNAME_", this.internalName, true);
			this.WriteKeyValue(writer, "AUTH_EXTERNALNAME_", this.externalName, true);
		}

		private void WriteKeyValue(PacketWriter writer, string key, string value)
		{
			this.WriteKeyValue(writer, key, value, false);
		}

		/// <summary>
		/// Each pair is written as: key byte count, key bytes, value byte count, value bytes, and a
		/// trailing 0 flag. With isRequired, the last encoded key byte is set to 0, so the trailing
		/// underscore of "AUTH_INTERNALNAME_" goes out as a zero byte when it encodes to one byte.
		/// </summary>
		private void WriteKeyValue(PacketWriter writer, string key, string value, bool isRequired)
		{
			byte[] bytes = writer.GetEncoding().GetBytes(key);
			if (isRequired)
			{
				bytes[bytes.Length - 1] = 0;
			}
			writer.WriteCompactInt32(bytes.Length);
			writer.WriteLengthPrefixedBytes(bytes);
			bytes = writer.GetEncoding().GetBytes(value);
			writer.WriteCompactInt32(bytes.Length);
			writer.WriteLengthPrefixedBytes(bytes);
			writer.WriteCompactInt32(0);
		}

		/// <summary>
		/// A key or value whose length is 0 or less is not read, and its array slot stays null. The
		/// flag Int32 is read for every entry.
		/// </summary>
		private static void ReadKeyValues(PacketReader reader, byte[][] keys, byte[][] values, int[] flags, int count)
		{
			for (int i = 0; i < count; i++)
			{
				int len;
				if ((len = reader.ReadInt32()) > 0)
				{
					keys[i] = reader.ReadChunkedBytes(len);
				}
				if ((len = reader.ReadInt32()) > 0)
				{
					values[i] = reader.ReadChunkedBytes(len);
				}
				flags[i] = reader.ReadInt32();
			}
		}
	}

	/// <summary>
	/// ShortRequest and ShortValueRequest send the same body, one compact Int16, under message ids
	/// 20 and 8 respectively.
	/// </summary>
	internal class ShortRequest : ProtocolMessage 
	{
        internal const string Revision = "$Revision:   1.6.6.0  $";

        private short value;

        internal ShortRequest(short requestValue) : base(20)
        {
            value = requestValue;
        }

        internal override void WriteTo(PacketWriter writer)
        {
            writer.WriteCompactInt16(value);
        }
    }

	internal class ShortValueRequest : ProtocolMessage 
	{
        internal const string Revision = "$Revision:   1.6.6.0  $";

        private short value;

        internal ShortValueRequest(short requestValue) : base(8)
        {
            value = requestValue;
        }

        internal override void WriteTo(PacketWriter writer)
        {
            writer.WriteCompactInt16(value);
        }
    }
}
