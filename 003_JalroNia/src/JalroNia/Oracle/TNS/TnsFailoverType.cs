/*
 * Failover types, where None is 1 and is distinct from Default.
 */
namespace JalroNia.Oracle.TNS
{
	internal enum TnsFailoverType
	{
		Default = 0,
		None ,
		Session ,
		Select 
	}
}
