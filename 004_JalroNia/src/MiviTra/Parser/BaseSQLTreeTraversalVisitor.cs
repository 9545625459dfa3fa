namespace MiviTra.Parser
{
  /// <summary>
  /// Visitor called for each node while a parse tree is traversed.
  /// </summary>
  internal abstract class BaseSQLTreeTraversalVisitor
  {
    internal const string footprint = "$Revision:   1.7  $";

    protected BaseSQLTreeTraversalVisitor()
    {
    }

    /// <summary>
    /// Return value signals the traverser whether to continue; its use is decided by the traverser.
    /// </summary>
    internal abstract bool visit(BaseSQLTreeNode node, int level);
  }
}
