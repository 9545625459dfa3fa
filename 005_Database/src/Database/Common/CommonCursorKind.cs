/*
 * Lists six cursor kinds, Kind0 through Kind5, numbered 0 to 5.
 */
namespace Database.Common
{
	internal enum CommonCursorKind
	{
		Kind0 = 0,
		Kind1,
		Kind2,
		Kind3,
		Kind4,
		Kind5,
	}
}
