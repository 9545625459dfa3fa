/*
 * Walks a DataTable's Rows in index order, skipping deleted rows and rows whose state falls
 * outside the requested filter. Clearing the table or calling CheckLicense marks the source
 * closed, and later Read calls then throw unless the row limit is already exceeded.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.License;
using Database.Common;

namespace MiviTra.Common
{
	internal sealed class DataTableRowSource : DataTableSourceBase
	{
		private DataRowState rowStateFilter;

		private bool closed;

		internal DataTableRowSource(DataTable dataTable, DataRowState rowState)
			: base(dataTable)
		{
			// The Deleted bit is removed so it can never select rows. For example, Added | Deleted
			// becomes Added, and a filter of 0 accepts every row that is not deleted.
			rowStateFilter = rowState & ~DataRowState.Deleted;
			table.TableCleared += OnTableCleared;
			kind = CommonColumnCode.Code16;
		}

		internal override bool Read()
		{
			if (IsLicenseExceeded())
			{
				return false;
			}
			if (closed)
			{
				throw ExceptionFactory.CreateInvalidOperation();
			}
			if (rowIndex == -1)
			{
				rowIndex = 0;
			}
			else
			{
				rowIndex++;
			}
			if (rowIndex >= table.Rows.Count)
			{
				currentRow = null;
				return false;
			}
			currentRow = table.Rows[rowIndex];
			while (IsSkipped(currentRow))
			{
				rowIndex++;
				if (rowIndex >= table.Rows.Count)
				{
					currentRow = null;
					return false;
				}
				currentRow = table.Rows[rowIndex];
			}
			rowPosition++;
			return true;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override bool IsClosed()
		{
			return closed;
		}

		/// <summary>
		/// Under an Added | Unchanged filter, a Modified row gives (RowState &amp; filter) == 0, so
		/// it is skipped.
		/// </summary>
		private bool IsSkipped(DataRow row)
		{
			if ((row.RowState & DataRowState.Deleted) == 0)
			{
				if (rowStateFilter != 0)
				{
					return (row.RowState & rowStateFilter) == 0;
				}
				return false;
			}
			return true;
		}

		private void OnTableCleared(object sender, DataTableClearEventArgs e)
		{
			closed = true;
		}

		internal override void CheckLicense()
		{
			closed = true;
			base.CheckLicense();
		}
	}
}
