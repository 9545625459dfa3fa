/*
 * Tells whether a second node comes before a first one in the first node's sibling chain.
 */
namespace Sql.Parser
{
	internal class SiblingOrderChecker : TreeWalkerBase
	{
		internal const string _Version = "$Revision:   1.2.5.0  $";

		internal bool walk( ParseNode myself, ParseNode myBrother )
		{
			ParseNode his_first = myself.GetParent().GetFirstChild();
			ParseNode myBrotherParent = myBrother.GetParent();
			ParseNode his_nextBro;

			// if the nodes we compare are first children, we can shortcut.
			if ( his_first == myself )
			{
				// When both nodes head their parents' chains, the answer is true without scanning.
				his_nextBro = myBrotherParent.GetFirstChild();
				if ( his_nextBro == myBrother ) {
					return true;
				}	
			}
			his_nextBro = his_first;
			// Whichever node is met first decides: myself gives false, myBrother gives true.
			while ( his_nextBro != null )
			{
				if ( his_nextBro == myself )
				{
					return false;
				}
				if ( his_nextBro == myBrother ) {
					return true;
				}
				his_nextBro = his_nextBro.GetNextSibling();
			}
			return false;
		}
	}
}
