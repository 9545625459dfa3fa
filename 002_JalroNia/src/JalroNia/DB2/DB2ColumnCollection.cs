using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// This class provides a collection of DB2Column objects. It includes methods and properties to retrieve
	/// and store these objects.
	/// </summary>
	internal class DB2ColumnCollection : CommonColumnCollection
	{
		internal const string footprint = "$Revision:   1.4  $";

        internal DB2ColumnCollection(int numCols)
		{
            // Slots start null and are filled through the indexer.
            m_columnArray = new DB2Column[numCols];
		}

        internal DB2Column[] Array
        {
            get
            {
                return (DB2Column[])m_columnArray;
            }
        }

        internal new DB2Column this[int index]
        {
            get
            {
                return (DB2Column)base[index];
            }

            set
            {
                base[index] = value;
            }
        }

	    internal new DB2Column this[String index]
	    {
		    get
		    {
			    // Name lookup goes through IndexOf and then the typed integer indexer.
			    return (DB2Column)this[IndexOf(index)];
		    }

		    set
		    {
			    this[IndexOf(index)] = value;
		    }
	    }
    }
}
