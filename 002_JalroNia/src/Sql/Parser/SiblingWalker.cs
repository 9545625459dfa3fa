/*
 * Recursively walks the children of a node, handing each child to the listener after its own
 * descendants; the starting node itself is never handed over.
 */
namespace Sql.Parser
{
	internal class SiblingWalker : TreeWalkerBase
	{
		internal const string RevisionTag2 = "$Revision:   1.2.5.0  $";

		internal SiblingWalker()
		{
		}

		internal bool WalkSiblings( ParseNode node )
		{
			bool isMore = true;
			Depth++;
			if( node != null )
			{
				if( isMore )
				{
					node = node.GetFirstChild();
					for( ; node != null && isMore != false; node = node.GetNextSibling() )
					{
						isMore = WalkSiblings( node );
						isMore = summarizeSubtree( node, Depth );
					}
				}
			}
			Depth--;
			return isMore;
		}
	}
}
