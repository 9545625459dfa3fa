using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Database.Common;
using MiviTra.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// The load half of SybaseBulkCopy: the destination's columns are read (their provider types
	/// from a query that returns no rows, their wire details from syscolumns), the server is told
	/// "INSERT BULK table", the rows follow in one bulk message (packet type 7), and the server's
	/// answer gives the count or the error.
	/// </summary>
	public sealed partial class SybaseBulkCopy
	{
		private const int BulkPacket = 7;

		private void load(DataSourceBase drd)
		{
			if (destinationTable == null || destinationTable.Length == 0)
			{
				throw ExceptionFactory.CreateBulkCopyInvalidDestination(destinationTable);
			}
			if (IsOptionSet(SybaseBulkCopyOptions.Truncate))
			{
				ClearTable();
			}
			ColumnMetadata destMd = LoadDestination(drd);
			loadRow = new object[destMd.Columns];
			JalroNia.Sybase.TdsSecurity.TdsConnection dbtds = conn.Session.GetTds();
			dbtds.ExecuteCommand(BuildInsertBulkCommand(destMd));
			TdsWriter rstream = dbtds.Writer;
			rstream.BeginMessage(BulkPacket);
			rowsCopied = 0;
			bool aborted = false;
			while (!aborted && drd.Read())
			{
				WriteRow(rstream, drd, destMd);
				rowsCopied++;
				if (notifyAfter > 0 && rowsCopied % notifyAfter == 0)
				{
					aborted = hostNotification(rowsCopied);
				}
			}
			TdsReader resultStream = dbtds.TakeCachedReader();
			TokenStreamParser parser = load(dbtds, resultStream, rstream);
			parser.ReadAll();
			if (aborted)
			{
				throw ExceptionFactory.CreateBulkCopyAborted();
			}
		}

		/// <summary>
		/// The destination's columns and the source ordinal of each: by the mappings, or by
		/// position when there are none.
		/// </summary>
		private ColumnMetadata LoadDestination(DataSourceBase drd)
		{
			List<string> names = new List<string>();
			List<SybaseDbType> types = new List<SybaseDbType>();
			using (SybaseCommand cmd = conn.CreateCommand())
			{
				cmd.Transaction = transaction;
				cmd.CommandTimeout = timeout;
				// The table name is placed in the statement text as given, as ClearTable does.
				cmd.CommandText = "select * from " + destinationTable + " where 1 = 0";
				try
				{
					using (SybaseDataReader reader = cmd.ExecuteReader())
					{
						DataTable schema = reader.GetSchemaTable();
						foreach (DataRow row in schema.Rows)
						{
							names.Add((string)row[SchemaTableColumn.ColumnName]);
							types.Add((SybaseDbType)(int)row[SchemaTableColumn.ProviderType]);
						}
					}
				}
				catch (SybaseException ex)
				{
					throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner(destinationTable, ex);
				}
			}
			int[] ordinals = new int[names.Count];
			if (colMappings.Count == 0)
			{
				for (int i = 0; i < ordinals.Length; i++)
				{
					ordinals[i] = i < drd.FieldCount() ? i : -1;
				}
			}
			else
			{
				for (int i = 0; i < ordinals.Length; i++)
				{
					ordinals[i] = -1;
				}
				foreach (SybaseBulkCopyColumnMapping mapping in colMappings)
				{
					int destination = mapping.DestinationOrdinal;
					if (destination < 0)
					{
						destination = names.FindIndex(n => string.Compare(n, mapping.DestinationColumn, true, CultureInfo.InvariantCulture) == 0);
					}
					if (destination < 0 || destination >= ordinals.Length)
					{
						throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();
					}
					ordinals[destination] = mapping.SourceOrdinal >= 0 ? mapping.SourceOrdinal : drd.GetOrdinal(mapping.SourceColumn);
				}
			}
			ColumnMetadata destMd = new ColumnMetadata();
			destMd.Prepare(types.ToArray(), ordinals);
			object id;
			using (SybaseCommand cmd = conn.CreateCommand())
			{
				cmd.Transaction = transaction;
				cmd.CommandText = "select id from sysobjects where name = @name and type = 'U'";
				cmd.Parameters.Add("@name", destinationTable);
				id = cmd.ExecuteScalar();
			}
			if (id == null || id is DBNull)
			{
				throw ExceptionFactory.CreateBulkCopyInvalidDestination(destinationTable);
			}
			destMd.LoadMetadata(transaction, conn, timeout,
				"select c.name, c.colid, c.status, c.usertype, c.offset, c.type, c.length, c.cdefault, c.size, c.domain, c.prec, c.scale " +
				"from syscolumns c where c.id = " + Convert.ToInt64(id, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + " order by c.colid");
			return destMd;
		}

		private static Type GetClrType(SybaseDbType type)
		{
			return BindValue.FromSybaseType(type).ClrType;
		}

		/// <summary>
		/// The bytes a text or image value takes in the row.
		/// </summary>
		private int GetBlobSize(ColumnMetadata destMd, object value, int ordinal)
		{
			if (value == null || value is DBNull)
			{
				return 0;
			}
			byte[] bytes = value as byte[];
			if (bytes != null)
			{
				return bytes.Length;
			}
			return conn.Session.GetTds().Writer.Encoding.GetByteCount(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// One column of a row: the length of the value (0 for a null), the value in the wire
		/// layout of the column's type, then zeros up to the column's length.
		/// </summary>
		private void store(TdsWriter rstream, ColumnMetadata destMd, object value, int ordinal)
		{
			int width = destMd.GetLength(ordinal);
			byte[] data = Encode(destMd, value, ordinal, rstream.Encoding);
			int count = Math.Min(data.Length, width);
			rstream.WriteByte(count);
			rstream.WriteBytes(data, 0, count);
			if (width > count)
			{
				rstream.WriteBytes(new byte[width - count]);
			}
		}

		private byte[] Encode(ColumnMetadata destMd, object value, int ordinal, Encoding encoding)
		{
			if (value == null || value is DBNull)
			{
				return new byte[0];
			}
			switch (destMd.GetTypeCode(ordinal))
			{
				case 48:
					return new byte[] { Convert.ToByte(value, CultureInfo.InvariantCulture) };
				case 50:
					return new byte[] { (byte)(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0) };
				case 52:
					return BigEndian(BitConverter.GetBytes(Convert.ToInt16(value, CultureInfo.InvariantCulture)));
				case 56:
					return BigEndian(BitConverter.GetBytes(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
				case 191:
					return BigEndian(BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture)));
				case 59:
					return BigEndian(BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture)));
				case 62:
					return BigEndian(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
				case 60:
					long money = (long)decimal.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * 10000m);
					byte[] moneyBytes = new byte[8];
					Array.Copy(BigEndian(BitConverter.GetBytes((int)(money >> 32))), 0, moneyBytes, 0, 4);
					Array.Copy(BigEndian(BitConverter.GetBytes((int)money)), 0, moneyBytes, 4, 4);
					return moneyBytes;
				case 61:
					int days, clicks;
					TdsTypeInfo.SplitDateTime(Convert.ToDateTime(value, CultureInfo.InvariantCulture), out days, out clicks);
					byte[] when = new byte[8];
					Array.Copy(BigEndian(BitConverter.GetBytes(days)), 0, when, 0, 4);
					Array.Copy(BigEndian(BitConverter.GetBytes(clicks)), 0, when, 4, 4);
					return when;
				case 106:
				case 108:
					decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					decimal unscaled = decimal.Round(ScaleDecimal(Math.Abs(number), destMd.GetScale(ordinal)), 0);
					byte[] little = new System.Numerics.BigInteger(unscaled).ToByteArray();
					int size = destMd.GetLength(ordinal) - 1;
					byte[] numeric = new byte[size + 1];
					numeric[0] = (byte)(number < 0 ? 1 : 0);
					for (int i = 0; i < size && i < little.Length; i++)
					{
						numeric[size - i] = little[i];
					}
					return numeric;
				case 45:
				case 37:
				case 34:
					return (byte[])value;
				default:
					return encoding.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		private static byte[] BigEndian(byte[] bytes)
		{
			Array.Reverse(bytes);
			return bytes;
		}
	}
}
