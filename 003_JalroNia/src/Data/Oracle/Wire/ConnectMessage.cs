/*
 * Builds a login message that sends the user name, password bytes and client identity strings in
 * one pass, and reads back a session key. The header fields for every string come first, and all
 * the string bodies follow in the same order. WriteStringHeader keeps each encoded array so the
 * second pass can write it without encoding again. ReadFrom then fills the session key, which
 * GetSessionKey returns.
 */
namespace JalroNia.Oracle.Wire
{
	using System;
	using System.Text;
	using JalroNia.Oracle;
	using System.Runtime.CompilerServices;

	internal sealed class ConnectMessage : ProtocolMessage 
	{
		internal const string Revision = "$Revision:   1.11.6.0  $";
        string userName;
        byte[] userNameBytes;
        byte[] password;
        string osUser;
        byte[] osUserBytes;
        string terminal;
        byte[] terminalBytes;
        string machine;
        byte[] machineBytes;
        string program;
        byte[] programBytes;
        byte[] sessionKey;
        bool useByteLengths;

        internal ConnectMessage(string user, byte[] passwordBytes, bool byteLengths) : base(81)
		{
            useByteLengths = byteLengths;
            // The message id is 81 by default. It becomes 58 for an empty user name, or 82 when
            // the user name is non-empty and no password array is given. A null password is stored
            // as an empty array, so later Length reads are safe.
            if ((user.Length == 0))
                base.MessageId = 58;
            else if ((passwordBytes == null))
                base.MessageId = 82;
            this.userName = user;
            if ((passwordBytes != null))
                this.password = passwordBytes;
            else
                this.password = new byte[0];

            this.osUser = System.Environment.UserName;
            this.machine = System.Environment.MachineName;
            this.program = "ADO.NET Connect Client";
            this.terminal = "unknown";
        }

        /// <summary>
        /// Writes a presence flag and a length, and returns the encoded bytes for the body pass.
        /// The length counts bytes in byte-length mode and characters otherwise. For example, a
        /// 3-character string that encodes to 4 bytes sends 4 in one mode and 3 in the other.
        /// </summary>
        byte[] WriteStringHeader(PacketWriter writer, string value)
        {
            byte[] inner = writer.GetEncoding().GetBytes(value);
            int num = useByteLengths ? inner.Length : value.Length;
            writer.WriteBoolean((num > 0));
            writer.WriteCompactInt32(num);
            return inner;
        }

        internal override void WriteTo(PacketWriter writer)
		{
            userNameBytes = WriteStringHeader(writer, userName);
            writer.WriteBoolean((password.Length > 0));
            writer.WriteCompactInt32(password.Length);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteBoolean(false);
            terminalBytes = WriteStringHeader(writer, terminal);
            machineBytes = WriteStringHeader(writer, machine);
            osUserBytes = WriteStringHeader(writer, osUser);
            writer.WriteCompactInt32(0x1000);
            writer.WriteBoolean(false);
            writer.WriteByte(0);
            programBytes = WriteStringHeader(writer, program);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteBoolean(false);
            writer.WriteByte(0);
            // These two flags are true only when the id is 82, the case with a user name but no
            // password.
            writer.WriteBoolean(((this.MessageId == 82) ? 1 : 0) != 0);
            writer.WriteCompactInt32(0x10);
            writer.WriteBoolean(((this.MessageId == 82) ? 1 : 0) != 0);
            if (useByteLengths)
            {
                writer.WriteAllBytes(userNameBytes);
                writer.WriteAllBytes(password);
                writer.WriteAllBytes(terminalBytes);
                writer.WriteAllBytes(machineBytes);
                writer.WriteAllBytes(osUserBytes);
                // The byte-length body has an extra empty string between the OS user and the
                // program. The other body has none, and it leaves out an empty user name or
                // password while always writing the other three strings.
                writer.WriteString("");
                writer.WriteAllBytes(programBytes);
            }
            else
            {
                if (this.userNameBytes.Length > 0)
                    writer.WriteLengthPrefixedBytes(userNameBytes);
                if ((this.password.Length > 0))
                    writer.WriteLengthPrefixedBytes(password);
                writer.WriteLengthPrefixedBytes(terminalBytes);
                writer.WriteLengthPrefixedBytes(machineBytes);
                writer.WriteLengthPrefixedBytes(osUserBytes);
                writer.WriteLengthPrefixedBytes(programBytes);
            }
        }

		/// <summary>
		/// In byte-length mode the Int16 count sets the key size. Otherwise a fixed 16-byte buffer
		/// is filled from chunked data, and the count is not used for its size.
		/// </summary>
		internal override void ReadFrom(PacketReader reader)
		{
			int num = reader.ReadInt16();
			if (useByteLengths)
			{
				this.sessionKey = new byte[num];
				reader.ReadBytes(this.sessionKey, 0, num);
				return;
			}
			this.sessionKey = new byte[0x10];
			reader.ReadChunkedInto(this.sessionKey, 0);
		}

		internal byte[] GetSessionKey()
		{
			return this.sessionKey;
		}
	}
}
