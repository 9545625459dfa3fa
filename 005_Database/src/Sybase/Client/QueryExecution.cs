using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// An execution still reading its response; ending it reads the rest and frees the session.
	/// </summary>
	internal sealed class QueryExecution
	{
		private readonly TdsSession m_request;

		internal QueryExecution(TdsSession request)
		{
			m_request = request;
		}

		internal void EndExecute()
		{
			m_request.EndRequest();
		}
	}
}
