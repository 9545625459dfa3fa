/*
 * Shows the SQL generated for a new table as the wizard's last step, lets the user edit it, and
 * runs it against the wizard's connection on finish. OnLoad takes the table model from the
 * TableName step, and each time the step is shown the controls are cleared and refilled from that
 * model's GetSQL result. A single statement goes into a multiline text box; several go one per row
 * into a grid. sqlCommands keeps the unedited list so the edit check box can tell whether anything
 * changed, while OnFinish runs whatever the visible control holds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools;
using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
	internal class ReviewSql : BaseStep
	{
		/// <summary>
		/// Table model read from the TableName step in OnLoad; GetSQL is called on it each time the
		/// step is shown.
		/// </summary>
		Table tableInstance;
		/// <summary>
		/// Statements as last generated, without user edits; its count (0, 1 or more) picks which
		/// control is shown, and it is the baseline for spotting edits.
		/// </summary>
		System.Collections.Generic.List<string> sqlCommands;

		public ReviewSql()
		{
			this.Name = "ReviewSql";
			NextStep = FinishStep;
			PreviousStep = "AddForeignKey";
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			StepTitle = Resources.ReviewStepTitle_Text;
			StepDescription = Resources.ReviewSql_StepDescription;
			base.OnLoad(e);
			// Relies on a step named TableName of type TableName; the as-cast gives null otherwise
			// and the next line throws.
			TableName Tn = Wizard.GetStep("TableName") as TableName;
			tableInstance = Tn.TableDetail;
		}

		protected override void OnShowStep(ShowStepEventArgs e)
		{
			base.OnShowStep(e);
			// Clearing first hides both controls, so only the one matching the fresh command count
			// becomes visible.
			ClearDataControl();
			PopulateDataControl();
		}

		protected override void OnFinish()
		{
			bool ExecutionException = false;

			Cursor.Current = Cursors.WaitCursor;

			Microsoft.VisualStudio.Data.DataConnection cn = Wizard.DataViewHierarchyAccessor.Connection;

			Microsoft.VisualStudio.Data.DataCommand command = cn.Command;
			AddTableWizard addTableWizard = (AddTableWizard)Wizard;
			// With one statement, the text box's current text, edited or not, is run directly with
			// no transaction.
			if (sqlCommands.Count == 1)
			{	// Only one SQL command (without any constraint).
				try
				{
					command.ExecuteWithoutResults(textBoxSql.Text, 1, null, 1000);
				}
				catch (DbException ex)
				{
					ExecutionException = true;
					MessageBox.Show(ex.Message, Resources.Error_title,
							MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				}
			}
			else if (dataGrid.DataSource != null)
			{	// Multiple SQL commands.
				// Rows come from the grid's bound table, so grid edits are what get executed;
				// blank rows are skipped.
				DataTable sqlCommandTable = (DataTable)dataGrid.DataSource;
				// All statements share one transaction: the first DbException rolls back, shows
				// the message and stops the loop, so nothing is committed.
				Microsoft.VisualStudio.Data.DataTransaction transaction = cn.Transaction;
				transaction.BeginTransaction();
				foreach (DataRow r in sqlCommandTable.Rows)
				{
					try
					{
						string sql = r[0].ToString();
						if (sql.Length > 0)
						{
							command.ExecuteWithoutResults(sql, 1, null, 1000);
						}
					}
					catch (DbException ex)
					{
						ExecutionException = true;
						transaction.RollbackTransaction();
						MessageBox.Show(ex.Message, Resources.Error_title,
								MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
						break;
					}
				}
				if (!ExecutionException)
				{
					transaction.CommitTransaction();
				}
			}

			// On failure the step stays open; only success calls base.OnFinish and refreshes the
			// node identified by the wizard's ItemId.
			if (!ExecutionException)
			{
				base.OnFinish();
				Utilities.Refresh(Wizard.DataViewHierarchyAccessor, addTableWizard.ItemId);
			}
			Cursor.Current = Cursors.Default;
		}

		void ClearDataControl()
		{
			textBoxSql.Clear();
			textBoxSql.Visible = false;
			// The bound DataTable is emptied in place rather than unbound; PopulateDataControl
			// later binds a new table.
			Object dataSource = dataGrid.DataSource;
			if (dataSource != null)
			{
				DataTable t = (DataTable)dataSource;
				t.Rows.Clear();
			}
			dataGrid.Visible = false;
		}

		void PopulateDataControl()
		{
			int maxSqlLength = 50;	// initial size of SQL control.
			// Regenerates the SQL on every showing, so changes from earlier steps appear and
			// earlier manual edits are dropped.
			sqlCommands = tableInstance.GetSQL(Wizard.ProviderName, Wizard.DataViewHierarchyAccessor.Connection);
			// Zero statements leaves both controls hidden.
			if (sqlCommands.Count > 1)
			{	// There are constraints.
				dataGrid.Visible = true;
				dataGrid.ReadOnly = true;
				DataTable sqlCommandTable = new System.Data.DataTable("SqlCommands");
				sqlCommandTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
				System.Data.DataColumn sqlColumn = new System.Data.DataColumn("SQL Command(s)");
				sqlColumn.DataType = System.Type.GetType("System.String");
				sqlCommandTable.Columns.Add(sqlColumn);

				foreach (string s in sqlCommands)
				{
					DataRow row = sqlCommandTable.NewRow();
					row[0] = s;
					sqlCommandTable.Rows.Add(row);
					if (s.Length > maxSqlLength) maxSqlLength = s.Length;
				}

				dataGrid.DataSource = sqlCommandTable;
			}
			else if (sqlCommands.Count == 1)
			{	// No constraint.
				textBoxSql.Visible = true;
				textBoxSql.Text = sqlCommands[0];
				textBoxSql.ReadOnly = true;
			}
		}

		/// <summary>
		/// Checking unlocks the visible control and disables Back; unchecking compares the control
		/// with sqlCommands and, if they differ, asks whether to throw the edits away.
		/// </summary>
		private void checkBoxEditSql_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBoxEditSql.Checked)
			{	// Editable.
				if (sqlCommands.Count > 1)
				{	// Multiple SQL commands.
					dataGrid.Focus();
					dataGrid.ReadOnly = false;
				}
				else if (sqlCommands.Count == 1)
				{
					textBoxSql.Focus();
					textBoxSql.ReadOnly = false;
				}
				Wizard.BackEnabled = false;
			}
			else
			{	// Check to see if the edit sql can be reuse.
				bool processed = false;
				if (sqlCommands.Count > 1)
				{
					processed = true;
					DataTable sqlTable = (DataTable)dataGrid.DataSource;
					// Rows are compared in order with sqlCommands; any difference in count or text
					// counts as an edit.
					if (sqlTable.Rows.Count != sqlCommands.Count)
					{
						processed = false;
					}
					else
					{
						for (int y = 0; y < sqlTable.Rows.Count; y++)
						{
							if (!sqlCommands[y].Equals(sqlTable.Rows[y][0].ToString()))
							{
								processed = false;
								break;
							}
						}
					}
				}
				else if (sqlCommands.Count == 1)
				{	// Single SQL command.
					processed = textBoxSql.Text.Equals(sqlCommands[0]);
				}
				if (!processed)
				{	// Prompt user if he/she does not to want to use the edit sql.
					DialogResult result = MessageBox.Show(Resources.EditSQLWarning_Text,
							Resources.Warning_Title, MessageBoxButtons.YesNo,
							MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					// Yes regenerates the SQL, discarding edits; the text box is locked again by
					// PopulateDataControl itself.
					if (result == DialogResult.Yes)
					{
						ClearDataControl();
						PopulateDataControl();
						dataGrid.ReadOnly = true;
						Wizard.BackEnabled = true;
						return;
					}
					// No re-checks the box, which raises CheckedChanged again and goes through the
					// editable branch, keeping Back disabled.
					checkBoxEditSql.Checked = true;
				}
				else
				{
					if (sqlCommands.Count > 1)
					{
						dataGrid.ReadOnly = true;
					}
					else if (sqlCommands.Count == 1)
					{
						textBoxSql.ReadOnly = true;
					}
					Wizard.BackEnabled = true;
				}
			}			
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.textBoxSql = new System.Windows.Forms.TextBox();
			this.dataGrid = new System.Windows.Forms.DataGridView();
			this.checkBoxEditSql = new System.Windows.Forms.CheckBox();
			this.groupBoxSql = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.groupBoxSql.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(-4, 0);
			this.Description.Size = new System.Drawing.Size(148, 10);
			// 
			// textBoxSql
			// 
			this.textBoxSql.AcceptsReturn = true;
			this.textBoxSql.AccessibleName = "textBoxSql";
			this.textBoxSql.Location = new System.Drawing.Point(9, 14);
			this.textBoxSql.Multiline = true;
			this.textBoxSql.Name = "textBoxSql";
			this.textBoxSql.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxSql.Size = new System.Drawing.Size(554, 315);
			this.textBoxSql.TabIndex = 2;
			this.textBoxSql.Visible = false;
			// 
			// dataGrid
			// 
			this.dataGrid.AccessibleName = "dataGrid";
			this.dataGrid.AllowUserToAddRows = false;
			this.dataGrid.AllowUserToDeleteRows = false;
			this.dataGrid.AllowUserToOrderColumns = true;
			this.dataGrid.AllowUserToResizeColumns = false;
			this.dataGrid.AllowUserToResizeRows = false;
			this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = global::System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = global::System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = global::System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = global::System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGrid.DefaultCellStyle = dataGridViewCellStyle1;
			this.dataGrid.Location = new System.Drawing.Point(9, 14);
			this.dataGrid.Margin = new System.Windows.Forms.Padding(4);
			this.dataGrid.Name = "dataGrid";
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = global::System.Drawing.SystemColors.Control;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = global::System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = global::System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = global::System.Drawing.SystemColors.HighlightText;
			this.dataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.dataGrid.RowHeadersVisible = false;
			this.dataGrid.Size = new System.Drawing.Size(554, 315);
			this.dataGrid.TabIndex = 2;
			this.dataGrid.Visible = false;
			// 
			// checkBoxEditSql
			// 
			this.checkBoxEditSql.AccessibleName = "checkBoxEditSql";
			this.checkBoxEditSql.AutoSize = true;
			this.checkBoxEditSql.Location = new System.Drawing.Point(29, 361);
			this.checkBoxEditSql.Name = "checkBoxEditSql";
			this.checkBoxEditSql.Size = new System.Drawing.Size(68, 17);
			this.checkBoxEditSql.TabIndex = 3;
			this.checkBoxEditSql.Text = Resources.EditSql_Text;
			this.checkBoxEditSql.UseVisualStyleBackColor = true;
			this.checkBoxEditSql.CheckedChanged += new System.EventHandler(this.checkBoxEditSql_CheckedChanged);
			// 
			// groupBoxSql
			// 
			this.groupBoxSql.AccessibleName = "groupBoxSql";
			this.groupBoxSql.Controls.Add(this.textBoxSql);
			this.groupBoxSql.Controls.Add(this.dataGrid);
			this.groupBoxSql.Location = new System.Drawing.Point(30, 15);
			this.groupBoxSql.Name = "groupBoxSql";
			this.groupBoxSql.Size = new System.Drawing.Size(570, 336);
			this.groupBoxSql.TabIndex = 1;
			this.groupBoxSql.TabStop = false;
			this.groupBoxSql.Text = Resources.GeneratedSQL_Text;
			// 
			// ReviewSql
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBoxEditSql);
			this.Controls.Add(this.groupBoxSql);
			this.IsFinished = true;
			this.Name = "ReviewSql";
			this.NextStep = FinishStep;
			this.Size = new System.Drawing.Size(601, 384);
			this.Controls.SetChildIndex(this.groupBoxSql, 0);
			this.Controls.SetChildIndex(this.checkBoxEditSql, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.groupBoxSql.ResumeLayout(false);
			this.groupBoxSql.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBoxSql;
		private System.Windows.Forms.DataGridView dataGrid;
		private System.Windows.Forms.CheckBox checkBoxEditSql;
		private System.Windows.Forms.GroupBox groupBoxSql;
	}
}
