/*
 * Two internal enums: SQL Server major versions and TDS processing modes.
 */
using System.Net.Sockets;

using System.Transactions;
using System.Data.Common;

namespace JalroNia.SQLServer
{
	internal enum SQLServerMajorVersion
	{
		SQLServer7 = 0,
		/// <summary>
		/// Implicit values continue from zero: SQLServer2005 is 2 and SQLServerUnknown is 3.
		/// </summary>
		SQLServer2000,
		SQLServer2005,
		SQLServerUnknown
	}
}

namespace JalroNia.SQLServer.Tds
{
    internal enum ProcessMode
    {
        Full = 0,
		ResultSet = 1
    }
}
