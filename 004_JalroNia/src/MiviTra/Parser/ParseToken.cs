/*
 * Lists five internal token codes with explicit values 0 through 4.
 */
namespace MiviTra.Parser
{
    #region Enumeration Types
    internal enum ParseToken
    {
        Option0 = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 3,
        Option4 = 4
    };
    #endregion
}
