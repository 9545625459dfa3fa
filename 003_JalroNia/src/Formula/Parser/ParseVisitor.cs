/*
 * Visitor contract: Visit gets each node and an int, and returns a bool to the walker.
 */
namespace Formula.Parser {
    internal abstract class ParseVisitor
    {
        internal const string RevisionId = "$Revision:   1.7.6.0  $";
        // methods
        internal abstract bool Visit( SqlToken GenericTreeNode, int elmtID );

    }
}
