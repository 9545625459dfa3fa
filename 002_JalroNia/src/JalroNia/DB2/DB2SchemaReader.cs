using MiviTra.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// The schema collections of a DB2 connection (GetSchema), read as JalroNia.Common's
	/// SchemaReader reads them from the provider's embedded metadata,
	/// JalroNia.DB2.DB2MetaData.xml.
	/// </summary>
	internal sealed class DB2SchemaReader : SchemaReader
	{
		internal DB2SchemaReader()
			: base("JalroNia.DB2.DB2MetaData.xml")
		{
		}
	}
}
