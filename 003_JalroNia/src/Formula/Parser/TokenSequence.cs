/*
 * Wraps the texts of one select-list group and classifies its shape by each text's first
 * character: plain name, star alone, or star with other text. CharClassifier.smethod_2 decides
 * which characters are acceptable, together with smethod_0 and the dialect for the first text.
 */
using System.Collections;
using System.Text;

namespace Formula.Parser {
    internal sealed class TokenSequence
    {
        internal const string RevisionId = "$Revision:   1.2.6.0  $";
        private ArrayList tokens;
        private SqlDialect dialect;

        internal TokenSequence( ArrayList resultBreadthClass, SqlDialect parser_idt )
        {
            tokens = resultBreadthClass;
            dialect = parser_idt;
        }

        internal string GetText()
        {
            int numTokens = tokens.Count;
            StringBuilder str = new StringBuilder( numTokens );
            for ( int i = 0; i < numTokens; i++ ) str.Append( (string)tokens[i] );
            return str.ToString();
        }
        
        internal bool IsSimpleName()
        {
            // False if a text failing smethod_2 starts with '(' or '*', or if the first text fails
            // both smethod_2 and smethod_0; an empty group gives true.
            for ( int i = 0; i < tokens.Count; i++ ) {
                string str = (string) tokens[i];
                if ( !CharClassifier.smethod_2( str[0] ) ) {
                    if ( i == 0 && !CharClassifier.smethod_0( dialect, str[0] ) ) return false;
                    if ( str[0] == '(' ) return false;
                    if ( str[0] == '*' ) return false;
                }
            }
            return true;
        }

        internal bool IsStarOnly()
        {
            bool retFlag = false;
            // True only when at least one text starts with '*' and every other text passes
            // smethod_2 and does not start with '('.
            for ( int i = 0; i < tokens.Count; i++ ) {
                string str = (string) tokens[i];
                if ( str[0] == '*' ) retFlag = true;
                else {
                    if ( str[0] == '(' ) return false;
                    if ( !CharClassifier.smethod_2( str[0] ) ) return false;
                }
            }
            return retFlag;
        }

        internal bool HasStarAndName()
        {
            bool retFlag = false;
            bool testFlag = false;
            for ( int i = 0; i < tokens.Count; i++ ) {
                string str = (string) tokens[i];
                if ( str[0] == '*' ) retFlag = true;
                else {
                    if ( str[0] == '(' ) return false;
                    if ( !CharClassifier.smethod_2( str[0] ) ) testFlag = true;
                }
            }
            // True only with a star text, no text starting with '(', and some other text failing
            // smethod_2.
            if ( retFlag ) return testFlag;
            return false;
        } // HasStarAndName
    }
}
