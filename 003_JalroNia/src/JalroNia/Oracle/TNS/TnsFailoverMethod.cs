/*
 * Failover method values, where None and Default share the value zero.
 */
namespace JalroNia.Oracle.TNS
{
	internal enum TnsFailoverMethod
	{
		Default = 0,
		Preconnect,
		Basic,
		None = Default,
	}
}
