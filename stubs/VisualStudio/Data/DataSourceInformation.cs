// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataSourceInformation,
// written from the calls and overrides of part 006: a property added with a value returns it, one
// added without a value is asked of RetrieveValue.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data
{
	public class DataSourceInformation
	{
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly HashSet<string> m_retrieved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (m_values.TryGetValue(propertyName, out value))
				{
					return value;
				}
				return RetrieveValue(propertyName);
			}
		}

		public bool Contains(string propertyName)
		{
			return m_values.ContainsKey(propertyName) || m_retrieved.Contains(propertyName);
		}

		protected void AddProperty(string propertyName)
		{
			m_values.Remove(propertyName);
			m_retrieved.Add(propertyName);
		}

		protected void AddProperty(string propertyName, object value)
		{
			m_retrieved.Remove(propertyName);
			m_values[propertyName] = value;
		}

		protected virtual object RetrieveValue(string propertyName)
		{
			return null;
		}
	}
}
