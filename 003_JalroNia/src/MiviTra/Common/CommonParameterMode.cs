/*
 * Enumerates three parameter modes, each with an explicit value from zero.
 */
namespace MiviTra.Common
{
    internal enum CommonParameterMode
    {
        ANSI          = 0x00,
        NativeByOrdinal = 0x01,
        NativeByName  = 0x02
    }
}
