using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    internal partial class SelectTables : BaseStep
    {
        #region Global Variables
        /// <summary>
        /// Set in OnLoad from the ViewName step's ViewDetail. Every other member here reads it
        /// without a null check, so OnLoad has to run before any of them.
        /// </summary>
        View viewInstance = null;
        /// <summary>
        /// Placeholder child text for a table whose columns are not loaded yet. Both the insert in
        /// PopulateTableNamesTree and the check in PopulateTableColumns use this constant, so the
        /// text can change without breaking the pairing.
        /// </summary>
        const string c_LazyLoadColumns = "Please Wait...";
        #endregion

        #region Constructor
        /// <summary>
        /// Call it always in the constructor
        /// It is used to set the current step 
        /// and related step names.
        /// </summary>
        public SelectTables()
        {
            // Step name should be same as you 
            // have considered in WizardPage.cs file
            this.Name = "SelectTables";
            // Set the next and previous step name
            this.NextStep = "ReviewSqlView";
            this.PreviousStep = "ViewName";
            // Initialize the control
            InitializeComponent();
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Implements OnLoad method of base class
        /// </summary>
        /// <param name="e">Event Argument</param>
        protected override void OnLoad(EventArgs e)
        {
            // The ViewName step is looked up by the same name its constructor sets. The table tree
            // is filled from that view's schema.
            base.OnLoad(e);
            // Load the label details
            this.StepTitle = Resources.SelectTableStepTitle_Text;
            // Get the ViewName step object
            ViewName viewName = this.Wizard.GetStep("ViewName") as ViewName;
            // Store the current view details
            viewInstance = viewName.ViewDetail;
            // Populate tables and columns tree view
            PopulateTableNamesTree();         
        }

        /// <summary>
        /// Implements OnNext method of base class
        /// </summary>
        protected override void OnNext()
        {
            // The list is rebuilt from the right-hand tree on every Next, so going back and
            // forward again does not duplicate tables.
            if (viewInstance.SelectedTables != null)
            {
                viewInstance.SelectedTables.Clear();
            }
            // Iterates through each selected table node.
            for (int i = 0; i < treeViewSelectedColumns.Nodes.Count; i++)
            {
                // One TableForView per top-level node. The node text is the table name and the
                // child texts are the column names.
                TableForView tableAttributes = new TableForView();
                tableAttributes.TableName = this.treeViewSelectedColumns.Nodes[i].Text;
                // Iterates through each selected column node.
                foreach (TreeNode columnNode in this.treeViewSelectedColumns.Nodes[i].Nodes)
                {
                    // Columns are stored in the order they appear under the table node.
                    tableAttributes.AddColumn(columnNode.Text);
                }
                // Since tables are being added to the view, 
                // create a new list if there are no items in the list
                if (this.viewInstance.SelectedTables == null)
                {
                    // The list is only created once there is at least one table to add. With an
                    // empty tree a null list stays null, though Next is disabled in that case.
                    this.viewInstance.SelectedTables = new List<TableForView>();
                }
                // Adds one table to the view at a time.
                this.viewInstance.SelectedTables.Add(tableAttributes);
            }
            // Calls the base function to move to the next step
            base.OnNext();
        }

        /// <summary>
        /// Implements OnShowStep method of base class
        /// </summary>
        /// <param name="e">Event Argument</param>
        protected override void OnShowStep(ShowStepEventArgs e)
        {
            // Runs on every show, including when coming back from ReviewSqlView. The right-hand
            // tree is rebuilt from what OnNext stored, so the two stay in step.
            base.OnShowStep(e);
            // Displays the view name in the read only text box.
            this.textBoxViewName.Text = viewInstance.ViewName;
            // Populates the selected view items on the select tables page.
            PopulateViewItems();
            // Enables or disables the Next button, if after step moving back 
            // to select table page, based on whether any columns are selected.
            EnableDisableNextButton();
        }
        #endregion

        #region Helper Methods.
        /// <summary>
        /// Populates the selected tables and columns.
        /// </summary>
        private void PopulateViewItems()
        {
            // On a first visit SelectedTables is null and the right-hand tree is left as it is.
            if (viewInstance.SelectedTables != null)
            {
                // Clear the table node collection.
                this.treeViewSelectedColumns.Nodes.Clear();
                // Iterates through each table and adds it to the
                // selected table tree view control.
                for (int i = 0; i < viewInstance.SelectedTables.Count; i++)
                {
                    // The tree is rebuilt with the same shape OnNext reads: a top-level table node
                    // holding one child per column.
                    TreeNode newTable = new TreeNode();
                    newTable.Text = viewInstance.SelectedTables[i].TableName;
                    // Iterates through each column and adds it to the 
                    // selected column tree view control.
                    foreach (string column in viewInstance.SelectedTables[i].SelectedColumns)
                    {
                        newTable.Nodes.Add(column);
                    }
                    this.treeViewSelectedColumns.Nodes.Add(newTable);
                }
            }
        }

        /// <summary>
        /// Populates the columns for each table.
        /// </summary>
        /// <param name="node">Table Node</param>
        private void PopulateTableColumns(TreeNode node)
        {
            // Load the columns only if the placeholder node is still present.
            if (node.FirstNode.Text.Equals(c_LazyLoadColumns,
                StringComparison.InvariantCultureIgnoreCase))
            {
                // Change the mouse cursor to waiting status.
                Cursor.Current = Cursors.WaitCursor;
                // Remove the placeholder node.
                node.Nodes.RemoveAt(0);
                // Populate the columns for this node.
                DataTable columnTable =
                    Utilities.GetColumnCollection(viewInstance.ViewSchema, node.Text,
                    Wizard.DataViewHierarchyAccessor.Connection);
                // Iterates through each column and insert them under
                // each node.
                for (int i = 0; i < columnTable.Rows.Count; i++)
                {
                    DataRow dr = columnTable.Rows[i];
                    // Column rows are read by their "Name" field, while table rows use
                    // "TABLE_NAME".
                    node.Nodes.Add(dr["Name"].ToString());
                }
                // Change the mouse cursor to default.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Populates the tables to the data hierarchy tree.
        /// </summary>
        private void PopulateTableNamesTree()
        {
            // Change the mouse cursor to waiting status.
            Cursor.Current = Cursors.WaitCursor;
            // Gets the table collection by passing in the
            // view schema selected in the view name wizard page.
            DataTable tableCollection =
                Utilities.GetTableCollection(viewInstance.ViewSchema,
                Wizard.DataViewHierarchyAccessor.Connection);
            // Clear the table node collection.
            this.treeViewTableColumns.Nodes.Clear();
            // Iterates through each table in the call collection
            // and it to the data hierarchy tree.
            foreach (DataRow row in tableCollection.Rows)
            {
                // Table names become top-level nodes in the order the rows are returned.
                this.treeViewTableColumns.Nodes.Add(row["TABLE_NAME"].ToString());
            }
            // Iterates through each table and add the first child node
            // to the table to lazy load the columns when the user
            // clicks on the column property.
            for (int i = 0; i < this.treeViewTableColumns.Nodes.Count; i++)
            {
                // Giving every table a dummy child makes the tree show an expand glyph, and
                // BeforeExpand then fires. The columns are only fetched when the table is expanded
                // or added.
                this.treeViewTableColumns.Nodes[i].Nodes.Add(c_LazyLoadColumns);
            }
            // Change the mouse cursor to default.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Method to enable or disable the next button
        /// based on whether any columns are selected.
        /// </summary>
        private void EnableDisableNextButton()
        {
            // Next needs at least one table node. The remove handler drops a table together with
            // its last column, so removal never leaves a childless table behind.
            if (this.treeViewSelectedColumns.Nodes.Count == 0)
            {
                // Disable the next button.
                this.Wizard.NextEnabled = false;
            }
            else
            {
                // Enable the next button.
                this.Wizard.NextEnabled = true;
            }
        }
        #endregion

        #region Control Events

        /// <summary>
        /// Button event to add the highlighted columns to selected
        /// columns.
        /// </summary>
        private void buttonSelectTables_Click(object sender, EventArgs e)
        {
            // The buttons are not disabled in the designer and are only updated after a selection,
            // so the handler still has to check for no selection.
            TreeNode node = this.treeViewTableColumns.SelectedNode;
            // Proceed only if a node is selected
            if (node != null)
            {
                // A null parent means a top-level table node was picked. Otherwise a column was
                // picked.
                TreeNode selectedParent = node.Parent;
                // This node is only used when a column is added for a table that is not yet on the
                // right.
                TreeNode newTableNode = new TreeNode();
                // This is when a column node is selected.
                if (selectedParent != null)
                {
                    // Find the parent table node in the selected column view.
                    int index =
                        Utilities.FindNodeIndex(this.treeViewSelectedColumns.Nodes,
                        node.Parent.Text);
                    /// If there is already a table node in the 
                    /// selected column view, add the selected columns
                    /// under the existing table node; else create
                    /// a new node.
                    if (index != -1)
                    {
                        // Search through the existing column nodes
                        // to prevent duplicates.
                        int index1 =
                            Utilities.FindNodeIndex(this.treeViewSelectedColumns.Nodes[index].Nodes,
                            node.Text);
                        // A column already under its table is ignored, so repeated clicks add
                        // nothing.
                        if (index1 == -1)
                        {
                            // Add column node under Table node.
                            this.treeViewSelectedColumns.Nodes[index].Nodes.Add(node.Text);
                        }
                    }
                    else
                    {
                        // A table added through one column carries only that column, not its full
                        // list.
                        newTableNode.Text = selectedParent.Text;
                        // Add new column node under Table node.
                        newTableNode.Nodes.Add(node.Text);
                        // Add new Table node to selected node collection.
                        this.treeViewSelectedColumns.Nodes.Add(newTableNode);
                    }
                }
                else // This is when a table node is selected.
                {
                    // Populate the columns for this node.
                    PopulateTableColumns(node);
                    // Check to see if this table has been added already.
                    int index =
                    Utilities.FindNodeIndex(this.treeViewSelectedColumns.Nodes,
                    node.Text);
                    // If exists remove the node and add a clone one.
                    if (index != -1)
                    {
                        // Adding a table that is already present replaces it. For example, a table
                        // showing one of its four columns is removed and added back at the end of
                        // the list with all four.
                        this.treeViewSelectedColumns.Nodes.RemoveAt(index);
                    }
                    // TreeNode.Clone copies the child nodes too. PopulateTableColumns ran just
                    // before this, so the copy holds the real columns rather than the placeholder.
                    this.treeViewSelectedColumns.Nodes.Add((TreeNode)(node.Clone()));
                }
            }
            // Enable or disable the Next button based on 
            // wheter any columns are selected.
            EnableDisableNextButton();
        }

        /// <summary>
        /// Removes the sulected table or columns from the
        /// seected column hierarchy.
        /// </summary>
        private void buttonRemoveSelection_Click(object sender, EventArgs e)
        {
            // Remove the selected node.
            TreeNode node = this.treeViewSelectedColumns.SelectedNode;
            // Nothing happens without a selection, apart from rechecking the Next button.
            if (node != null)
            {
                // A table goes together with all its columns. Removing its only column also
                // removes the table.
                if (node.Parent == null) // Remove a table
                {
                    this.treeViewSelectedColumns.Nodes.Remove(node);
                }
                else if (node.Parent.Nodes.Count == 1)
                {
                    // If there is only one child node left, remove both table
                    // and the column node
                    this.treeViewSelectedColumns.Nodes.Remove(node.Parent);
                }
                else // If there are other columns under the table node.
                {
                    // Remove the column node
                    this.treeViewSelectedColumns.Nodes.Remove(node);
                }
            }
            // Enable or disable the Next button based on 
            // wheter any columns are selected.
            EnableDisableNextButton();
        }

        /// <summary>
        /// Tree view selection event.
        /// </summary>
        private void treeViewTableColumns_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Keeps the add button in line with whether anything on the left is selected.
            EnableDisableAddToSelectedViewItemsButton();
        }

        /// <summary>
        /// Tree view expand event. Used to populate the
        /// columns based on a user expanding the table node.
        /// </summary>
        private void treeViewTableColumns_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // BeforeExpand fires before the children are drawn, so the placeholder is replaced
            // before the user sees it. Later expands skip loading because the placeholder is gone.
            PopulateTableColumns(e.Node);
        }

        /// <summary>
        /// Event to check if the button to remove a column
        /// from the selected column table should be enabled
        /// or disabled.
        /// </summary>
        private void treeViewSelectedColumns_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Keeps the remove button in line with whether anything on the right is selected.
            EnableDisableRemoveSelectedViewItemsButton();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Enables or disables the button to remove a node
        /// from the selected column view based om whether
        /// a node has been selected.
        /// </summary>
        private void EnableDisableRemoveSelectedViewItemsButton()
        {
            // Once a TreeView has a selection, AfterSelect always reports one, so in practice this
            // only switches the button on.
            if (this.treeViewSelectedColumns.SelectedNode != null)
            {
                this.buttonRemoveSelection.Enabled = true;
            }
            else
            {
                this.buttonRemoveSelection.Enabled = false;
            }
        }

        /// <summary>
        /// Enables or disables the button to add a node
        /// to the selected column view based om whether
        /// a node has been selected from the table
        /// column view.
        /// </summary>
        private void EnableDisableAddToSelectedViewItemsButton()
        {
            if (this.treeViewTableColumns.SelectedNode != null)
            {
                this.buttonSelectTables.Enabled = true;
            }
            else
            {
                this.buttonSelectTables.Enabled = false;
            }
        }

        #endregion
    }
}
