// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectEnumerator.
namespace Microsoft.VisualStudio.Data
{
	public abstract class DataObjectEnumerator
	{
		/// <summary>The DataConnection the enumerator works for.</summary>
		public object Site { get; set; }

		public DataConnection Connection
		{
			get { return Site as DataConnection; }
		}

		public abstract DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters);
	}
}
