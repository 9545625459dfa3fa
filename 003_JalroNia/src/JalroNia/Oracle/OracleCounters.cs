/*
 * Provides one shared OracleCounters instance, created with the type, whose constructor sets up
 * the common counters under the Oracle source name and category description.
 */
using System.ComponentModel;

using MiviTra.Common;
using Database.Common;

namespace JalroNia.Oracle
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class OracleCounters : CommonCounters
	{
		public static readonly OracleCounters SingletonInstance = new OracleCounters();

		private OracleCounters() 
			: base()
		{
			InitCounters(OracleStrings.SOURCE_NAME, OracleStrings.COUNTER_CATEGORY_DESCRIPTION);
		}
	}
}
