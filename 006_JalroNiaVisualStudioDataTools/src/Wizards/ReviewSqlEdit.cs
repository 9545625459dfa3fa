/*
 * Shows the statements that SqlForEdit produces for the table model as the wizard's last step,
 * lets the user edit them in a grid, and runs them on finish after a confirmation. Each time the
 * step is shown the grid is rebound to a fresh result, one statement per row, and an empty result
 * disables Next and the edit box. OnFinish runs the grid rows in order inside one transaction,
 * except for the one provider type that skips transactions, and stops at the first database error.
 */
using System;
using System.Collections.Generic;
using JalroNia.VisualStudio.DataTools.WizardFramework;
using System.Data;
using System.Data.Common; 
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    internal class ReviewSqlEdit : BaseStep
    {
        public ReviewSqlEdit()
        {
            this.Name = "ReviewSqlEdit";
            NextStep = FinishStep;
            PreviousStep = "AddForeignKey";
            InitializeComponent();
        }

        /// <summary>
        /// Table model taken from the TableName step in OnLoad.
        /// </summary>
        Table tableInstance;
        /// <summary>
        /// Statements last produced by SqlForEdit; after binding, only its count is used, to enable
        /// Next and the edit box.
        /// </summary>
        System.Collections.Generic.List<string> sqlCommands;

        protected override void OnLoad(EventArgs e)
        {
            StepTitle = Resources.ReviewStepTitle_Text;
            StepDescription = Resources.ReviewSql_StepDescription;
            base.OnLoad(e);
            TableName Tn = Wizard.GetStep("TableName") as TableName;
            tableInstance = Tn.TableDetail;
        }

        protected override void OnBack()
        {
            // OnShowStep may have disabled Next when there was nothing to run; re-enabling it
            // keeps Next usable on the previous step.
            Wizard.NextEnabled = true;
            base.OnBack();
        }

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            base.OnShowStep(e);
            ClearDataGrid();
            PopulateDataGrid();
            // Each showing rebinds freshly generated statements and locks the grid, so edits from
            // an earlier visit are lost.
            dataGrid.ReadOnly = true;

            // With no statements there is nothing to run or edit, so Next and the edit box are
            // turned off.
            if (sqlCommands.Count > 0)
            {
                Wizard.NextEnabled = true;
                checkBoxEditSql.Enabled = true;
            }
            else
            {
                Wizard.NextEnabled = false;
                checkBoxEditSql.Enabled = false;
            }
        }

        void ClearDataGrid()
        {
            // Empties the bound table in place; PopulateDataGrid then binds a new one.
            Object dataSource = dataGrid.DataSource;
            if (dataSource != null)
            {
                DataTable t = (DataTable)dataSource;
                t.Rows.Clear();
            }
        }

        void PopulateDataGrid()
        {
            sqlCommands = tableInstance.SqlForEdit(Wizard.ProviderName, Wizard.DataViewHierarchyAccessor.Connection);

            // A one-column string table; the column name is shown as the grid header.
            System.Data.DataTable sqlCommandTable = new System.Data.DataTable("SqlCommands");
            sqlCommandTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
            System.Data.DataColumn sqlColumn = new System.Data.DataColumn("SQL Command(s)");
            sqlColumn.DataType = System.Type.GetType("System.String");
            sqlCommandTable.Columns.Add(sqlColumn);

            foreach (string s in sqlCommands)
            {
                DataRow row = sqlCommandTable.NewRow();
                row[0] = s;
                sqlCommandTable.Rows.Add(row);
            }

            dataGrid.DataSource = sqlCommandTable;
        }

        protected override void OnFinish()
        {
            bool ExecutionException = false;

            Microsoft.VisualStudio.Data.DataCommand command = Wizard.DataViewHierarchyAccessor.Connection.Command;
            AddTableWizard addTableWizard = (AddTableWizard)Wizard;
            Microsoft.VisualStudio.Data.DataTransaction transaction = null;

            // Confirmation comes first; answering No leaves the step open and runs nothing.
            DialogResult result = MessageBox.Show(Resources.EditTableWarning_Text,
                    Resources.Warning_Title, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

            if ((result == DialogResult.Yes) && (dataGrid.DataSource != null))
            {
                Cursor.Current = Cursors.WaitCursor;
                DataTable sqlCommandTable = (DataTable)dataGrid.DataSource;

				// Sybase does not support DDL in a transaction. Skip this step.
				if (sqlCommandTable.Rows.Count > 0 && Wizard.DataProviderType != ProviderType.Sybase)
                {
                    transaction = Wizard.DataViewHierarchyAccessor.Connection.Transaction;
                    transaction.BeginTransaction();
                }

                foreach (DataRow r in sqlCommandTable.Rows)
                {
                    try
                    {
                        string sql = r[0].ToString();

                        // Blank rows, such as a cleared cell, are skipped.
                        if (sql.Length > 0)
                        {
                            command.ExecuteWithoutResults(sql, 1, null, 1000);
                        }
                    }
                    catch (DbException ex)
                    {
                        ExecutionException = true;

						MessageBox.Show(ex.Message, Resources.Error_title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
						// Sybase does not support DDL in a transaction. Skip this step.
						if (Wizard.DataProviderType != ProviderType.Sybase)
                        {
                            // Rolls back every statement run so far in this transaction, then the
                            // break stops any further rows from running.
                            transaction.RollbackTransaction();
						}
                        break;
                    }
                }

				// Sybase does not support DDL in a transaction. Skip this step.
				if (sqlCommandTable.Rows.Count > 0 && !ExecutionException &&
					Wizard.DataProviderType != ProviderType.Sybase)
                {
					// Commits only when the transaction was begun above and no statement failed.
					transaction.CommitTransaction();
                }

                // Finishing and refreshing the node run after the loop whether or not a statement
                // failed.
                base.OnFinish();
                Utilities.Refresh(Wizard.DataViewHierarchyAccessor, addTableWizard.ItemId);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Checking unlocks the grid and disables Back; unchecking always asks whether to discard
        /// edits, with no comparison against sqlCommands.
        /// </summary>
        private void checkBoxEditSql_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxEditSql.Checked)
            {                
                dataGrid.ReadOnly = false;
                Wizard.BackEnabled = false;
            }
            else
            {
                DialogResult result = MessageBox.Show(Resources.EditSQLWarning_Text,
                         Resources.Warning_Title, MessageBoxButtons.YesNo,
                         MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                // Yes rebinds freshly generated statements and locks the grid; No re-checks the
                // box, which reruns the Checked branch.
                if (result == DialogResult.Yes)
                {
                    PopulateDataGrid();
                    dataGrid.ReadOnly = true;
                    Wizard.BackEnabled = true;
                }
                else
                {
                    checkBoxEditSql.Checked = true;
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
            this.checkBoxEditSql = new System.Windows.Forms.CheckBox();
            this.groupBoxSql = new System.Windows.Forms.GroupBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.groupBoxSql.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(-4, 0);
            this.Description.Size = new System.Drawing.Size(148, 10);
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
            this.groupBoxSql.Controls.Add(this.dataGrid);
            this.groupBoxSql.Location = new System.Drawing.Point(30, 15);
            this.groupBoxSql.Name = "groupBoxSql";
            this.groupBoxSql.Size = new System.Drawing.Size(570, 336);
            this.groupBoxSql.TabIndex = 1;
            this.groupBoxSql.TabStop = false;
            this.groupBoxSql.Text = Resources.GeneratedSQL_Text;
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
            this.dataGrid.Location = new System.Drawing.Point(7, 20);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGrid.Size = new System.Drawing.Size(557, 310);
            this.dataGrid.TabIndex = 2;
            // 
            // ReviewSqlEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxEditSql);
            this.Controls.Add(this.groupBoxSql);
            this.IsFinished = true;
            this.Name = "ReviewSqlEdit";
            this.NextStep = FinishStep;
            this.Size = new System.Drawing.Size(601, 384);
            this.Controls.SetChildIndex(this.groupBoxSql, 0);
            this.Controls.SetChildIndex(this.checkBoxEditSql, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.groupBoxSql.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkBoxEditSql;
        private System.Windows.Forms.GroupBox groupBoxSql;
        private System.Windows.Forms.DataGridView dataGrid;
    }
}
