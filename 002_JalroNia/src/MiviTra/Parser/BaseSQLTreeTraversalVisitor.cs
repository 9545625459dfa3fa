/*
 * Tree-walk callback: it receives each node and its level and returns whether to continue.
 */
namespace MiviTra.Parser {
	/// <footprint>
	/// $Revision:   1.7  $
	/// </footprint>
	internal abstract class BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.7  $";

		internal abstract bool visit(BaseSQLTreeNode node, int level);
	}
	
}
