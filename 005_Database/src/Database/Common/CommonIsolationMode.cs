/*
 * Lists four isolation modes, Mode0 through Mode3, numbered 0 to 3.
 */
namespace Database.Common
{
	internal enum CommonIsolationMode
	{
		Mode0=0,
		Mode1,
		Mode2,
		Mode3,
	}
}
