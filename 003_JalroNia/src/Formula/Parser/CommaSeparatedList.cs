/*
 * Splits the tokens after a kind-1014 token into comma-separated groups, storing each token with
 * its zero-based group number in the inherited pairs list for GroupedTokens to read or rewrite.
 * CountGroups walks the tree and returns the group count. Split walks the same way, but when given
 * offset text it hands a new kind-1016 token to the kind-1014 token's method_20 and returns false
 * there.
 */
namespace Formula.Parser {
    internal class CommaSeparatedList : GroupedTokens
    {
        internal const string RevisionId3 = "$Revision:   1.8.6.0  $";
        /// <summary>
        /// Zero until a kind-1014 token is seen, so earlier tokens are not stored. It then becomes
        /// 1 and grows by one per comma at depth zero; tokens are stored under groupCount - 1.
        /// </summary>
        private int groupCount;
        private int parenDepth;
        private int intoDepth;
        private string replacementText;
        internal CommaSeparatedList( SqlDialect parser_idt ) : base( parser_idt ) { }

        internal void Split( SqlToken parseTree, string offset )
        {
            replacementText = offset;
            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            parenDepth = -1;	// where '(' will add to (- sign indicates unintialized)
            groupCount = 0;	// 1 for all INTO elements - initialize to 0
            intoDepth = -1;	// elmtID
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
        }

        internal int CountGroups( SqlToken parseTree )
        {

            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            parenDepth = -1;	// where '(' will add to (- sign indicates unintialized)
            groupCount = 0;	// 1 for all INTO elements - initialize to 0
            intoDepth = -1;	// elmtID
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
            return groupCount;
        }

        internal override bool Visit( SqlToken node, int p1 )
        {
            bool testFlag = true;
            if ( node.method_0() == 1014 ) {
                parenDepth = 0;
                groupCount = 1;          // we're in the 'INTO' list - mark listSize to 1
                intoDepth = p1;
                if ( replacementText != null ) {
                    SqlToken newNode = new SqlToken( 1016, " " + replacementText + " " );
                    node.method_20( newNode );
                    return false;
                }
            } else {
                if ( intoDepth == p1 )
                    testFlag = false;
                else {
                    if ( node.method_2() != null && groupCount > 0 ) {
                        char tokenChar = node.method_2()[0];
                        if ( tokenChar == '(' )
                            parenDepth++;
                        else if ( tokenChar == ')' )
                            parenDepth--;
                        // E.g. texts a , f ( x , y ): a is group 0 and the first comma starts
                        // group 1. '(' lifts depth to 1, so the inner comma stays in group 1
                        // together with f, (, x, y and ')'.
                        if ( node.method_2()[0] == ',' && parenDepth == 0 )
                            groupCount++;
                        else {
                            pairs.Add( groupCount - 1 );
                            pairs.Add( node );
                        }
                    }
                }
            }
            return testFlag;
        }
    }
}
