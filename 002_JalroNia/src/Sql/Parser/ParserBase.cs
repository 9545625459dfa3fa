namespace Sql.Parser
{
	/// <summary>
	/// What a tree walk calls at each node of a parse tree (with the node's depth); false ends
	/// the walk.
	/// </summary>
	internal abstract class ParserBase
	{
		internal abstract bool Visit(ParseNode node, int depth);
	}
}
