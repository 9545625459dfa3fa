// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataReader.
using System;

namespace Microsoft.VisualStudio.Data
{
	public abstract class DataReader : IDisposable
	{
		public abstract bool Read();

		public abstract object GetItem(string name);

		public abstract void Close();

		public void Dispose()
		{
			Close();
		}
	}
}
