// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectItemComparer.
using System;

namespace Microsoft.VisualStudio.Data
{
	public class DataObjectItemComparer
	{
		public virtual int Compare(string typeName, object[] identifier, int identifierPart, object value)
		{
			return String.Compare(identifier[identifierPart] as string, value as string, StringComparison.Ordinal);
		}
	}
}
