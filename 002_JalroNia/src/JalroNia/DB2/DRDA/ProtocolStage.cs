/*
 * Four stages numbered 0 to 3; int-backed despite the hex literals.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ProtocolStage
	{
		Step0 = 0x0000,
		Step1 = 0x0001,
		Step2 = 0x0002,
		Step3 = 0x0003
	}
}
