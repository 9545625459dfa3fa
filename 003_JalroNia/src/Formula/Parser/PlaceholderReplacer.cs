/*
 * Rewrites a token tree node by node. Every node whose kind has bit 8192 set goes to a
 * SqlClauseRenderer together with table text found near it. The renderer's main clause is then
 * spliced into that node through method_19 and method_13, and its where text replaces the token
 * the table text came from. Text that holds a parameter marker character, or a main clause
 * containing '(', is re-tokenized; anything else goes in as one token.
 */
using System;

using MiviTra.Common;

namespace Formula.Parser
{
    internal class PlaceholderReplacer : ParseVisitor
    {
        internal const string RevisionId5 = "$Revision:   1.5.6.0  $";
        private SqlClauseRenderer renderer;
        private SqlToken currentNode;
        private SqlDialect dialect;
        /// <summary>
        /// Token found by FindTableSignature for the current node, or null. It is cleared at the
        /// start of every search, so a token from an earlier node is never rewritten again.
        /// </summary>
        private SqlToken expressionNode;

        internal PlaceholderReplacer( SqlDialect parser_idt ) {
            dialect = parser_idt;
        }

        internal void Apply( SqlToken parseTree, SqlClauseRenderer statusMsgs )
        {
            ReplacementWalker LanguageParsingPreOrderTreeWalkerClass = new ReplacementWalker();
            renderer = statusMsgs;
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
        }

        internal override bool Visit( SqlToken node, int p1 )
        {
            // The kind is tested as a bit mask, so any kind with bit 8192 set is rewritten; 8208 =
            // 8192 + 16 is one of them.
            if ( node != null && ( node.method_0() & 8192 ) != 0 ) {
                currentNode = node;
                // FindTableSignature runs first because it sets expressionNode, the second target
                // that ApplyTransform rewrites.
                renderer.ParseClause( currentNode, FindTableSignature( currentNode ) );
                ApplyTransform( renderer.GetMainClause(),renderer.GetWhereText() );
            }
            return true;
        }

        // Method: check if <table signature> exists in the syntax tree
        private string FindTableSignature( SqlToken node )
        {
            expressionNode = null;
            // Other bit-8192 kinds pass an empty string to the renderer, while a kind-8208 node
            // whose search fails passes null.
            if ( node.method_0() != 8208 ) return "";	// if non-SELECT statement, return
            bool testValue = true;
            string tableStr = null;
            expressionNode = null;
            // get beyond ident at ([]) or ([db_, tab_, ident])
            while ( node != null && testValue != false ) {
                // Follows method_11 until it reaches a kind-1008 token or null. The token after
                // it, reached via method_17, is the one read and remembered.
                node = node.method_11();
                if ( node != null && node.method_0() == 1008 ) testValue = false;
            }
            if ( node != null ) {
                // The 1008 node may have no sibling.
                node = node.method_17(); // get beyond '('
                if ( node != null && node.method_0() == 1009 ) testValue = false;
            }
            if ( node != null ) {
                expressionNode = node;
                TokenTextReader converterClass = new TokenTextReader();
                tableStr = converterClass.method_0( node, false );
                if ( tableStr.Length == 0 ) tableStr = null;
            }
            return tableStr;
        }

        // Method: perform the transformation of input SQL language statement if
        //         <table signature> or <table expression> exists
        private void ApplyTransform( string tableSignature, string tableExpression )
        {
            // A null main clause from the renderer leaves the tree as it is.
            if ( tableSignature != null ) {
                SqlToken newSyntaxNode = null;
                TokenBuilder LanguageTokenAnalyzerClass = null;
                bool convertableFlag1 = true;
                bool convertableFlag2 = true;
                bool convertableFlag3 = true;
                if ( !SqlStatement.ContainsParameterMarker( tableSignature, dialect ) ) convertableFlag1 = false;
                if ( tableSignature.IndexOf( '(' ) == -1 ) convertableFlag3 = false;
                if ( tableExpression == null || !SqlStatement.ContainsParameterMarker( tableExpression, dialect ) ) convertableFlag2 = false;
                // The builder exists whenever any of the three flags is set, which covers every
                // branch below that calls method_1.
                if ( convertableFlag1 || convertableFlag3 || convertableFlag2 ) {
                    LanguageTokenAnalyzerClass = new TokenBuilder( renderer, SqlStatement.FlagOne, false, dialect );
                    LanguageTokenAnalyzerClass.method_0( null );
                }
                // Transform parseTree to new parseTree:
                bool testFlag;
                // An empty main clause is not padded and, unless it is re-tokenized, becomes a
                // kind-1020 token. Other text is padded, e.g. 'T1' becomes ' T1 ' in a kind-1016
                // token.
                if ( tableSignature == string.Empty ) testFlag = true;
                else {
                    tableSignature = " " + tableSignature + " ";
                    testFlag = false;
                }
                if ( convertableFlag1 || convertableFlag3 )
                    newSyntaxNode = LanguageTokenAnalyzerClass.method_1( tableSignature, '"' );
                else if ( testFlag ) newSyntaxNode = new SqlToken( 1020, tableSignature );
                else newSyntaxNode = new SqlToken( 1016, tableSignature );

                // Set: update the parse tree of the class
                currentNode.method_19();
                currentNode.method_13( newSyntaxNode );

                // Exec: transform the original statement:
                if ( expressionNode != null && tableExpression != null ) {
                    // The where text gets the same padding and is re-tokenized only if it holds a
                    // marker character.
                    tableExpression = " " + tableExpression + " ";
                    if ( convertableFlag2 )
                        newSyntaxNode = LanguageTokenAnalyzerClass.method_1( tableExpression, '"' );
                    else
                        newSyntaxNode = new SqlToken( 1016, tableExpression );
                    expressionNode.method_19();
                    expressionNode.method_13( newSyntaxNode );
                }
            }
        }
    }
}
