// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetProviderObjectFactory.
// The providers' factories answer every type they know; the base knows none.
using System;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetProviderObjectFactory : DataProviderObjectFactory
	{
		public override object CreateObject(Type objectType)
		{
			return null;
		}
	}
}
