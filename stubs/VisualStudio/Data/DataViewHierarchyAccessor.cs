// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataViewHierarchyAccessor:
// the Server Explorer nodes of one connection. The host gives each node (item id) its object
// identifier; DropObjectNode removes the node.
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Data
{
	public class DataViewHierarchyAccessor
	{
		private readonly IDictionary<int, object[]> m_nodes;

		public DataViewHierarchyAccessor(DataConnection connection, IDictionary<int, object[]> nodes, IVsUIHierarchy hierarchy)
		{
			Connection = connection;
			m_nodes = nodes ?? new Dictionary<int, object[]>();
			Hierarchy = hierarchy;
		}

		public DataConnection Connection { get; private set; }

		public IVsUIHierarchy Hierarchy { get; private set; }

		public object[] GetObjectIdentifier(int itemId)
		{
			object[] identifier;
			return m_nodes.TryGetValue(itemId, out identifier) ? identifier : null;
		}

		public void DropObjectNode(int itemId)
		{
			m_nodes.Remove(itemId);
		}
	}
}
