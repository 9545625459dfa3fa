/*
 * Per-statement caching choice; Implicit, value 0, is the default value.
 */
namespace JalroNia.DB2
{
	public enum DB2StatementCacheBehavior {
		Implicit = 0x0,
		Cache = 0x1,
		DoNotCache = 0x2
	}
}
