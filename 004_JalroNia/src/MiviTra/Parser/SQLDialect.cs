/*
 * SQL dialect codes, with Ansi as the zero default value.
 */
namespace MiviTra.Parser
{
	// Defines sql dialects
	internal enum SQLDialect
	{
		Ansi        = 0x00,
		Oracle      = 0x01,
		Sybase      = 0x02,
		SQLServer   = 0x03,
		DB2         = 0x04,
	}
}
