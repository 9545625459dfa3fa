/*
 * Lists two options, Option0 and Option1, with values 0 and 1.
 */
namespace JalroNia.Sybase.TdsSecurity
{
	internal enum TdsOption
	{
		Option0 = 0,
		Option1 = 1,
	}
}
