using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class RowSetSizeParser : ParserBase
    {
        internal const string RevisionTag = "$Revision:   1.1.4.0  $";

        internal RowSetSizeParser(ParseContext ax)
            : base(ax)
        {
        }

        internal static bool IsRowSetSizeKeyword(string ax)
        {
            // The keyword is matched case-insensitively by string.Compare using the current
            // culture. An exact match is required, so surrounding whitespace makes the match fail.
            if (string.Compare(ax, "ROWSETSIZE", true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
