/*
 * Gives short codes from 112 to 127 to seven names, with UNK at 0.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum FDODSCType: short
	{
		UNK=(short)0,SDA=(short)112,RLO=(short)113,GDA=(short)117,
		NGDA=(short)118,MDD=(short)120,ISD=(short)126,
		CPT=(short)127,
	}
}
