namespace JalroNia.Oracle.Wire
{
	using System;
	using System.Collections;
	using System.Globalization;

	/// <summary>
	/// The two-step logon. The first call (function 118) sends the user and the client's
	/// identity (terminal, program, machine, OS user, process) and gets back AUTH_SESSKEY, the
	/// key the password is encrypted with; once EncryptedPassword is set, the second call
	/// (function 115) sends it as AUTH_PASSWORD, and a new password, when one is set, as
	/// AUTH_NEWPASSWORD (the password change mode). Each key/value pair goes out as the key's
	/// length and bytes, the value's length and bytes, and a flag; the reply is a count of
	/// pairs in the same form.
	/// </summary>
	internal sealed class TTIFUN_OAUTHENTICATE : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private const int AUTH_MODE_LOGON = 1;
		private const int AUTH_MODE_PASSWORD = 0x101;
		private const int AUTH_MODE_NEW_PASSWORD = 0x102;

		private readonly string m_user;
		private readonly string m_localIpAddress;
		private readonly bool m_wireCSMatchesOracleCS;
		private readonly bool m_optOutForJavaXA;
		private string m_encryptedPassword;
		private string m_encryptedNewPassword;
		private byte[] m_encryptionKey;
		private readonly Hashtable m_sessionValues = new Hashtable();

		internal TTIFUN_OAUTHENTICATE(string user, string localIpAddress, bool wireCSMatchesOracleCS, bool optOutForJavaXA)
			: base((byte)OracleNet8Define.FUN_OAUTHENTICATE_GETENCRYPTIONKEY)
		{
			m_user = user;
			m_localIpAddress = localIpAddress;
			m_wireCSMatchesOracleCS = wireCSMatchesOracleCS;
			m_optOutForJavaXA = optOutForJavaXA;
		}

		/// <summary>The password encrypted with the session key, as hex text; setting it makes the next call the logon.</summary>
		internal string EncryptedPassword
		{
			get { return m_encryptedPassword; }
			set
			{
				m_encryptedPassword = value;
				m_functionCode = (byte)OracleNet8Define.FUN_OAUTHENTICATE_LOGON;
			}
		}

		/// <summary>The new password encrypted with the session key, as hex text; the logon then changes the password.</summary>
		internal string EncryptedNewPassword
		{
			get { return m_encryptedNewPassword; }
			set { m_encryptedNewPassword = value; }
		}

		/// <summary>The session key the server sent in reply to the first call.</summary>
		internal byte[] EncryptionKey
		{
			get { return m_encryptionKey; }
		}

		/// <summary>The values the server sent in reply to the last call (AUTH_SESSION_ID, ...).</summary>
		internal Hashtable SessionValues
		{
			get { return m_sessionValues; }
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			bool logon = m_encryptedPassword != null;
			ArrayList pairs = new ArrayList();
			if (logon)
			{
				pairs.Add(new string[] { "AUTH_PASSWORD", m_encryptedPassword });
				if (m_encryptedNewPassword != null)
					pairs.Add(new string[] { "AUTH_NEWPASSWORD", m_encryptedNewPassword });
			}
			else
			{
				pairs.Add(new string[] { "AUTH_TERMINAL", "unknown" });
				pairs.Add(new string[] { "AUTH_PROGRAM_NM", "ADO.NET Connect Client" });
				pairs.Add(new string[] { "AUTH_MACHINE", Environment.MachineName });
				pairs.Add(new string[] { "AUTH_PID", System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture) });
				pairs.Add(new string[] { "AUTH_SID", Environment.UserName });
				if (m_localIpAddress != null)
					pairs.Add(new string[] { "AUTH_CONNECT_STRING", m_localIpAddress });
				if (!m_optOutForJavaXA)
					pairs.Add(new string[] { "AUTH_XA", "FALSE" });
			}

			byte[] user = writer.Encoding.GetBytes(m_user);
			writer.writeBoolean(true);
			writer.writeSB4(m_wireCSMatchesOracleCS ? user.Length : m_user.Length);
			writer.writeUB4((uint)(!logon ? AUTH_MODE_LOGON : m_encryptedNewPassword != null ? AUTH_MODE_NEW_PASSWORD : AUTH_MODE_PASSWORD));
			writer.writeBoolean(true);
			writer.writeSB4(pairs.Count);
			writer.writeBoolean(true);
			writer.writeBoolean(true);
			if (m_wireCSMatchesOracleCS)
				writer.writeBytes(user);
			else
				writer.writeCLR(user);
			foreach (string[] pair in pairs)
			{
				byte[] key = writer.Encoding.GetBytes(pair[0]);
				byte[] value = writer.Encoding.GetBytes(pair[1]);
				writer.writeSB4(key.Length);
				writer.writeCLR(key);
				writer.writeSB4(value.Length);
				if (value.Length > 0)
					writer.writeCLR(value);
				writer.writeSB4(0);
			}
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			int count = reader.readSB2();
			m_sessionValues.Clear();
			for (int i = 0; i < count; i++)
			{
				string key = readText(reader);
				string value = readText(reader);
				reader.readSB4();
				m_sessionValues[key] = value;
				if (key == "AUTH_SESSKEY")
					m_encryptionKey = fromHex(value);
			}
		}

		private static string readText(OracleDataProvider reader)
		{
			int length = reader.readSB4();
			if (length <= 0)
				return String.Empty;
			return reader.Encoding.GetString(reader.readCLR(length));
		}

		private static byte[] fromHex(string text)
		{
			byte[] bytes = new byte[text.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return bytes;
		}
	}
}
