// Stand-in for Visual Studio's data-designer type DataExplorerConnection: a connection of the
// host's Data (Server) Explorer.
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Data
{
	public class DataExplorerConnection
	{
		public DataExplorerConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; private set; }

		/// <summary>The connection's node hierarchy; the host sets it.</summary>
		public IVsUIHierarchy Hierarchy { get; set; }
	}
}
