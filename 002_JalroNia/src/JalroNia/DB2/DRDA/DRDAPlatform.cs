/*
 * Short-backed platform codes 0 to 8; UNKNOWN is 0, the default.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DRDAPlatform: short
	{
		UNKNOWN  = 0x0000,
		NT		 = 0x0001,
		AIX		 = 0x0002,
		MVS		 = 0x0003,
		LINUX	 = 0x0004,
		SUN		 = 0x0005,
		HPUX	 = 0x0006,
		LINUX390 = 0x0007,
		AS400    = 0x0008
	}
}
