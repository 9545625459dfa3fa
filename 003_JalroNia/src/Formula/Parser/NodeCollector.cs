/*
 * Walks a token tree and gathers, in visit order, every token of one kind fixed by the dialect:
 * 1049 for placeholder dialects, otherwise 1050 for quote dialects, otherwise 1018.
 * SqlStatement.CollectColumns keeps the list as its parameter tokens.
 */
using System.Collections;

namespace Formula.Parser {
    internal sealed class NodeCollector : ParseVisitor
    {
        internal const string RevisionId4 = "$Revision:   1.9.6.0  $";
        private int markerKind;
        private ArrayList matches = new ArrayList();
        internal NodeCollector( SqlDialect parser_idt )
        {
            // const_4 passes both dialect tests and takes 1049, because this test runs first.
            if ( SqlStatement.IsPlaceholderDialect( parser_idt ) )  {
                markerKind = 1049;
                return;
            }
            if ( SqlStatement.IsQuoteDialect( parser_idt ) )   {
                markerKind = 1050;
                return;
            }
            markerKind = 1018;
        }
        internal ArrayList CollectMatches( SqlToken parseTree )
        {
            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
            // Each call appends to and returns the same list.
            return matches;
        }
        internal override bool Visit( SqlToken node, int p1 )
        {
            if ( node.method_0() == 1018 && markerKind == 1018 )
                matches.Add( node );
            else if ( node.method_0() == 1049 && markerKind == 1049 )
                matches.Add( node );
            else if ( node.method_0() == 1050 && markerKind == 1050 )
                matches.Add( node );
            return true;
        }
    }
}
