// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataTableReader.
using System.Data;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetDataTableReader : DataReader
	{
		private readonly DataTableReader m_reader;

		public AdoDotNetDataTableReader(DataTable dataTable)
		{
			m_reader = dataTable.CreateDataReader();
		}

		public override bool Read()
		{
			return m_reader.Read();
		}

		public override object GetItem(string name)
		{
			return m_reader[name];
		}

		public override void Close()
		{
			m_reader.Close();
		}
	}
}
