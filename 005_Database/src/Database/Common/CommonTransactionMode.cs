/*
 * Lists three transaction modes, Mode0 to Mode2, with values 0, 1 and 2.
 */
namespace Database.Common
{
    internal enum CommonTransactionMode
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
    }
}
