/*
 * Holds (group number, token) pairs recorded by a subclass's walk and serves them by group.
 * GetValues returns the texts and GetNodes the tokens, both in recorded order and both null when
 * the group is empty. ReplaceValue tokenizes new text and splices it over the group's span. The
 * base Visit records nothing.
 */
using System.Collections;

namespace Formula.Parser {
    internal class GroupedTokens : ParseVisitor
    {
        internal const string RevisionId2 = "$Revision:   1.10.6.0  $";
        private SqlDialect dialect;
        /// <summary>
        /// Entries alternate: a boxed int group number, then its SqlToken, so every reader steps
        /// two slots per pair.
        /// </summary>
        protected ArrayList pairs;
        internal GroupedTokens( SqlDialect parser_idt )
        {
            dialect = parser_idt;
            pairs = new ArrayList();
        }

        internal ArrayList GetValues( int elmtID )
        {
            ArrayList tempTokenList = new ArrayList();
            int numEntries = pairs.Count;
            int storedElmtsID;
            SqlToken node;
            for ( int i = 0; i < numEntries; i++ ) {
                storedElmtsID = (int) pairs[i];
                i++;
                node = (SqlToken) pairs[i];
                if ( storedElmtsID == elmtID )
                    tempTokenList.Add( node.method_2() );
            }
            if ( tempTokenList.Count == 0 ) tempTokenList = null;
            return tempTokenList;
        }

        internal ArrayList GetNodes( int elmtID )
        {
            ArrayList tempTokenList = null;
            int numEntries = pairs.Count;
            tempTokenList = new ArrayList();
            int storedElmtsID;
            SqlToken node;
            for ( int i = 0; i < numEntries; i++ ) {
                storedElmtsID = (int) pairs[i];
                i++;
                node = (SqlToken) pairs[i];
                if ( storedElmtsID == elmtID )
                    tempTokenList.Add( node );
            }
            if ( tempTokenList.Count == 0 ) tempTokenList = null;
            return tempTokenList;
        }

        internal void ReplaceValue( int elmtID, string insertStr )
        {
            SqlToken lastNode = null, firstNode = null;
            int numEntries = pairs.Count;
            int storedElmtsID;
            SqlToken node = null;
            for ( int i = 0; i < numEntries; i++ ) {
                storedElmtsID = (int) pairs[i];
                i++;
                node = (SqlToken) pairs[i];
                // firstNode is the group's first token whose text is not blank, and lastNode is
                // its last token; e.g. texts ' ', 'a', 'b' give 'a' and 'b'.
                if ( storedElmtsID == elmtID ) {
                    if ( firstNode == null && node.method_2().Trim().Length != 0 ) firstNode = node;	// the node cannot be empty (use space to fake an empty str)
                    lastNode = node;
                }
            }

            // insert a the LanguageToken
            if ( lastNode != null ) {
                // Built with no renderer and with FlagOne, the flag Tokenize sets when the text
                // has a marker character.
                TokenBuilder LanguageTokenAnalyzerClass = new TokenBuilder( null, SqlStatement.FlagOne, false, dialect );
                LanguageTokenAnalyzerClass.method_0( null );
                SqlToken syntaxNode = LanguageTokenAnalyzerClass.method_1( insertStr, '"' );
                // A group made only of blank tokens replaces just its last token.
                if ( firstNode == null ) firstNode = lastNode;
                // The span passed to method_21 runs from firstNode to lastNode, so the group's
                // leading blank tokens are left in place.
                firstNode.method_11().method_21( firstNode, lastNode, syntaxNode );
            }
        }

        internal override bool Visit( SqlToken treeNode, int elmtID ) {
            return true;
        }
    }
}
