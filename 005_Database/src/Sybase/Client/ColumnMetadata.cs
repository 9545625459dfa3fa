/*
 * Holds per-column details of a bulk-copy destination in parallel arrays indexed by destination
 * ordinal. Prepare must be called first: it stores the provider types and source ordinals and
 * sizes every array from the column count. LoadMetadata then fills the type codes, lengths, sizes,
 * precisions and scales from a query result.
 */
using JalroNia.Sybase.TdsSecurity;
using Database.Common;

namespace Sybase.Client
{
	/// <exclude/> 
	internal sealed class ColumnMetadata 
	{
		/// <summary>
		/// Reads one result row per destination column, in order, and takes fields 5, 6, 8, 10 and
		/// 11 of each row. A SybaseException from running the query is rethrown as an
		/// invalid-destination error with an empty table name.
		/// </summary>
		internal void LoadMetadata(
			SybaseTransaction tx, 
			SybaseConnection cn, 
			int timeout, 
			string sql)
		{
			using (SybaseCommand cmd = cn.CreateCommand()) 
			{
				cmd.CommandTimeout = timeout;
				cmd.Transaction = tx;
				cmd.CommandText = sql;

				SybaseDataReader reader;
				
				try 
				{
					reader = cmd.ExecuteReader();
				} 
				catch (SybaseException ex) 
				{
					throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner("", ex);
				}
				for (int idx = 0; idx < typeCodes.Length; idx++) 
				{
					reader.Read();
					typeCodes[idx] = reader.GetByte(5);
					lengths[idx] = reader.GetInt32(6);
					sizes[idx] = reader.GetInt16(8);
					precisions[idx] = reader.GetByte(10);
					scales[idx] = reader.GetByte(11);
				}
				reader.Close();
			}
		}	
		/// <summary>
		/// Sets up the destination's columns: their provider types and the source ordinal each
		/// takes its value from (-1: none, a null is sent). LoadMetadata then reads their wire
		/// details.
		/// </summary>
		internal void Prepare(SybaseDbType[] columnTypes, int[] sourceOrdinals)
		{
			columns = columnTypes.Length;
			types = columnTypes;
			ordinals = sourceOrdinals;
			typeCodes = new byte[columns];
			lengths = new int[columns];
			sizes = new int[columns];
			precisions = new int[columns];
			scales = new int[columns];
		}

		internal int Columns
		{
			get 
			{
				return columns;
			}
		}

		/// <summary>
		/// Returns the source ordinal that feeds this destination column, or -1 when no source
		/// column does.
		/// </summary>
		internal int GetOrdinal(int ordinal) 
		{
			return ordinals[ordinal];
		}

		internal SybaseDbType GetDbType(int ordinal) 
		{
			return types[ordinal];
		}

		internal byte GetTypeCode(int ordinal) 
		{
			return typeCodes[ordinal];
		}


		internal int GetLength(int ordinal) 
		{
			return lengths[ordinal];
		}

		internal int GetSize(int ordinal) 
		{
			return sizes[ordinal];
		}

		internal int GetPrecision(int ordinal) 
		{
			return precisions[ordinal];
		}	

		internal int GetScale(int ordinal) 
		{
			return scales[ordinal];
		}	
	
		private SybaseDbType[] types;
		private byte[] typeCodes;
		private int[] lengths;
		private int[] sizes;
		private int[] precisions;
		private int[] scales;
		private int columns;
		private int[] ordinals;
	}
}
