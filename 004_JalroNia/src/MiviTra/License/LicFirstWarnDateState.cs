/*
 * Records whether a first warn date is unknown, obtained or failed.
 */
namespace MiviTra.License
{
  internal enum LicFirstWarnDateState
  {
    Unknown,
    Obtained,
    Failed,
  }
}
