/*
 * Three-valued flag whose zero default is NULL, not FALSE.
 */
namespace MiviTra.Common
{
	internal enum CommonTertiary
	{
		NULL,
		FALSE,
		TRUE
	}
}
