namespace Sybase.Client
{
	/// <summary>
	/// A statement run as dynamic SQL: the name it is prepared under.
	/// </summary>
	internal sealed class QueryTemplate
	{
		internal readonly string Name;

		internal QueryTemplate(string name)
		{
			Name = name;
		}
	}
}
