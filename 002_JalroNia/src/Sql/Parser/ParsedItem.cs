namespace Sql.Parser
{
	/// <summary>
	/// What ParseListener knows of one section (select list element) of a statement: whether an
	/// update can target it.
	/// </summary>
	internal sealed class ParsedItem
	{
		private bool target;

		internal ParsedItem(bool isTarget)
		{
			target = isTarget;
		}

		internal bool IsTarget()
		{
			return target;
		}

		internal void SetTarget(bool isTarget)
		{
			target = isTarget;
		}
	}
}
