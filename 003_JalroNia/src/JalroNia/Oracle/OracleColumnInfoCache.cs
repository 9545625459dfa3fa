/*
 * Maps command text to its OracleColumnInfo array using case-sensitive invariant-culture keys;
 * BaseAdd allows duplicate keys, and BaseGet returns the first match or null.
 */
using System;
using System.Collections.Specialized;

namespace JalroNia.Oracle
{
	internal class OracleColumnInfoCache : NameObjectCollectionBase
	{
		internal OracleColumnInfoCache()
			: base(StringComparer.InvariantCulture)
		{
		}

		internal void Add(string commandText, OracleColumnInfo[] columnsInfo)
		{
			BaseAdd(commandText, columnsInfo);
		}

		internal OracleColumnInfo[] GetColumnsInfo(string commandText)
		{
			return (OracleColumnInfo[])BaseGet(commandText);
		}
	}
}
