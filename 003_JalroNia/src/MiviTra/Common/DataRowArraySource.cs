/*
 * Serves a caller-supplied array of DataRows one at a time, in array order, through the shared
 * table-backed getters.
 */
using System.Data;
using System.Data.Common;
using MiviTra.License;
using System.Data.SqlTypes;
using Database.Common;

namespace MiviTra.Common
{
	internal sealed class DataRowArraySource : DataTableSourceBase
	{
		private readonly DataRow[] rows;

		/// <summary>
		/// Column metadata comes from the first row's Table; an empty array gets a fresh DataTable,
		/// so FieldCount is 0 and the first Read returns false.
		/// </summary>
		internal DataRowArraySource(DataRow[] dataRows)
			: base((dataRows.Length > 0) ? dataRows[0].Table : new DataTable())
		{
			rows = dataRows;
			kind = CommonColumnCode.Code17;
		}

		internal override bool Read()
		{
			if (IsLicenseExceeded())
			{
				return false;
			}
			rowIndex++;
			if (rowIndex >= rows.Length)
			{
				currentRow = null;
				return false;
			}
			currentRow = rows[rowIndex];
			rowPosition++;
			return true;
		}

		internal override void CheckLicense()
		{
			base.CheckLicense();
		}
	}
}
