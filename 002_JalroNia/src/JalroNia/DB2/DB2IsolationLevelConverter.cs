 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{
    //////////////////////////////////////////////////////////////////////
    //
    // PACKAGE: JalroNia.DB2 (jalronia.db2.jar)
    //
	// Converter for DB2Connection.TransactionIntegrity property.
    internal sealed class DB2IsolationLevelConverter : MiviTra.Common.CommonStringConverter
    {
		/// <summary>
		/// The standard values the property offers at design time, as this fixed list of strings
		/// kept in alphabetical order.
		/// </summary>
		internal DB2IsolationLevelConverter()
			: base (new string[] { "NoCommit", "None", "ReadCommitted", "ReadUncommitted", "RepeatableRead", "Serializable"})
		{
		}

    }
}
