using System;
using System.Text;

namespace MiviTra.Parser
{
	/// <summary>Contains info about table references in SQL queries.
	/// </summary>
	/// <version>2.21
	/// </version>
	internal sealed class BaseSQLTableReference
	{
        internal const String footprint = "$Revision:   1.1  $";
	    internal System.Collections.ArrayList parts = new System.Collections.ArrayList();
		internal String correlation = "";
		/// <summary>
		/// Counted but never read in the code shown.
		/// </summary>
		int dots = 0;
  
		/// <summary>Add a table reference part
		/// </summary>
	    internal void addPart(String part)
		{
			if (String.Compare(part, ".", true) == 0)
				dots++;
			parts.Add(part);
		}

		/// <summary> Sets the correlation.
		/// 
		/// </summary>
	    internal void setCorrelation(String correlation)
		{
			this.correlation = correlation;
		}

		/// <summary> Gets the correlation.
		/// 
		/// </summary>
	    internal String getCorrelation()
		{
			return correlation;
		}

		/// <summary> The table's catalog qualifier if it appears in the
		/// query explicitly. (read "" if not).  "None" is never
		/// a valid value.
		/// 
		/// </summary>
	    internal String getCatalog()
		{
			int sz = parts.Count;
			// With dots stored as parts, four or more parts means a catalog is present, e.g. cat .
			// sch . tbl has five.
			if (sz >= 4)
				return (String)parts[0];
			else
				return "";
		}

		/// <summary> The table's schema qualifier if it appears in the
		/// query explicitly. (read "" if not).  "None" is never
		/// a valid value.
		/// </summary>
		internal String getSchema()
		{
			int sz = parts.Count;
			// Five parts is catalog.schema.table, three is schema.table; other counts have no
			// schema.
			if (sz == 5)
				return (String)parts[2];
			else if (sz == 3)
				return (String)parts[0];
			else
				return "";
		}

		/// <summary> The table name.
		/// 
		/// </summary>
	    internal String getTable()
		{
			int sz = parts.Count;
			// Throws if no part was ever added.
			return (String)parts[sz - 1];
		}

		/// <summary> Gets the fully qualified Table reference
		/// 
		/// </summary>
	    internal String getFullReference()
		{
			int sz = parts.Count;
			StringBuilder stringBuffer = new StringBuilder();
			for (int i = 0; i < sz; i++)
				stringBuffer.Append((String)parts[i]);
			return stringBuffer.ToString();
		}
	}
}
