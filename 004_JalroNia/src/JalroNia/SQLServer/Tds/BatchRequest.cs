using MiviTra.Common;

namespace JalroNia.SQLServer.Tds 
{
	/** <summary>Represents Batch execution.</summary> */
	internal class BatchRequest : TdsRequest
	{
		internal const string RevisionTag6 = "$Revision:   1.6.5.0  $";
		
		internal BatchRequest( TdsConnection tds ) : base( tds, 1 ) {}

		internal override void Execute( SQLServerCommand cmd )
		{
            this.SendRequest(cmd);
            this.ProcessTokens();
		}
	} // Class
}
