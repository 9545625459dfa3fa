namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// LOGOUT (0x71) with its options byte; the server answers with DONE and closes the link.
	/// </summary>
	internal class TdsLogoutRequest : TdsSession
	{
		internal TdsLogoutRequest(TdsConnection transport) : base(transport, ProtocolConstants.PacketNormal)
		{
		}

		internal override void Run()
		{
			SendRequest();
			ReadResponse();
		}

		protected override void WriteRequest()
		{
			BeginRequest();
			Writer.WriteByte(ProtocolConstants.TokenLogout);
			Writer.WriteByte(0);
		}
	}
}
