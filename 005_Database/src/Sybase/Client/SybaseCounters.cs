using Database.Common;

namespace Sybase.Client
{
	/// <summary>
	/// The provider's performance counters (pools, pooled and open connections, failures) in the
	/// provider's own counter category.
	/// </summary>
	internal sealed class SybaseCounters : CommonCounters
	{
		internal static readonly SybaseCounters Instance = new SybaseCounters();

		private SybaseCounters()
		{
			InitCounters(SybaseStrings.SOURCE_NAME, SybaseStrings.COUNTER_CATEGORY_DESCRIPTION);
		}
	}
}
