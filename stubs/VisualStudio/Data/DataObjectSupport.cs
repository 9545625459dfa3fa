// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectSupport.
// It reads the provider's embedded "<name>.xml" (Types/Type with a DataObjectEnumerator service,
// its implementing class and its parameters; RootType for the root) and, for the host, runs the
// enumerator a type names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Microsoft.VisualStudio.Data
{
	public class DataObjectSupport
	{
		private readonly XmlDocument m_document = new XmlDocument();
		private readonly Assembly m_assembly;

		public DataObjectSupport(string resourceName, Assembly assembly)
		{
			m_assembly = assembly;
			using (Stream stream = assembly.GetManifestResourceStream(resourceName + ".xml"))
			{
				if (stream == null)
				{
					throw new ArgumentException("No embedded resource " + resourceName + ".xml", "resourceName");
				}
				m_document.Load(stream);
			}
		}

		/// <summary>What the host does to fill a node: runs the type's enumerator ("" is the root).</summary>
		public DataReader EnumerateObjects(DataConnection connection, string typeName, object[] restrictions)
		{
			XmlElement type = (XmlElement)(typeName.Length == 0
				? m_document.SelectSingleNode("/DataObjectSupport/Types/RootType")
				: m_document.SelectSingleNode("/DataObjectSupport/Types/Type[@name='" + typeName + "']"));
			if (type == null)
			{
				throw new NotSupportedException(typeName);
			}
			XmlElement service = (XmlElement)type.SelectSingleNode("Services/Service[@type='DataObjectEnumerator']");
			DataObjectEnumerator enumerator = (DataObjectEnumerator)Activator.CreateInstance(
				m_assembly.GetType(service.GetAttribute("implementationType"), true), true);
			enumerator.Site = connection;
			List<object> parameters = new List<object>();
			foreach (XmlElement parameter in service.SelectNodes("Parameters/Parameter"))
			{
				parameters.Add(parameter.GetAttribute("value"));
			}
			return enumerator.EnumerateObjects(typeName, null, restrictions, null, parameters.ToArray());
		}
	}
}
