// Stand-in for Visual Studio's data-designer type DataExplorerConnection.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Data
{
	public class DataExplorerConnection
	{
		public DataExplorerConnection(string displayName, Guid provider, string connectionString)
		{
			DisplayName = displayName;
			Provider = provider;
			ConnectionString = connectionString;
		}

		public string DisplayName { get; private set; }

		public Guid Provider { get; private set; }

		public string ConnectionString { get; private set; }

		/// <summary>The node's hierarchy; the host sets it.</summary>
		public IVsUIHierarchy Hierarchy { get; set; }
	}
}
