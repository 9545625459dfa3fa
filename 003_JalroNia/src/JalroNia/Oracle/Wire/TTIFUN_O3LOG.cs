namespace JalroNia.Oracle.Wire
{
	using System;

	/// <summary>
	/// The older two-step logon (WA_USE_O3LOG): without a password (function 82) the server
	/// answers with the session key; with the password encrypted by that key (function 81) it
	/// logs the user on. The header fields (presence flag and length of each string) all come
	/// before the strings themselves.
	/// </summary>
	internal sealed class TTIFUN_O3LOG : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private readonly string m_user;
		private readonly string m_password;
		private readonly bool m_wireCSMatchesOracleCS;
		private byte[] m_sessionKey;

		internal TTIFUN_O3LOG(bool withPassword, string user, string encryptedPassword, bool wireCSMatchesOracleCS)
			: base(withPassword ? (byte)OracleNet8Define.FUN_O3LOGON : (byte)OracleNet8Define.FUN_O3LOGA)
		{
			m_user = user;
			m_password = withPassword ? encryptedPassword : String.Empty;
			m_wireCSMatchesOracleCS = wireCSMatchesOracleCS;
		}

		private byte[] writeStringHeader(OracleDataConsumer writer, string value)
		{
			byte[] bytes = writer.Encoding.GetBytes(value);
			int length = m_wireCSMatchesOracleCS ? bytes.Length : value.Length;
			writer.writeBoolean(length > 0);
			writer.writeSB4(length);
			return bytes;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			byte[] user = writeStringHeader(writer, m_user);
			byte[] password = writeStringHeader(writer, m_password);
			byte[] terminal = writeStringHeader(writer, "unknown");
			byte[] machine = writeStringHeader(writer, Environment.MachineName);
			byte[] osUser = writeStringHeader(writer, Environment.UserName);
			byte[] program = writeStringHeader(writer, "ADO.NET Connect Client");
			writer.writeBoolean(m_functionCode == OracleNet8Define.FUN_O3LOGA);
			foreach (byte[] value in new byte[][] { user, password, terminal, machine, osUser, program })
			{
				if (value.Length == 0)
					continue;
				if (m_wireCSMatchesOracleCS)
					writer.writeBytes(value);
				else
					writer.writeCLR(value);
			}
		}

		/// <summary>The first step's answer: the session key, length-prefixed.</summary>
		internal override void streamIn(OracleDataProvider reader)
		{
			int length = reader.readSB2();
			m_sessionKey = length > 0 ? reader.readCLR(length) : new byte[0];
		}

		internal byte[] getEncryptionKey()
		{
			return m_sessionKey;
		}
	}
}
