/*
 * Row outcome values, implicitly numbered 0, 1, 2; OK is the default.
 */
namespace JalroNia.DB2
{
	public enum DB2RowStatus
	{
		OK,
		Failed,
		SchemaViolation
	}
}
