/*
 * Three-state value holding NULL, FALSE or TRUE, with NULL first.
 */
namespace MiviTra.Common
{
  internal enum CommonTertiary
  {
    NULL,
    FALSE,
    TRUE,
  }
}
