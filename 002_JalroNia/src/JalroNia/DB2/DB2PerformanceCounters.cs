/*
 * Keeps one shared set of performance counters for the DB2 provider, created once by the static
 * constructor the first time the class is used.
 */
namespace JalroNia.DB2
{
using Database.Common;

internal sealed class DB2PerformanceCounters : CommonCounters {
	internal const string RevisionTag4 = "$Revision:   1.3.2.0  $";

	/// <summary>Singleton declaration.</summary>
	public static readonly DB2PerformanceCounters Instance;

	static DB2PerformanceCounters() {
		Instance = new  DB2PerformanceCounters();
	}

	/// <summary>Constructor.</summary>
	[System.Diagnostics.PerformanceCounterPermission(System.Security.Permissions.SecurityAction.Assert, PermissionAccess=System.Diagnostics.PerformanceCounterPermissionAccess.Write, MachineName=".", CategoryName="TalraRa Connect for ADO.NET DB2 Data Provider")]
	private  DB2PerformanceCounters() : base() {
		// Counters are set up under the provider's source name and category description, and the
		// permission assert on this constructor allows writing to that counter category on the
		// local machine.
		base.InitCounters(DB2Strings.SOURCE_NAME,         DB2Strings.COUNTER_CATEGORY_DESCRIPTION);

	} // constructor

} // class DB2PerformanceCounters


} // namespace JalroNia.DB2
