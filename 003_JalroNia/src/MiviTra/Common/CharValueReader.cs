/*
 * Returns one character from the parse tree: ReadCharValue walks from the wrapped root to its
 * first child's second following sibling and, if that node's text is exactly three characters
 * long, returns the middle one.
 */
using Token = Formula.Parser.SqlToken;

namespace MiviTra.Common
{
    internal class CharValueReader : ParseNodeWrapper
    {
        internal const string SourceRevision = "$Revision:   1.2.6.0  $";

        internal CharValueReader(Token token) : base(token)
        {
        }

        internal char ReadCharValue()
        {
            char result = '\0';
            Token node = rootNode;

            node = node.GetFirstChild();
            node = node.GetNextSibling();
            node = node.GetNextSibling();
            // Any other text length returns '\0', so a result of '\0' can also mean the text was
            // not three characters long.
            if (3 == node.GetText().Length)
                result = node.GetText()[1];
            return result;
        }
    }
}
