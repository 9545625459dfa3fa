/*
 * Names three parameter modes: ANSI, and native by ordinal or name.
 */
namespace MiviTra.Common
{
  internal enum CommonParameterMode
  {
    ANSI,
    NativeByOrdinal,
    NativeByName,
  }
}
