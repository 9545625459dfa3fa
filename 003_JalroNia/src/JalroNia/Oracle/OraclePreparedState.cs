/*
 * Three states for statement preparation: not prepared, or prepared one of two ways.
 */
namespace JalroNia.Oracle
{
	internal enum OraclePreparedState
	{
		NotPrepared,
		OAll7Prepared,
		OAll8Prepared
	}
}
