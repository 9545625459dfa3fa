/*
 * Reports whether a given token object is reached when walking a tree, comparing by reference, so
 * a distinct token with equal text does not match.
 */
namespace Formula.Parser {
    internal class NodeMatcher : ParseVisitor
    {
        internal const string RevisionId7 = "$Revision:   1.6.6.0  $";
        private bool found;
        private SqlToken target;
        internal bool Contains( SqlToken parseTree, SqlToken descendNode )
        {
            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            target = descendNode;
            found = false;
            LanguageParsingPreOrderTreeWalkerClass.method_0( this );
            LanguageParsingPreOrderTreeWalkerClass.method_2( parseTree );
            return found;
        }
        internal override bool Visit( SqlToken node, int p1 )
        {
            bool testFlag = true;
            // On a match the flag is set and Visit returns false to the walker. Contains clears
            // the flag before each walk.
            if ( (object) node == (object) target ) {
                found = true;
                testFlag = false;
            }
            return testFlag;
        }
    }
}
