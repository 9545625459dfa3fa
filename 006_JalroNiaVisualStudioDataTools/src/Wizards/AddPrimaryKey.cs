/*
 * Lets the user of a table wizard choose whether the table gets a primary key and, if so, name it
 * and pick its columns from two list boxes. The step works on the Table object it reads from the
 * TableName step's TableDetail. The radio handlers create or clear that table's key, the name box
 * writes the trimmed name back on each change, and the move buttons rebuild the key's column list
 * from the selected list. OnLoad fetches the table, and OnShowStep refills both lists from it when
 * the step is shown. The wizard mode decides what can be edited: a key whose state is Existing
 * stays locked in Edit mode, and Open mode turns the page into a read-only view with Next enabled.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using JalroNia.VisualStudio.DataTools.WizardFramework;

    /// <summary>
    /// Class is used to add a primary key
    /// </summary>
    internal class AddPrimaryKey : BaseStep
    {
        #region Private Members
        /// <summary>
        /// Wizard mode passed in by the wizard. Open hides the editing controls, Edit locks a key
        /// marked Existing, and Create also disables the inputs outright when they are locked.
        /// </summary>
        private WizardState wizState;
        /// <summary>
        /// Table being designed, taken from the TableName step in OnLoad; it stays null until then,
        /// so the handlers that touch it depend on OnLoad having run.
        /// </summary>
        private Table tableInstance = null;
        private System.ComponentModel.IContainer components;
        private RadioButton radioButtonNoPrimaryKey;
        private RadioButton radioButtonCreatePrimaryKey;
        private Label labelPrimaryKeyName;
        private TextBox textBoxPrimaryKeyName;
        private Label labelAvailableColumns;
        private Label labelSelectedColumns;
        private ListBox listBoxAvailableColumn;
        private ListBox listBoxSelectedColumn;
        private Button buttonSelect;
        private Button buttonRemoveFromSelection;
        /// <summary>
        /// Message label that takes the place of the inputs, shown only in Open mode when the table
        /// has no primary key.
        /// </summary>
        private Label labelNoPrimaryKeyName;
        private GroupBox groupBoxPrimaryKey;
        #endregion

        #region Public Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="state">Current mode of the wizard: Add/Edit/Open</param>
        public AddPrimaryKey(WizardState state)
        {
            this.wizState = state;
            this.Name = "AddPrimaryKey";
            // Step names used for Back/Next navigation; they must match the names the steps are
            // registered under in AddTableWizard_LoadSteps.
            this.NextStep = "AddUniqueKey";
            this.PreviousStep = "AddColumn";
            InitializeComponent();

            // Open mode hides the move buttons for good, and hides the group box until
            // DisableControls re-lays it out and shows it again during OnShowStep.
            if (this.wizState == WizardState.Open)
            {
                this.buttonRemoveFromSelection.Visible = false;
                this.buttonSelect.Visible = false;
                this.groupBoxPrimaryKey.Visible = false;
            }
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// Sets the step title and description and reads the table being edited
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            // Open falls to the default branch, so any state other than Create or Edit gets the
            // read-only title and description.
            switch (this.wizState)
            {
                case WizardState.Create:
                    this.StepTitle = Resources.PrimaryStepTitle_Text;
                    this.StepDescription = Resources.PrimaryKey_StepDescription;
                    break;

                case WizardState.Edit:
                    this.StepTitle = Resources.PrimaryStepTitle_Text;
                    this.StepDescription = Resources.AddDeletePrimaryKey_StepDescription;
                    break;

                default:
                    this.StepTitle = Resources.OpenPrimaryKeyStepTitle_Text;
                    this.StepDescription = Resources.OpenPrimaryKey_StepDescription;
                    break;
            }

            //Base class must be called here, since Title and Description will be populated.
            base.OnLoad(e);

            // On first load this raises the no-key handler, which locks the inputs and enables
            // Next; PopulatePrimaryKeyInformation later switches to the create choice if the table
            // already has a key.
            this.radioButtonNoPrimaryKey.Checked = true;

            SetControls(false);
            // Requires that the step registered as TableName is a TableName instance.
            TableName tableName = this.Wizard.GetStep("TableName") as TableName;
            this.tableInstance = tableName.TableDetail;

            if (this.wizState == WizardState.Edit)
            {
                // In Edit mode a key marked Existing cannot be redefined on this page, so its
                // inputs stay locked.
                if (this.tableInstance.PrimaryKeyDetail.State == StateOfObject.Existing)
                {
                    SetControls(false);
                }
            }
        }

        /// <summary>
        /// OnShowStep method
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnShowStep(ShowStepEventArgs e)
        {
            base.OnShowStep(e);

            //Populate available and selected column list box
            Utilities.PopulateAvailableColumnList(this.listBoxAvailableColumn, this.tableInstance, false);
            // Runs after the available list is filled and before CheckSelectedColumns, which works
            // on both lists.
            PopulatePrimaryKeyInformation();

            // With no columns to choose from there is nothing to move, so the inputs are locked.
            if (this.listBoxAvailableColumn.Items.Count == 0)
            {
                SetControls( false );
            }

            Utilities.CheckSelectedColumns(this.listBoxAvailableColumn, this.listBoxSelectedColumn);
            EnableDisableNextButton();
            // Must run last: in Open mode it overrides the control states and the Next setting
            // made above.
            DisableControls();
        }

        /// <summary>
        /// DisableControls method - This is called when we are in Open mode
        /// </summary>
        private void DisableControls()
        {
            if (this.wizState == WizardState.Open)
            {
                this.groupBoxPrimaryKey.SuspendLayout();
                this.SuspendLayout();

                this.radioButtonCreatePrimaryKey.Visible = false;
                this.radioButtonNoPrimaryKey.Visible = false;
                
                // Moves the group box up to where the hidden no-key radio sat, (30, 15), and
                // enlarges it from 560x313 to 570x395 to fill the freed space.
                this.groupBoxPrimaryKey.Location = new System.Drawing.Point(30, 15);
                this.groupBoxPrimaryKey.Size = new System.Drawing.Size(570, 395);

                // The create radio is checked only when PopulatePrimaryKeyInformation found a key
                // name, so this branch shows an existing key's columns.
                if (this.radioButtonCreatePrimaryKey.Checked == true)
                {
                    // Lists grow from 199 to 275 pixels high. They stay enabled with single
                    // selection so they can be scrolled, while the hidden move buttons keep
                    // anything from being moved.
                    this.listBoxAvailableColumn.Size = new System.Drawing.Size(200, 275);
                    this.listBoxSelectedColumn.Size = new System.Drawing.Size(200, 275);

                    this.listBoxAvailableColumn.SelectionMode = SelectionMode.One;
                    this.listBoxSelectedColumn.SelectionMode = SelectionMode.One;

                    this.listBoxAvailableColumn.Enabled = true;
                    this.listBoxSelectedColumn.Enabled = true;
                }
                else
                {
                    // No key: every input is hidden and the centered no-key message fills the box.
                    this.labelPrimaryKeyName.Visible = false;
                    this.textBoxPrimaryKeyName.Visible = false;
                    this.labelSelectedColumns.Visible = false;
                    this.labelAvailableColumns.Visible = false;
                    this.listBoxAvailableColumn.Visible = false;
                    this.listBoxSelectedColumn.Visible = false;
                    this.labelNoPrimaryKeyName.Visible = true;
                }

                this.textBoxPrimaryKeyName.ReadOnly = true;
                // Open mode is view-only, so Next is never blocked here.
                this.Wizard.NextEnabled = true;

                this.groupBoxPrimaryKey.Enabled = true;
                // Undoes the hiding done in the constructor, now that the box has its final
                // layout.
                this.groupBoxPrimaryKey.Visible = true;

                // resume layouts
                this.groupBoxPrimaryKey.ResumeLayout(false);
                this.groupBoxPrimaryKey.PerformLayout();

                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }

        /// <summary>
        /// PopulatePrimaryKeyInformation method
        /// </summary>
        private void PopulatePrimaryKeyInformation()
        {
            // Cleared first so that showing the step again does not add the key's columns twice.
            this.listBoxSelectedColumn.Items.Clear();

            // A non-null name is what marks the table as having a key. The TextChanged handler
            // stores null for a blank name, so a key whose name was blanked shows as no key here.
            if (this.tableInstance.PrimaryKeyDetail.PrimaryKeyName != null)
            {
                // Raises the create handler only if this radio was not already checked; for a key
                // marked Existing that handler only locks the inputs.
                this.radioButtonCreatePrimaryKey.Checked = true;
                // Setting the text raises TextChanged, which writes the trimmed name back to the
                // key and rechecks Next.
                this.textBoxPrimaryKeyName.Text = this.tableInstance.PrimaryKeyDetail.PrimaryKeyName;

                // The Column objects themselves go into the list, which is why
                // PopulatePrimaryKeyColumns can read its items back as Column.
                foreach (Column c in this.tableInstance.PrimaryKeyDetail.ColumnNames)
                {
                    this.listBoxSelectedColumn.Items.Add(c);
                }
            }
            else
            {
                // Both radios share one parent, so checking this one unchecks the create radio. If
                // that radio had been checked, its handler then clears the key and the name box.
                this.radioButtonNoPrimaryKey.Checked = true;
                this.radioButtonCreatePrimaryKey.Checked = false;
            }
        }

        /// <summary>
        /// Enables/Disables controls
        /// </summary>
        /// <param name="isEnabled">Flag: whether to enable or disable controls</param>
        private void SetControls(bool isEnabled)
        {
            this.SuspendLayout( );
            this.textBoxPrimaryKeyName.ReadOnly = !isEnabled;

            this.buttonRemoveFromSelection.Enabled = isEnabled;
            this.buttonSelect.Enabled = isEnabled;

            if (isEnabled == true)
            {
                // Multi-select lets several columns be moved in one click; locked lists fall back
                // to single selection.
                this.listBoxAvailableColumn.SelectionMode = SelectionMode.MultiExtended;
                this.listBoxSelectedColumn.SelectionMode = SelectionMode.MultiExtended;
            }
            else
            {
                this.listBoxAvailableColumn.SelectionMode = SelectionMode.One;
                this.listBoxSelectedColumn.SelectionMode = SelectionMode.One;
            }

            // Only Create mode disables the name box and lists outright. In other modes they stay
            // enabled, and locking comes from ReadOnly, single selection and the disabled move
            // buttons.
            if (this.wizState == WizardState.Create)
             {
                this.textBoxPrimaryKeyName.Enabled = isEnabled;
                this.listBoxAvailableColumn.Enabled = isEnabled;
                this.listBoxSelectedColumn.Enabled = isEnabled;
            }
            this.ResumeLayout( false );
        }
        #endregion
 
        #region Events

        /// <summary>
        /// CheckedChanged of radioButtonCreatePrimaryKey radio button event
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event arguments</param>
        private void radioButtonCreatePrimaryKey_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both check and uncheck, so the else branch handles switching away from
            // creating a key.
            if (this.radioButtonCreatePrimaryKey.Checked == true)
            {
                if (this.tableInstance.PrimaryKeyDetail.State == StateOfObject.Existing)
                {
                    SetControls(false);
                }
                else
                {
                    SetControls(true);

                    // Create a new primary key object
                    PrimaryKey primaryKey = new PrimaryKey();
                    // The default name is the table name plus _PK, e.g. table Orders gives
                    // Orders_PK. Setting the text raises TextChanged, which stores the trimmed
                    // name on the current key before the new key is passed to the table.
                    this.textBoxPrimaryKeyName.Text = this.tableInstance.TableName + "_PK";
                    primaryKey.PrimaryKeyName = this.textBoxPrimaryKeyName.Text.Trim();
                    tableInstance.AddPrimaryKey(primaryKey);
                }
            }
            else
            {
                this.listBoxSelectedColumn.Items.Clear();

                // Clear existing information about primary key constraint
                this.tableInstance.ClearPrimaryKey();
                // The empty text raises TextChanged, which stores a null name and rechecks Next.
                this.textBoxPrimaryKeyName.Text = string.Empty;
            }

            EnableDisableNextButton();
        }

        /// <summary>
        /// CheckedChanged of radioButtonNoPrimaryKey radio button event
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event arguments</param>
        private void radioButtonNoPrimaryKey_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing no key leaves nothing to validate, so Next is allowed.
            SetControls(false);
            this.Wizard.NextEnabled = true;
        }

        /// <summary>
        /// EnableDisableNextButton method
        /// </summary>
        private void EnableDisableNextButton()
        {
            if (this.radioButtonCreatePrimaryKey.Checked == true)
            {
                // Both a non-blank trimmed name and at least one selected column are required; a
                // name of three spaces trims to length 0 and blocks Next.
                if (this.textBoxPrimaryKeyName.Text.Trim().Length == 0 ||
                    this.listBoxSelectedColumn.Items.Count == 0)
                {
                    this.Wizard.NextEnabled = false;
                }
                else
                {
                    this.Wizard.NextEnabled = true;
                }
            }
            else
            {
                this.Wizard.NextEnabled = true;
            }

            // Applied last so that Open mode wins over the checks above.
            if (this.wizState == WizardState.Open )
            {
                this.Wizard.NextEnabled = true;
            }
        }

        /// <summary>
        /// buttonSelect Click event added column object in
        /// ListView and the tableInstance variable
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event arguments</param>
        private void buttonSelect_Click(object sender, EventArgs e)
        {
            Utilities.CopyItems(this.listBoxAvailableColumn, this.listBoxSelectedColumn);
            // The key's column list is rebuilt from the selected list after the copy, so the table
            // matches what is shown.
            PopulatePrimaryKeyColumns();
            EnableDisableNextButton();
        }

        /// <summary>
        /// buttonRemoveFromSelection Click event moves selected 
        /// column into AvailableColumn list view
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event arguments</param>
        private void buttonRemoveFromSelection_Click(object sender, EventArgs e)
        {
            // In multi-select mode SelectedItem returns the first of the remaining selected items,
            // so the loop removes them one at a time until none is selected. Removed columns are
            // not added back to the available list here.
            while (this.listBoxSelectedColumn.SelectedItem != null)
            {
                this.listBoxSelectedColumn.Items.Remove(this.listBoxSelectedColumn.SelectedItem);
            }

            PopulatePrimaryKeyColumns();
            EnableDisableNextButton();
        }

        /// <summary>
        /// This method populates primary key column
        /// Called in buttonSelect_Click and buttonRemoveFromSelection_Click
        /// </summary>
        private void PopulatePrimaryKeyColumns()
        {
            // Clearing and re-adding keeps the key's columns in the same order as the selected
            // list and drops any that were removed.
            this.tableInstance.PrimaryKeyDetail.ColumnNames.Clear();

            foreach (Column c in this.listBoxSelectedColumn.Items)
            {
                this.tableInstance.PrimaryKeyDetail.ColumnNames.Add(c);
            }
        }

        /// <summary>
        /// textBoxPrimaryKeyName TextChanged event 
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event Arguments</param>
        private void textBoxPrimaryKeyName_TextChanged(object sender, EventArgs e)
        {
            // Trimmed so surrounding spaces are not stored; " Orders_PK " is stored as Orders_PK.
            string primaryKeyName = this.textBoxPrimaryKeyName.Text.Trim();

            if(primaryKeyName.Length > 0)
            {
                this.tableInstance.PrimaryKeyDetail.PrimaryKeyName = primaryKeyName;
            }
            else
            {
                // Since primary key name was blank, so set
                // primary key name to null in tableInstance object
                this.tableInstance.PrimaryKeyDetail.PrimaryKeyName = null;
            }

            EnableDisableNextButton();
        }

        /// <summary>
        /// Clean up method
        /// </summary>
        /// <param name="disposing">Variable to tell whether controls need to be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Windows generated code
        /// <summary>
        /// Windows generated method for setting the properties of the different controls
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonNoPrimaryKey = new System.Windows.Forms.RadioButton();
            this.radioButtonCreatePrimaryKey = new System.Windows.Forms.RadioButton();
            this.labelPrimaryKeyName = new System.Windows.Forms.Label();
            this.textBoxPrimaryKeyName = new System.Windows.Forms.TextBox();
            this.labelAvailableColumns = new System.Windows.Forms.Label();
            this.labelSelectedColumns = new System.Windows.Forms.Label();
            this.listBoxAvailableColumn = new System.Windows.Forms.ListBox();
            this.listBoxSelectedColumn = new System.Windows.Forms.ListBox();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.buttonRemoveFromSelection = new System.Windows.Forms.Button();
            this.labelNoPrimaryKeyName = new System.Windows.Forms.Label();
            this.groupBoxPrimaryKey = new System.Windows.Forms.GroupBox();
            this.groupBoxPrimaryKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Size = new System.Drawing.Size(589, 72);
            // 
            // radioButtonNoPrimaryKey
            // 
            this.radioButtonNoPrimaryKey.AccessibleName = "radioButtonNoPrimaryKey";
            this.radioButtonNoPrimaryKey.AutoSize = true;
            this.radioButtonNoPrimaryKey.Location = new System.Drawing.Point(30, 15);
            this.radioButtonNoPrimaryKey.Name = "radioButtonNoPrimaryKey";
            this.radioButtonNoPrimaryKey.Size = new System.Drawing.Size(97, 17);
            this.radioButtonNoPrimaryKey.TabIndex = 1;
            this.radioButtonNoPrimaryKey.TabStop = true;
            this.radioButtonNoPrimaryKey.Text = Resources.NoPrimaryKey_Text;
            this.radioButtonNoPrimaryKey.UseVisualStyleBackColor = true;
            this.radioButtonNoPrimaryKey.CheckedChanged += new System.EventHandler(this.radioButtonNoPrimaryKey_CheckedChanged);
            // 
            // radioButtonCreatePrimaryKey
            // 
            this.radioButtonCreatePrimaryKey.AccessibleName = "radioButtonCreatePrimaryKey";
            this.radioButtonCreatePrimaryKey.AutoSize = true;
            this.radioButtonCreatePrimaryKey.Location = new System.Drawing.Point(30, 44);
            this.radioButtonCreatePrimaryKey.Name = "radioButtonCreatePrimaryKey";
            this.radioButtonCreatePrimaryKey.Size = new System.Drawing.Size(114, 17);
            this.radioButtonCreatePrimaryKey.TabIndex = 2;
            this.radioButtonCreatePrimaryKey.TabStop = true;
            this.radioButtonCreatePrimaryKey.Text = Resources.CreatePrimaryKey_Text;
            this.radioButtonCreatePrimaryKey.UseVisualStyleBackColor = true;
            this.radioButtonCreatePrimaryKey.CheckedChanged += new System.EventHandler(this.radioButtonCreatePrimaryKey_CheckedChanged);
            // 
            // labelPrimaryKeyName
            // 
            this.labelPrimaryKeyName.AccessibleName = "labelPrimaryKeyName";
            this.labelPrimaryKeyName.AutoSize = true;
            this.labelPrimaryKeyName.Location = new System.Drawing.Point(12, 32);
            this.labelPrimaryKeyName.Name = "labelPrimaryKeyName";
            this.labelPrimaryKeyName.Size = new System.Drawing.Size(93, 13);
            this.labelPrimaryKeyName.TabIndex = 3;
            this.labelPrimaryKeyName.Text = Resources.PrimaryKeyName_Text;
            //
            // labelNoPrimaryKeyName
            // 
            this.labelNoPrimaryKeyName.AccessibleName = "labelNoPrimaryKeyName";
            this.labelNoPrimaryKeyName.AutoSize = false;                       
            this.labelNoPrimaryKeyName.Location = new System.Drawing.Point(6, 16);
            this.labelNoPrimaryKeyName.Name = "labelNoPrimaryKeyName";
            this.labelNoPrimaryKeyName.Size = new System.Drawing.Size(550, 350);
            this.labelNoPrimaryKeyName.TabIndex = 2;
            this.labelNoPrimaryKeyName.Text = Resources.NoPrimaryKeyDefined_Text;
            this.labelNoPrimaryKeyName.TextAlign = ContentAlignment.MiddleCenter;
            this.labelNoPrimaryKeyName.Visible = false;
            // 
            // textBoxPrimaryKeyName
            // 
            this.textBoxPrimaryKeyName.AccessibleName = "textBoxPrimaryKeyName";
            this.textBoxPrimaryKeyName.Location = new System.Drawing.Point(130, 29);
            this.textBoxPrimaryKeyName.Name = "textBoxPrimaryKeyName";
            this.textBoxPrimaryKeyName.Size = new System.Drawing.Size(415, 20);
            this.textBoxPrimaryKeyName.TabIndex = 4;
            this.textBoxPrimaryKeyName.TextChanged += new System.EventHandler(this.textBoxPrimaryKeyName_TextChanged);
            // 
            // labelAvailableColumns
            // 
            this.labelAvailableColumns.AccessibleName = "labelAvailableColumns";
            this.labelAvailableColumns.AutoSize = true;
            this.labelAvailableColumns.Location = new System.Drawing.Point(12, 71);
            this.labelAvailableColumns.Name = "labelAvailableColumns";
            this.labelAvailableColumns.Size = new System.Drawing.Size(93, 13);
            this.labelAvailableColumns.TabIndex = 5;
            this.labelAvailableColumns.Text = Resources.AvailableColumns_Text;
            // 
            // labelSelectedColumns
            // 
            this.labelSelectedColumns.AccessibleName = "labelSelectedColumns";
            this.labelSelectedColumns.AutoSize = true;
            this.labelSelectedColumns.Location = new System.Drawing.Point(345, 71);
            this.labelSelectedColumns.Name = "labelSelectedColumns";
            this.labelSelectedColumns.Size = new System.Drawing.Size(92, 13);
            this.labelSelectedColumns.TabIndex = 6;
            this.labelSelectedColumns.Text = Resources.SelectedColumns_Text;
            // 
            // listBoxAvailableColumn
            // 
            this.listBoxAvailableColumn.AccessibleName = "listBoxAvailableColumn";
            this.listBoxAvailableColumn.FormattingEnabled = true;
            this.listBoxAvailableColumn.Location = new System.Drawing.Point(15, 98);
            this.listBoxAvailableColumn.Name = "listBoxAvailableColumn";
            this.listBoxAvailableColumn.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxAvailableColumn.Size = new System.Drawing.Size(200, 199);
            this.listBoxAvailableColumn.TabIndex = 7;
            // 
            // listBoxSelectedColumn
            // 
            this.listBoxSelectedColumn.AccessibleName = "listBoxSelectedColumn";
            this.listBoxSelectedColumn.FormattingEnabled = true;
            this.listBoxSelectedColumn.Location = new System.Drawing.Point(346, 98);
            this.listBoxSelectedColumn.Name = "listBoxSelectedColumn";
            this.listBoxSelectedColumn.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxSelectedColumn.Size = new System.Drawing.Size(200, 199);
            this.listBoxSelectedColumn.TabIndex = 9;

            // 
            // buttonSelect
            // 
            this.buttonSelect.AccessibleName = "buttonSelect";
            this.buttonSelect.Location = new System.Drawing.Point(234, 140);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(88, 23);
            this.buttonSelect.TabIndex = 8;
            this.buttonSelect.BackgroundImage = Resources.Rightarrow;
            this.buttonSelect.BackgroundImageLayout = ImageLayout.Center;
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // buttonRemoveFromSelection
            // 
            this.buttonRemoveFromSelection.AccessibleName = "buttonRemoveFromSelection";
            this.buttonRemoveFromSelection.Location = new System.Drawing.Point(234, 209);
            this.buttonRemoveFromSelection.Name = "buttonRemoveFromSelection";
            this.buttonRemoveFromSelection.Size = new System.Drawing.Size(88, 23);
            this.buttonRemoveFromSelection.TabIndex = 10;
            this.buttonRemoveFromSelection.BackgroundImage = Resources.Leftarrow;
            this.buttonRemoveFromSelection.BackgroundImageLayout = ImageLayout.Center;
            this.buttonRemoveFromSelection.UseVisualStyleBackColor = true;
            this.buttonRemoveFromSelection.Click += new System.EventHandler(this.buttonRemoveFromSelection_Click);
            // 
            // groupBoxPrimaryKey
            // 
            this.groupBoxPrimaryKey.AccessibleName = "groupBoxPrimaryKey";
            this.groupBoxPrimaryKey.Controls.Add(this.labelPrimaryKeyName);
            this.groupBoxPrimaryKey.Controls.Add(this.buttonRemoveFromSelection);
            this.groupBoxPrimaryKey.Controls.Add(this.textBoxPrimaryKeyName);
            this.groupBoxPrimaryKey.Controls.Add(this.buttonSelect);
            this.groupBoxPrimaryKey.Controls.Add(this.labelAvailableColumns);
            this.groupBoxPrimaryKey.Controls.Add(this.listBoxSelectedColumn);
            this.groupBoxPrimaryKey.Controls.Add(this.listBoxAvailableColumn);
            this.groupBoxPrimaryKey.Controls.Add(this.labelSelectedColumns);
            this.groupBoxPrimaryKey.Controls.Add(this.labelNoPrimaryKeyName);
            this.groupBoxPrimaryKey.Location = new System.Drawing.Point(41, 69);
            this.groupBoxPrimaryKey.Name = "groupBoxPrimaryKey";
            this.groupBoxPrimaryKey.Size = new System.Drawing.Size(560, 313);
            this.groupBoxPrimaryKey.TabIndex = 11;
            this.groupBoxPrimaryKey.TabStop = false;
            this.groupBoxPrimaryKey.Text = Resources.PrimaryKey_Text;            
            // 
            // AddPrimaryKey
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxPrimaryKey);
            this.Controls.Add(this.radioButtonCreatePrimaryKey);
            this.Controls.Add(this.radioButtonNoPrimaryKey);
            this.Size = new System.Drawing.Size(605, 387);
            this.Controls.SetChildIndex(this.radioButtonNoPrimaryKey, 0);
            this.Controls.SetChildIndex(this.radioButtonCreatePrimaryKey, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.groupBoxPrimaryKey, 0);
            this.groupBoxPrimaryKey.ResumeLayout(false);
            this.groupBoxPrimaryKey.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
