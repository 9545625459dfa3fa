/*
 * Six phases implicitly numbered 0 through 5; Phase0 is the default.
 */
namespace JalroNia.DB2
{
	internal enum ReplyPhase 
	{
		Phase0,
		Phase1,
		Phase2,
		Phase3,
		Phase4,
		Phase5
	}
}
