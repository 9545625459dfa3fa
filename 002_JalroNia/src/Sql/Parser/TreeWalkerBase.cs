namespace Sql.Parser
{
	/// <version> 1.13.5.0 </version>
	internal class TreeWalkerBase
	{
		internal const string RevisionTag = "$Revision:   1.13.5.0  $";

		private ParserBase _Control;
		/// <summary>
		/// Add walker as listener to our events.
		/// </summary>
		/// <param name="listener"></param>
		internal void Attach ( ParserBase listener ) 
		{
			_Control = listener;
		}

		/// <summary>
		/// tracks the depth of the walk.
		/// </summary>
		protected int Depth = -1;

		internal TreeWalkerBase()
		{
		}

		/// <summary>
		/// Hands the node to the attached listener; with none, the walk goes on.
		/// </summary>
		protected bool summarizeSubtree(ParseNode node, int depth)
		{
			if (_Control == null)
			{
				return true;
			}
			return _Control.Visit(node, depth);
		}
	}
}
