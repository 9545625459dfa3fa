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
	}
}
