/*
 * Exposes one process-wide OraclePerformanceCounters instance, built during type initialization
 * and registered under the provider's counter source name and category description.
 */
using MiviTra.Common;
using Database.Common;
using System.Diagnostics;
using System.Security.Permissions;

namespace JalroNia.Oracle
{
	internal sealed class OraclePerformanceCounters : CommonCounters
	{
		/// <summary>
		/// Asserts write access to this counter category on the local machine while constructing.
		/// </summary>
		[PerformanceCounterPermissionAttribute(SecurityAction.Assert, PermissionAccess = PerformanceCounterPermissionAccess.Write, MachineName = ".", CategoryName = "TalraRa Connect for ADO.NET Oracle Data Provider")]	
		private OraclePerformanceCounters() : base()
	    {
			InitCounters(OracleStrings.SOURCE_NAME, OracleStrings.COUNTER_CATEGORY_DESCRIPTION);
		}

		// Singleton instance of our performance counters:
        public static readonly OraclePerformanceCounters Instance = new OraclePerformanceCounters();
	}
}
