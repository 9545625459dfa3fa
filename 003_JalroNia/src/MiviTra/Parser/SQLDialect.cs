/*
 * Lists five SQL dialects, each pinned to an explicit numeric value.
 */
namespace MiviTra.Parser
{
    internal enum SQLDialect
    {
        Ansi            = 0x00,
        Oracle          = 0x01,
        Sybase			= 0x02,
        SQLServer		= 0x03,
        DB2				= 0x04
    }
}
