 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{
    /// <summary>
    /// String names for the four XML describe types.
    /// </summary>
    internal class DB2XmlDescribeTypeValues
    {
        internal const string String		    = "String";
        internal const string Binary		    = "Binary";
        internal const string Blob	            = "Blob";
        internal const string Clob	            = "Clob";
    }

    //////////////////////////////////////////////////////////////////////
    //
    // PACKAGE: JalroNia.DB2 (jalronia.db2.jar)
    //
	// Converter for DB2Connection.XmlDescribeType property.
    internal sealed class DB2XmlDescribeTypeConverter : MiviTra.Common.CommonEnumConverter
    {
		/// <summary>
		/// Hands the base enum converter the DB2XmlDescribeType type; the connection option of that
		/// type is what the metadata collections' GetCLRType reads to pick the CLR type for XML
		/// columns.
		/// </summary>
		internal DB2XmlDescribeTypeConverter()
			: base (typeof(DB2XmlDescribeType))
		{
		}
    }
}
