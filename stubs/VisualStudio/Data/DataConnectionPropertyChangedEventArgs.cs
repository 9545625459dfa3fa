// Stand-in for Visual Studio's data-designer type DataConnectionPropertyChangedEventArgs (and its
// handler), written from the calls of part 006.
using System;

namespace Microsoft.VisualStudio.Data
{
	public delegate void DataConnectionPropertyChangedEventHandler(object sender, DataConnectionPropertyChangedEventArgs e);

	public class DataConnectionPropertyChangedEventArgs : EventArgs
	{
		public DataConnectionPropertyChangedEventArgs(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }
	}
}
