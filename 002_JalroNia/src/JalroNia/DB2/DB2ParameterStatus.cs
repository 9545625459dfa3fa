/*
 * Parameter status codes: OK is 0, Null is 2, and 1 is unnamed.
 */
namespace JalroNia.DB2
{
	public enum DB2ParameterStatus
	{
		OK = 0,
		Null = 2
	}
}
