/*
 * Five stages implicitly numbered 0 through 4; Stage0 is the default.
 */
namespace JalroNia.DB2
{
	internal enum ProcessStage 
	{
		Stage0,
		Stage1,
		Stage2,
		Stage3,
		Stage4
	}
}
