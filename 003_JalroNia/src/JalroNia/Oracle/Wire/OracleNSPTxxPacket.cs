/*
 * Holds the connection plus its reader and writer, fetched once at construction, so subclasses
 * such as the accept packet parse through them.
 */
namespace JalroNia.Oracle.Wire
{
	/*
	** Description:
	**		Base class for all Net8 protocol packets.
	*/
///////////////////////////////////////
	internal class OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.13  $";
		protected OracleCommunication comm;
		protected OracleDataProvider reader;
		protected OracleDataConsumer writer;

		internal OracleNSPTxxPacket(OracleCommunication commArg)
		{
			comm = commArg;
			reader = comm.Reader;
			writer = comm.Writer;
		}
	}
}
