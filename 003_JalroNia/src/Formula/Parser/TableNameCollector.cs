/*
 * Collects the texts of tokens visited after a FROM token at a deeper level than it, for
 * SqlStatement.GetTableName to assemble into a name. Tokens with null text, kind 1020, or text
 * starting with ';' are ignored.
 */
using System.Collections;

namespace Formula.Parser {
    internal class TableNameCollector : ParseVisitor
    {
        internal const string RevisionId6 = "$Revision:   1.6.6.0  $";
        private int fromDepth;
        private ArrayList tableNames;
        internal void Collect( SqlToken parseTree )
        {
            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            fromDepth = 0;
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
        }
        internal int GetTableCount()
        {
            // 0 when no FROM was seen or the list was discarded.
            int retVal = 0;
            if ( tableNames != null ) retVal = tableNames.Count;
            return retVal;
        }
        internal string GetTableNameAt( int index )	{ return (string) tableNames[index]; }
        internal override bool Visit( SqlToken node, int p1 )
        {
            bool testFlag = true;
            if ( node.method_2() != null && node.method_0() != 1020 && node.method_2()[0] != ';' ) {
                // do other pattern/token match searches below....
                if ( node.method_12( "FROM" ) ) {
                    if ( tableNames == null ) {
                        tableNames = new ArrayList();
                        fromDepth = p1;
                    } else {
                        // A second FROM discards the collected texts and returns false; a further
                        // FROM would start a new list.
                        tableNames = null;
                        testFlag = false;
                    }
                } else {
                    if ( tableNames != null ) {
                        // Tokens at or above the FROM token's level are not collected and make
                        // Visit return false.
                        if ( p1 <= fromDepth )
                            testFlag = false;
                        else
                            tableNames.Add( node.method_2() );
                    }
                }
            }
            return testFlag;
        } // Visit
    }
}
