using System;

namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Thrown by the reader when a MARKER packet arrives where data was expected: the server's
	/// answer to a break (cancel). OracleNSPTDAPacket catches it and reads on to the reply that
	/// follows the marker.
	/// </summary>
	internal class OracleMarkerException : Exception
	{
		public OracleMarkerException()
		{
		}
	}
}
