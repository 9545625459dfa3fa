namespace JalroNia.VisualStudio.DataTools.Wizards
{
    partial class SelectTables
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {

                components.Dispose();

            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelViewNameSelectTable = new System.Windows.Forms.Label();
            this.textBoxViewName = new System.Windows.Forms.TextBox();
            this.labelTableColumns = new System.Windows.Forms.Label();
            this.treeViewTableColumns = new System.Windows.Forms.TreeView();
            this.buttonSelectTables = new System.Windows.Forms.Button();
            this.buttonRemoveSelection = new System.Windows.Forms.Button();
            this.labelSelectedColumn = new System.Windows.Forms.Label();
            this.treeViewSelectedColumns = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Size = new System.Drawing.Size(589, 72);
            this.Description.Text = global::JalroNia.VisualStudio.DataTools.Resources.SelectTableStepDescription_Text;
            // 
            // labelViewNameSelectTable
            // 
            this.labelViewNameSelectTable.AccessibleName = "labelViewNameSelectTable";
            this.labelViewNameSelectTable.AutoSize = true;
            this.labelViewNameSelectTable.Location = new System.Drawing.Point(32, 15);
            this.labelViewNameSelectTable.Name = "labelViewNameSelectTable";
            this.labelViewNameSelectTable.Size = new System.Drawing.Size(61, 13);
            this.labelViewNameSelectTable.TabIndex = 1;
            this.labelViewNameSelectTable.Text = global::JalroNia.VisualStudio.DataTools.Resources.ViewName_Text;
            // 
            // textBoxViewName
            // 
            this.textBoxViewName.AccessibleName = "textBoxViewName";
            this.textBoxViewName.Location = new System.Drawing.Point(120, 13);
            this.textBoxViewName.Name = "textBoxViewName";
            this.textBoxViewName.Size = new System.Drawing.Size(481, 20);
            this.textBoxViewName.ReadOnly = true;
            this.textBoxViewName.TabIndex = 2;
            // 
            // labelTableColumns
            // 
            this.labelTableColumns.AccessibleName = "labelTableColumns";
            this.labelTableColumns.AutoSize = true;
            this.labelTableColumns.Location = new System.Drawing.Point(32, 49);
            this.labelTableColumns.Name = "labelTableColumns";
            this.labelTableColumns.Size = new System.Drawing.Size(133, 13);
            this.labelTableColumns.TabIndex = 3;
            this.labelTableColumns.Text = global::JalroNia.VisualStudio.DataTools.Resources.ListOfTable_Text;
            // 
            // treeViewTableColumns
            // 
            this.treeViewTableColumns.AccessibleName = "treeViewTableColumns";
            this.treeViewTableColumns.Location = new System.Drawing.Point(32, 78);
            this.treeViewTableColumns.Name = "treeViewTableColumns";
            this.treeViewTableColumns.Size = new System.Drawing.Size(205, 302);
            this.treeViewTableColumns.TabIndex = 4;
            this.treeViewTableColumns.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewTableColumns_AfterSelect);
            this.treeViewTableColumns.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewTableColumns_BeforeExpand);
            // 
            // buttonSelectTables
            // 
            this.buttonSelectTables.AccessibleName = "buttonSelectTables";
            this.buttonSelectTables.Location = new System.Drawing.Point(271, 147);
            this.buttonSelectTables.Name = "buttonSelectTables";
            this.buttonSelectTables.Size = new System.Drawing.Size(88, 23);
            this.buttonSelectTables.TabIndex = 5;
            this.buttonSelectTables.BackgroundImage = global::JalroNia.VisualStudio.DataTools.Resources.Rightarrow;
            this.buttonSelectTables.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonSelectTables.UseVisualStyleBackColor = true;
            this.buttonSelectTables.Click += new System.EventHandler(this.buttonSelectTables_Click);
            // 
            // buttonRemoveSelection
            // 
            this.buttonRemoveSelection.AccessibleName = "buttonRemoveSelection";
            this.buttonRemoveSelection.Location = new System.Drawing.Point(271, 226);
            this.buttonRemoveSelection.Name = "buttonRemoveSelection";
            this.buttonRemoveSelection.Size = new System.Drawing.Size(88, 23);
            this.buttonRemoveSelection.TabIndex = 7;
            this.buttonRemoveSelection.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonRemoveSelection.BackgroundImage = global::JalroNia.VisualStudio.DataTools.Resources.Leftarrow;
            this.buttonRemoveSelection.UseVisualStyleBackColor = true;
            this.buttonRemoveSelection.Click += new System.EventHandler(this.buttonRemoveSelection_Click);
            // 
            // labelSelectedColumn
            // 
            this.labelSelectedColumn.AccessibleName = "labelSelectedColumn";
            this.labelSelectedColumn.AutoSize = true;
            this.labelSelectedColumn.Location = new System.Drawing.Point(396, 49);
            this.labelSelectedColumn.Name = "labelSelectedColumn";
            this.labelSelectedColumn.Size = new System.Drawing.Size(92, 13);
            this.labelSelectedColumn.TabIndex = 8;
            this.labelSelectedColumn.Text = global::JalroNia.VisualStudio.DataTools.Resources.SelectedColumns_Text;
            // 
            // treeViewSelectedColumns
            // 
            this.treeViewSelectedColumns.AccessibleName = "treeViewSelectedColumns";
            this.treeViewSelectedColumns.Location = new System.Drawing.Point(396, 78);
            this.treeViewSelectedColumns.Name = "treeViewSelectedColumns";
            this.treeViewSelectedColumns.Size = new System.Drawing.Size(205, 302);
            this.treeViewSelectedColumns.TabIndex = 6;
            this.treeViewSelectedColumns.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSelectedColumns_AfterSelect);
            // 
            // SelectTables
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelSelectedColumn);
            this.Controls.Add(this.treeViewSelectedColumns);
            this.Controls.Add(this.buttonSelectTables);
            this.Controls.Add(this.buttonRemoveSelection);
            this.Controls.Add(this.treeViewTableColumns);
            this.Controls.Add(this.labelTableColumns);
            this.Controls.Add(this.textBoxViewName);
            this.Controls.Add(this.labelViewNameSelectTable);
            this.Size = new System.Drawing.Size(605, 387);
            this.StepDescription = global::JalroNia.VisualStudio.DataTools.Resources.SelectTableStepDescription_Text;
            this.Controls.SetChildIndex(this.labelViewNameSelectTable, 0);
            this.Controls.SetChildIndex(this.textBoxViewName, 0);
            this.Controls.SetChildIndex(this.labelTableColumns, 0);
            this.Controls.SetChildIndex(this.treeViewTableColumns, 0);
            this.Controls.SetChildIndex(this.buttonRemoveSelection, 0);
            this.Controls.SetChildIndex(this.buttonSelectTables, 0);
            this.Controls.SetChildIndex(this.treeViewSelectedColumns, 0);
            this.Controls.SetChildIndex(this.labelSelectedColumn, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelViewNameSelectTable;
        private System.Windows.Forms.TextBox textBoxViewName;
        private System.Windows.Forms.Label labelTableColumns;
        private System.Windows.Forms.TreeView treeViewTableColumns;
        private System.Windows.Forms.Button buttonSelectTables;
        private System.Windows.Forms.Button buttonRemoveSelection;
        private System.Windows.Forms.Label labelSelectedColumn;
        private System.Windows.Forms.TreeView treeViewSelectedColumns;
    }
}
