using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class DefaultParser : ParserBase
    {
        internal const string RevisionTag = "$Revision:   1.2.4.0  $";

        internal DefaultParser(ParseContext ax)
            : base(ax)
        {
        }
    }
}
