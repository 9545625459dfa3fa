// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataViewSupport.
using System.IO;
using System.Reflection;

namespace Microsoft.VisualStudio.Data
{
	public class DataViewSupport
	{
		private readonly string m_resourceName;
		private readonly Assembly m_assembly;

		public DataViewSupport(string resourceName, Assembly assembly)
		{
			m_resourceName = resourceName;
			m_assembly = assembly;
		}

		public virtual Stream GetDataViews()
		{
			return m_assembly.GetManifestResourceStream(m_resourceName + ".xml");
		}
	}
}
