// Stand-in for Visual Studio's data-designer type DataProviderObjectFactory: the host asks a
// provider's factory for the objects it needs by their base type.
using System;

namespace Microsoft.VisualStudio.Data
{
	public abstract class DataProviderObjectFactory
	{
		public abstract object CreateObject(Type objectType);
	}
}
