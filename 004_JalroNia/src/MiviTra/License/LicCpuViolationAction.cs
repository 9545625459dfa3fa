/*
 * Names three actions for a CPU violation: none, warn or error.
 */
namespace MiviTra.License
{
  internal enum LicCpuViolationAction
  {
    None,
    Warn,
    Error,
  }
}
