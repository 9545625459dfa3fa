using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	internal class TdsAttentionRequest : TdsSession
	{
		internal const string AttentionRevision = "$Revision:   1.7.3.0  $";

		/// <summary>
		/// Constructor.
		/// </summary>
		internal TdsAttentionRequest( TdsConnection transport ) : base( transport, 6 ) { }

		/// <summary>
		/// Sends the attention packet alone (no body); the server stops the running command and
		/// acknowledges with a DONE carrying the attention bit.
		/// </summary>
		internal override void Run()
		{
			Writer.BeginMessage(TdsVersion);
			Writer.EndMessage();
		}
	}
}
