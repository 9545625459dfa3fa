namespace Sql.Parser
{
	/// <version> 1.6.5.0 </version>
	internal class NodeFinder : ParserBase
	{
		internal const string RevisionTag = "$Revision:   1.6.5.0  $";

		internal int targetKind;

		internal ParseNode found;

		/// <summary>
		/// Resets the result before each walk, so a search with no match returns null.
		/// </summary>
		internal ParseNode FindNode( ParseNode root, int kind )
		{
			NodeVisitor walker = new NodeVisitor();
			found = null;
			targetKind = kind;
			walker.Attach( this );
			walker.walk( root );
			return found;
		}

		/// <summary>
		/// The first node of the kind sought ends the walk.
		/// </summary>
		internal override bool Visit( ParseNode node, int depth )
		{
			if( node.get_type == targetKind )
			{
				found = node;
				return false;
			}
			return true;
		}
	}
}
