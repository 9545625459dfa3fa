using MiviTra.Common;

namespace JalroNia.SQLServer.Tds
{
	internal class PlainRequest : TdsRequest
	{
		internal const string RevisionTag2 = "$Revision:   1.7.4.0  $";

        internal PlainRequest(TdsConnection tds) : base( tds, 13 ) {}
        
		protected override void SendRequest( SQLServerCommand cmd )
		{
			WriteHeader();
			packetWriter.EndMessage(); 		// Finish packet
			connection.SetReceiveTimeout( this.receiveTimeout );
			packetReader.Send();		// Send message
		}
	}
}
