namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using System.Collections.Generic;

	/// <summary>
	/// A table taking part in a view, with the columns chosen from it.
	/// </summary>
	internal class TableForView
	{
		internal string TableName;

		/// <summary>
		/// Column names are kept in the order they were added, which is the order they appear in
		/// the generated SELECT.
		/// </summary>
		internal List<string> SelectedColumns;

		internal TableForView()
		{
			SelectedColumns = new List<string>();
		}

		internal void AddColumn(string columnName)
		{
			SelectedColumns.Add(columnName);
		}
	}
}
