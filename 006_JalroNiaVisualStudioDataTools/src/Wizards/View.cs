/*
 * Holds a view definition, made of its schema, its name and the selected tables each with their
 * chosen columns, and turns it into one CREATE VIEW statement. GetSQL quotes every identifier with
 * the provider's opening and closing strings from Constants.InfoTable, choosing the row through
 * Utilities.GetProviderType. It uses CheckColumn to give an alias to each column whose name is
 * also selected in another table.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using JalroNia.VisualStudio.DataTools.Common;

	/// <summary>
	/// Describes a view built from columns of the selected tables and generates its SQL.
	/// </summary>
	internal class View
	{
		/// <summary>
		/// Column indexes into Constants.InfoTable: 0 for the opening quote, 1 for the closing one.
		/// </summary>
		private const int OpenQuote = 0;
		private const int CloseQuote = 1;

		internal string ViewName;
		internal string ViewSchema;

		internal List<TableForView> SelectedTables;

		internal View()
		{
			SelectedTables = new List<TableForView>();
		}

		/// <summary>
		/// True when columnName is selected in some table whose TableName differs from tableName.
		/// Both names are compared case-sensitively, and an empty table list gives false.
		/// </summary>
		private bool CheckColumn(string tableName, string columnName)
		{
			if (SelectedTables.Count == 0)
				return false;
			for (int index = 0; index < SelectedTables.Count; index++)
			{
				if (SelectedTables[index].TableName.Equals(tableName) == false)
				{
					for (int indexInner = 0; indexInner < SelectedTables[index].SelectedColumns.Count; indexInner++)
					{
						if (columnName.Equals(SelectedTables[index].SelectedColumns[indexInner]))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Example with schema S, view V, table T1 with columns A and B, table T2 with A, and q for
		/// the provider quotes: CREATE VIEW qSq.qVq AS, a newline, four spaces, SELECT qT1q.qAq AS
		/// qT1_Aq, qT1q.qBq, qT2q.qAq AS qT2_Aq, a newline, then FROM qSq.qT1q, qSq.qT2q. Both A
		/// columns get aliases because the check works both ways.
		/// </summary>
		internal string GetSQL(string providerName)
		{
			System.Text.StringBuilder sql = new System.Text.StringBuilder();
			
			sql.Append("CREATE VIEW ");

            sql.Append(String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
				Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
				this.ViewSchema, 
				Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote],
				".",
				Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
				this.ViewName, 
				Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote], 
				" AS ",
				Environment.NewLine,
                "    ",
				"SELECT "));

			bool columnWritten = false;
			for (int index = 0; index < SelectedTables.Count; index++)
			{
				TableForView tableForView = SelectedTables[index];
				// A comma is written only between tables that contribute selected columns.
				if (columnWritten && tableForView.SelectedColumns.Count > 0)
					sql.AppendFormat("{0}{1}", ",", " ");
				columnWritten |= tableForView.SelectedColumns.Count > 0;
				for(int indexInner = 0; indexInner < tableForView.SelectedColumns.Count; indexInner ++)
				{
					sql.AppendFormat("{0}{1}{2}{3}{4}{5}{6}",
						Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
						tableForView.TableName, 
						Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote], 
						".",
						Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
						tableForView.SelectedColumns[indexInner], 
						Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote]);
					// A clash gives the alias table name, "_" and column name inside the provider
					// quotes, e.g. T1_A.
					bool duplicateColName = CheckColumn(tableForView.TableName, tableForView.SelectedColumns[indexInner]);
					if (duplicateColName == true)
					{
						sql.AppendFormat("{0}{1}{2}{3}{4}{5}",
							" AS ",
							Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
							tableForView.TableName, 
							"_",
							tableForView.SelectedColumns[indexInner], 
							Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote]);
					}
					// Within one table the comma is written after every column except the last;
					// the comma between tables comes from the check before this loop.
					if (indexInner != tableForView.SelectedColumns.Count - 1)							
						sql.AppendFormat("{0}{1}", ",", " ");					
				}
			}
			// The FROM line starts with a newline, four spaces and " FROM ". Every table is
			// qualified with ViewSchema rather than a schema of its own.
			sql.AppendFormat("{0}{1}{2}",Environment.NewLine,"    ", " FROM ");
			for (int index = 0; index < SelectedTables.Count; index++)
			{	
				TableForView tableForView = SelectedTables[index];
				sql.AppendFormat("{0}{1}{2}{3}{4}{5}{6}",
					Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
					this.ViewSchema, 
					Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote], 
					".",
					Constants.InfoTable[(int)Utilities.GetProviderType(providerName), OpenQuote], 
					tableForView.TableName, 
					Constants.InfoTable[(int)Utilities.GetProviderType(providerName), CloseQuote]);
				if (index != SelectedTables.Count - 1)
					sql.AppendFormat("{0}{1}", ",", " ");
			}
			return sql.ToString();
		}
	}
}
