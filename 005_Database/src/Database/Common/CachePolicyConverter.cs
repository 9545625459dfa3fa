/*
 * Supplies four cache-policy names as standard values, matched case-insensitively when converting
 * strings.
 */
namespace Database.Common
{
	internal sealed class CachePolicyConverter : StringListConverter
	{
		public CachePolicyConverter()
			: base(new string[] {"LeastRecentlyUsed", "MostRecentlyUsed", "MostFrequentlyUsed", "LeastFrequentlyUsed"})
		{
		}
	}
}
