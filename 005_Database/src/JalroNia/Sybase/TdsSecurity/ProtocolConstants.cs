namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// The TDS 5.0 packet types and tokens, the base of the transport (TdsConnection). The values
	/// are the ones the session and request classes write and switch on.
	/// </summary>
	internal class ProtocolConstants
	{
		// Packet types (byte 0 of the header).
		internal const int PacketLogin = 2;
		internal const int PacketResponse = 4;
		internal const int PacketAttention = 6;
		internal const int PacketBulk = 7;
		internal const int PacketNormal = 15;

		// Tokens.
		internal const byte TokenLanguage = 0x21;
		internal const byte TokenParamFormat2 = 0x20;
		internal const byte TokenRowFormat2 = 0x61;
		internal const byte TokenLogout = 0x71;
		internal const byte TokenReturnStatus = 0x79;
		internal const byte TokenOrderBy = 0xA9;
		internal const byte TokenLoginAck = 0xAD;
		internal const byte TokenControl = 0xAE;
		internal const byte TokenRow = 0xD1;
		internal const byte TokenParams = 0xD7;
		internal const byte TokenCapability = 0xE2;
		internal const byte TokenEnvChange = 0xE3;
		internal const byte TokenEed = 0xE5;
		internal const byte TokenDynamic = 0xE7;
		internal const byte TokenParamFormat = 0xEC;
		internal const byte TokenRowFormat = 0xEE;
		internal const byte TokenDone = 0xFD;
		internal const byte TokenDoneProc = 0xFE;
		internal const byte TokenDoneInProc = 0xFF;

		// DONE status bits.
		internal const int DoneMore = 0x01;
		internal const int DoneError = 0x02;
		internal const int DoneCount = 0x10;
		internal const int DoneAttention = 0x20;
	}
}
