namespace Sql.Parser
{
	internal class NodeVisitor : TreeWalkerBase
	{
		internal const string RevisionTag3 = "$Revision:   1.8.5.0  $";

		/// <summary>
		/// Reports whether a match was seen during a walk.
		/// </summary>
		private bool matchFound;
	}
}
