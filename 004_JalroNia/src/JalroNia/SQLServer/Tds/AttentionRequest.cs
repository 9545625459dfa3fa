using MiviTra.Common;
using JalroNia.SQLServer.Tds;

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds 
{
	/** <summary>Represents a TDS attention (cancel) request.</summary> */
	internal class AttentionRequest : TdsRequest
	{
		internal const string RevisionTag7 = "$Revision:   1.5.5.0  $";
		
		internal AttentionRequest( TdsConnection tds ) : base( tds, 6 ) {}
	}
}
