using System;
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// Delegate used by the DataGridEventColumn to get the text for a row
	/// </summary>
	public delegate string DataGridEventColumnEvent(CurrencyManager rowSource, int rowNum, object rowData);
} // end namespace JalroNia.VisualStudio.DataTools.Wizards
