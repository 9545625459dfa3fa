/*
 * Lists five int-backed parser tokens, Token0 through Token4, numbered 0 to 4.
 */
namespace MiviTra.Parser
{
    internal enum ParserToken : int
    {
        Token0 = 0,
        Token1,
        Token2,
        Token3,
        Token4,
    }

}
