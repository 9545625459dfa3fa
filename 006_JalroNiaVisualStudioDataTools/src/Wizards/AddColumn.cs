/*
 * A wizard step for building, editing or viewing the columns of the table that the TableName step
 * holds. OnShowStep takes that step's Table, copies its ColumnList into the list box and selects
 * the last entry. Selecting an entry loads its values into the editor controls, and each editor's
 * change handler writes back into the selected Column, marking an Existing column
 * ExistingAndModified when a value really differs. Add and Remove update the Table and the list
 * box together, and a static counter supplies default names. The WizardState given at construction
 * decides layout, titles, which checks OnNext runs and whether anything is editable; Open locks
 * every editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    // AddColumn is the step where the user specifies/adds the columns for a table.
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal partial class AddColumn : WizardFramework.BaseStep
    {
        #region Fields
        /// <summary>
        /// Fixed for the life of the step. InitializeComponent reads it to place the data type
        /// option group, and OnLoad, OnNext, the handlers and DisableControls branch on it.
        /// </summary>
        private WizardState wizState;
        /// <summary>
        /// The Table of the TableName step, fetched again on each OnShowStep. Add and Remove change
        /// its ColumnList, and the list box is filled from that list.
        /// </summary>
        private Table tableInstance;
        private bool isDB2_V7orV8;
        #endregion

        #region Constructor
        /// <summary>
        /// The state passed in fixes the mode; the navigation names tie this step between TableName
        /// and AddPrimaryKey.
        /// </summary>
        public AddColumn(WizardState state)
        {
            // Must be assigned before InitializeComponent, because the designer code reads
            // wizState to set the option group's y position: 107 in Edit, 88 otherwise.
            wizState = state;
            this.Name = "AddColumn";
            NextStep = "AddPrimaryKey";
            PreviousStep = "TableName";
            InitializeComponent();
            // Open hides Add and Remove later in DisableControls, so the list box grows from 264
            // to 315 high. From y 19 that ends at 334, inside the 335-high group box, and fills
            // the buttons' space.
            if (wizState == WizardState.Open)
            {
                this.SuspendLayout();
                listBoxColumn.SuspendLayout();
                listBoxColumn.Size = new Size(224, 315);
                listBoxColumn.ResumeLayout(false);
                this.ResumeLayout(false);
            }
        }
        #endregion

        #region OnLoad
        /// <summary>
        /// Resets per-load state, keeps Next disabled until columns are present, fills the type
        /// combo and picks titles by mode.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // New columns are named "Column" plus this counter, so each load starts again at
            // Column1. In Edit, OnShowStep moves it past the columns already listed.
            AddColumn.count = 1;
            Wizard.NextEnabled = false;
            btnRemove.Enabled = false;
            btnAdd.Enabled = true;
            PopulateDataTypeList();
            // Only Edit shows the default value box here. Open hides it now, but DisableControls
            // shows it again in the combo's place to display the type name.
            if (wizState == WizardState.Create)
            {
                textBoxDefault.Visible = false;
                labelDefault.Visible = false;
                StepTitle = Resources.ColumnStepTitle_Text;
                StepDescription = Resources.AddColumns_StepDescription;
            }
            else if (wizState == WizardState.Edit)
            {
                StepTitle = Resources.ColumnStepTitle_Text;
                StepDescription = Resources.EditColumns_StepDescription;
            }
            else
            {
                textBoxDefault.Visible = false;
                labelDefault.Visible = false;
                StepTitle = Resources.OpenColumnStepTitle_Text;
                StepDescription = Resources.ViewColumns_StepDescription;
            }
            // Recomputed on every load from the current provider name and connection.
            this.isDB2_V7orV8 = Utilities.CheckIsDB2v7ORv8(Wizard.ProviderName, Wizard.DataViewHierarchyAccessor.Connection);
        }
        #endregion

        #region OnNext
        /// <summary>
        /// In Open nothing can change, so the step advances with no checks. Otherwise the checks
        /// run in passes, and a failing check shows one error and stops its pass.
        /// </summary>
        protected override void OnNext()
        {
            if (wizState != WizardState.Open)
            {
                bool messageValue = false;
                // First pass, per column: a duplicate name, checked by index through the Utilities
                // helper, or a type named "Unknown" on a new or modified column. An Existing
                // column left untouched may keep "Unknown".
                for (int counter = 0; counter < listBoxColumn.Items.Count; counter++)
                {
                    //checking for dupclicate column name
                    bool check = Utilities.CheckColumnNameInListbox(this.listBoxColumn, counter);
                    if (check)
                    {
                        MessageBox.Show(Resources.ColumnNameError_Text, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        messageValue = true;
                        break;
                    }
                    //checking for column datatype
                    Column column = (Column)listBoxColumn.Items[counter];
                    if (column.ColumnDataType.DataTypeName.Equals("Unknown"))
                    {
                        if (column.State == StateOfObject.ExistingAndModified)
                        {
                            MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Resources.ModifyColumnError_Text, column.ColumnName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            messageValue = true;
                            break;
                        }
                        //check datatype for fresh columns
                        else
                        {
                            if (column.State == StateOfObject.New)
                            {
                                MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Resources.UnknownDataTypeError_Text, column.ColumnName, "Unknown"), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                messageValue = true;
                                break;
                            }
                        }
                    }
                }
                // The later passes run only when the first one found nothing.
                if (!messageValue)
                {
                    //checking for default value
                    if (this.wizState == WizardState.Edit)
                    {
                        // In Edit, a new column that is not nullable, has an empty default and
                        // whose type needs a default cannot be added, so the step stops here.
                        for (int counter = 0; counter < listBoxColumn.Items.Count; counter++)
                        {
                            Column column = (Column)listBoxColumn.Items[counter];
                            if (column.State == StateOfObject.New)
                            {
                                if ((!column.IsAllowNull) && (column.DefaultValue.Length == 0) && (!column.ColumnDataType.DefaultNotRequired))
                                {
                                    messageValue = true;
                                    MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Resources.DefaultValueMissing_Text, column.ColumnName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                    }
                    //checking for length field if it is mandatory but not present
                    for (int counter = 0; counter < listBoxColumn.Items.Count; counter++)
                    {
                        // This pass runs even when the default pass above has already set
                        // messageValue, so one click can show both messages. IsLengthField becomes
                        // false when the length box is emptied or a precision type is chosen.
                        Column temp = (Column)listBoxColumn.Items[counter];
                        if (temp.ColumnDataType.LengthMandatoryField)
                        {
                            if (!temp.IsLengthField)
                            {
                                messageValue = true;
                                MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Resources.LengthMissingValue_Text, temp.ColumnName), Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                    }
                    // The wizard advances only when every pass leaves messageValue false.
                    if (!messageValue)
                    {
                        base.OnNext();
                    }
                }
            }
            else
            {
                base.OnNext();
            }
        }
        #endregion

        #region OnShowStep
        /// <summary>
        /// Runs each time the step is shown, so changes made in the TableName step show up here.
        /// The cast assumes a step named "TableName" of that type exists.
        /// </summary>
        protected override void OnShowStep(WizardFramework.ShowStepEventArgs e)
        {
            base.OnShowStep(e);
            TableName tableNameStep = Wizard.GetStep("TableName") as TableName;
            this.tableInstance = tableNameStep.TableDetail;
            //for all states
            textBoxTableName.Text = tableInstance.TableName;
            //add columns in the listbox
            PopulateColumnList();
            // With no columns the editors are locked and the name box cleared. Otherwise,
            // selecting the last item raises SelectedIndexChanged, which loads that column into
            // the editors.
            if (this.listBoxColumn.Items.Count == 0)
            {
                txtColName.Text = string.Empty;
                SetControls(false);
            }
            else
            {
                SetControls(true);
                listBoxColumn.SetSelected(listBoxColumn.Items.Count - 1, true);
            }
            if (this.wizState == WizardState.Edit)
            {
                // Edit continues numbering after the listed columns. With 3 columns, count becomes
                // 4 and the next added column is "Column4".
                AddColumn.count = this.listBoxColumn.Items.Count + 1;
            }
            EnableDisableNextButton();
            // Called last so the read-only settings for Open override anything that
            // SetControls(true) or the selection enabled.
            DisableControls();
        }
        #endregion

        #region setControls
        /// <summary>
        /// Toggles only the name, length and scale boxes, the combo and the check box. The default
        /// value box is handled by callers, because its rules depend on mode and nullability.
        /// </summary>
        private void SetControls(bool enable)
        {
            //State empty
            if (enable)
            {
                txtColName.ReadOnly = false;
                textBoxLength.ReadOnly = false;
                textBoxScale.ReadOnly = false;
            }
            else
            {
                txtColName.ReadOnly = true;
                textBoxLength.ReadOnly = true;
                textBoxScale.ReadOnly = true;
            }
            this.comboDataType.Enabled = enable;
            this.checkBoxAllowNull.AutoCheck = enable;
        }
        #endregion

        #region PopulateColumnList()
        /// <summary>
        /// Clears and refills only when the table has columns. An empty ColumnList leaves the list
        /// box as it was.
        /// </summary>
        private void PopulateColumnList()
        {
            //add all the columns to the list box.
            if (tableInstance.ColumnList.Count > 0)
            {
                this.listBoxColumn.Items.Clear();
                for (int counter = 0; counter < tableInstance.ColumnList.Count; counter++)
                {
                    this.listBoxColumn.Items.Add(tableInstance.ColumnList[counter]);
                }
            }
        }
        #endregion

        #region DisableControls()
        /// <summary>
        /// Does nothing outside Open. In Open it makes every editor read-only, hides Add and
        /// Remove, and enables Next whatever the column count.
        /// </summary>
        private void DisableControls()
        {
            if (this.wizState == WizardState.Open)
            {
                this.SuspendLayout();
                this.textBoxDefault.ReadOnly = this.textBoxLength.ReadOnly = this.textBoxScale.ReadOnly = this.txtColName.ReadOnly = true;
                this.textBoxDefault.Visible = true;
                this.comboDataType.Visible = false;
                // The default box takes the hidden combo's place and tab slot. The selection
                // handler fills it with the column's type name, so in Open the type shows as plain
                // text.
                Point temp = comboDataType.Location;
                this.textBoxDefault.Location = temp;
                this.textBoxDefault.TabIndex = 8;
                this.textBoxDefault.ReadOnly = true;

                // Since this.checkBoxAllowNull.Enabled = false disables the AllowNull text as well as the checkBox...
                this.checkBoxAllowNull.AutoCheck = false;
                this.btnAdd.Visible = false;
                this.btnRemove.Visible = false;
                this.Wizard.NextEnabled = true;
                this.ResumeLayout(false);
            }
        }
        #endregion

        #region PopulateDataTypeList()
        private void PopulateDataTypeList()
        {
            // The connection stays null when the wizard has no hierarchy accessor. The type list
            // depends on provider name, mode and this connection.
            Microsoft.VisualStudio.Data.DataConnection con = null;
            if (Wizard.DataViewHierarchyAccessor != null)
            {
                con = Wizard.DataViewHierarchyAccessor.Connection;
            }

            DataType[] allTypes = DataTypes.GetDataTypes(base.Wizard.ProviderName, this.wizState, con).ToArray();
            //add all the datatype to combodatatype 
            this.comboDataType.DataSource = allTypes;
        }
        #endregion

        #region btnadd_Click
        /// <summary>
        /// The new column takes its values from the editors as they stand: the combo's type, the
        /// check box, and the length and scale boxes when they are visible and not blank.
        /// </summary>
        private void btnadd_Click(object sender, EventArgs e)
        {
            SetControls(true); //enable the controls

            //Add column and add it to the listbox
            Column column = new Column();
            column.ColumnName = "Column" + AddColumn.count.ToString(CultureInfo.InvariantCulture);
            AddColumn.count++;
            column.ColumnDataType = (DataType)(comboDataType.SelectedItem);
            column.IsAllowNull = checkBoxAllowNull.Checked;

            // Parse needs plain digits. While a column is selected, the length handler rewrites
            // unparsable text to "1".
            if (textBoxLength.Visible && textBoxLength.Text.Trim().Length > 0)
            {
                column.IsLengthField = true;
                //bug#334213 Parsing to the length using culture info is better
                column.Length = UInt32.Parse(textBoxLength.Text.Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                column.IsLengthField = false;
            }

            if (((DataType)comboDataType.SelectedItem).IsPrecisionFieldPresent)
            {
                column.IsPrecisionField = true;
            }
            else
            {
                column.IsPrecisionField = false;
            }

            // For precision types the length box holds precision. If the type has precision and
            // the box has text, for example "10", the value goes to Precision = 10 and
            // IsLengthField is cleared. Otherwise IsPrecisionField ends false even when the type
            // supports precision.
            if (column.IsPrecisionField && textBoxLength.Visible && textBoxLength.Text.Trim().Length > 0)
            {
                column.IsPrecisionField = true;
                column.IsLengthField = false;
                column.Precision = UInt32.Parse(textBoxLength.Text.Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                column.IsPrecisionField = false;
            }

            if (textBoxScale.Visible && textBoxScale.Text.Trim().Length > 0)
            {
                column.IsScaleField = true;
                column.Scale = UInt32.Parse(textBoxScale.Text.Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                column.IsScaleField = false;
            }
            // Adding to the table first, then the list box, keeps both in the same order. The
            // SetSelected below loads the new column into the editors.
            this.tableInstance.AddColumn(column);
            listBoxColumn.Items.Add(column);

            this.Wizard.NextEnabled = true;

            //set the new column to be selected.
            listBoxColumn.SetSelected(listBoxColumn.Items.Count - 1, true);
            // Checking the box raises CheckedChanged, which stores IsAllowNull = true on the newly
            // selected column, so a column added in Edit starts out nullable.
            if (this.wizState == WizardState.Edit)
            {
                //set AllowNull checkbox to be checked
                this.checkBoxAllowNull.Checked = true;
            }
            ChangeStateOfAllowNull(column);
        }
        #endregion

        #region UpdateControlsState
        /// <summary>
        /// Acts only in Edit with a column. A new column whose type has NotNullNotAllowed is forced
        /// nullable and the box is disabled; every other case re-enables it. Setting Checked raises
        /// CheckedChanged, which copies the value into the column.
        /// </summary>
        private void ChangeStateOfAllowNull(Column selectedColumn)
        {
            if (this.wizState == WizardState.Edit && selectedColumn != null)
            {
                if ((selectedColumn.State == StateOfObject.New) && (((DataType)comboDataType.SelectedItem).NotNullNotAllowed == true))
                {
                    this.checkBoxAllowNull.Checked = true;
                    this.checkBoxAllowNull.Enabled = false;
                }
                else
                {
                    this.checkBoxAllowNull.Enabled = true;
                }
            }
        }
        #endregion

        #region btndelete_Click
        /// <summary>
        /// RemoveColumn can refuse. In that case the list box keeps the column and the selection is
        /// left alone. With nothing selected, ok stays true and only the Next state is refreshed.
        /// </summary>
        private void btndelete_Click(object sender, EventArgs e)
        {
            bool ok = true;
            if (listBoxColumn.SelectedItem != null)
            {
                Column column = (Column)listBoxColumn.SelectedItem;
                ok = tableInstance.RemoveColumn(column);
                if (ok)
                {
                    listBoxColumn.Items.Remove(listBoxColumn.SelectedItem);
                }
            }

            if (this.listBoxColumn.Items.Count == 0)
            {
                txtColName.Text = string.Empty;
                SetControls(false);
                this.Wizard.NextEnabled = false;
            }
            else
            {
                if (ok)
                {
                    // After a removal the last item is selected, not the item next to the removed
                    // one.
                    listBoxColumn.SetSelected(listBoxColumn.Items.Count - 1, true);
                }
                this.Wizard.NextEnabled = true;
            }
        }
        #endregion

        #region comboDataType_SelectedIndexChanged
        /// <summary>
        /// Applies the chosen type to the selected column, if any, and shows the length, precision
        /// and scale editors that type supports.
        /// </summary>
        private void comboDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboDataType.SelectedItem != null)
            {
                DataType dType = (DataType)comboDataType.SelectedItem;

                Object selectedValue = listBoxColumn.SelectedItem;
                Column column = null;
                if (selectedValue != null)
                {
                    column = (Column)selectedValue;
                    // An Existing column counts as modified only when the type's text differs,
                    // ignoring case; choosing the same type again changes nothing.
                    if (column.State == StateOfObject.Existing && !column.ColumnDataType.ToString().Equals(dType.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        column.State = StateOfObject.ExistingAndModified;
                    }
                    column.ColumnDataType = dType;
                }

                labelLength.Visible = textBoxLength.Visible = dType.IsLengthFieldPresent;
                labelScale.Visible = textBoxScale.Visible = dType.IsScaleFieldPresent;

                // Precision types reuse the length box, relabelled. Setting its Text raises
                // textBoxLength_TextChanged, which writes the value back into the column's
                // Precision.
                if (dType.IsPrecisionFieldPresent)
                {
                    labelLength.Visible = textBoxLength.Visible = true;
                    labelLength.Text = Resources.Precision_Text;
                    if (selectedValue != null)
                    {
                        // The column's own precision wins when set and above 0. A column with
                        // Precision 0 shows the type's default Precision instead.
                        if (column.IsPrecisionField && column.Precision > 0)
                        {
                            textBoxLength.Text = column.Precision.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            textBoxLength.Text = dType.Precision.ToString(CultureInfo.InvariantCulture);
                        }

                        if (column.IsScaleField && column.Scale >= 0)
                        {
                            textBoxScale.Text = column.Scale.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            textBoxScale.Text = dType.Scale.ToString(CultureInfo.InvariantCulture);
                        }

                        // Set after the boxes are filled, so the column ends as precision plus
                        // scale, with the length flag off.
                        column.IsPrecisionField = true;
                        column.IsScaleField = true;
                        column.IsLengthField = false;
                    }
                }
                else if (dType.IsLengthFieldPresent)
                {
                    labelLength.Text = Resources.Length_Text;
                    if (selectedValue != null)
                    {
                        if (column.IsLengthField && column.Length > 0)
                        {
                            textBoxLength.Text = column.Length.ToString(CultureInfo.InvariantCulture);
                        }
                        else if (dType.Length > 0)
                        {
                            textBoxLength.Text = dType.Length.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            textBoxLength.Text = String.Empty;
                        }
                    }
                    // IsLengthField itself is left to the length handler, which the Text
                    // assignment above has already run.
                    if (selectedValue != null)
                    {
                        column.IsPrecisionField = false;
                        column.IsScaleField = false;
                    }
                }
                else
                {
                    // A type with neither length nor precision clears all three flags; its boxes
                    // were hidden above.
                    if (selectedValue != null)
                    {
                        column.IsLengthField = false;
                        column.IsPrecisionField = false;
                        column.IsScaleField = false;
                    }
                }
                // The column is null when nothing is selected; ChangeStateOfAllowNull then does
                // nothing.
                ChangeStateOfAllowNull(column);
                labeldatatypedesc.Text = dType.Description;
            }
        }
        #endregion

        #region txtColName_TextChanged
        /// <summary>
        /// Blank or whitespace-only names are not stored, so the column keeps its last name until
        /// real text is typed.
        /// </summary>
        private void txtColName_TextChanged(object sender, EventArgs e)
        {
            string name = txtColName.Text.Trim();
            if (name.Length != 0 && comboDataType.SelectedItem != null)
            {
                btnAdd.Enabled = true;
                Object selectedValue = listBoxColumn.SelectedItem;
                int selectedIndex = listBoxColumn.SelectedIndex;
                if (selectedValue != null)
                {
                    Column column = (Column)selectedValue;
                    column.ColumnName = name;

                    //the following sequence is necessary to refresh the listbox
                    listBoxColumn.SelectedItem = column;
                    listBoxColumn.Items.RemoveAt(selectedIndex);
                    listBoxColumn.Items.Insert(selectedIndex, column);
                    listBoxColumn.SelectedIndex = selectedIndex;
                }
            }
        }
        #endregion

        #region listBoxColumn_SelectedIndexChanged
        /// <summary>
        /// Loads the selected column into every editor and then sets editability by mode, column
        /// state and key membership.
        /// </summary>
        private void listBoxColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            Object selectedValue = listBoxColumn.SelectedItem;
            if (selectedValue != null)
            {
                Column column = (Column)selectedValue;
                btnRemove.Enabled = true;
                txtColName.Text = column.ColumnName;

                if (wizState == WizardState.Open)
                {
                    this.textBoxDefault.Text = column.ColumnDataType.ToString(); ;
                }
                else if (wizState == WizardState.Edit)
                {
                    this.textBoxDefault.Text = column.DefaultValue;
                }

                // The combo is matched by exact display text. A type not in the list (pos -1)
                // leaves the combo on its previous choice. A match raises the combo handler, and
                // the box values below then override what it filled in.
                int pos = comboDataType.FindStringExact(column.ColumnDataType.ToString());
                if (pos != -1)
                {
                    comboDataType.SelectedIndex = pos;
                }

                // The box and the column already agree, so any CheckedChanged this raises makes no
                // state change.
                checkBoxAllowNull.Checked = column.IsAllowNull;

                if (column.IsLengthField)
                {
                    textBoxLength.Text = column.Length.ToString(CultureInfo.InvariantCulture);
                }
                else if (column.IsPrecisionField)
                {
                    textBoxLength.Text = column.Precision.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    textBoxLength.Text = string.Empty;
                }

                if (column.IsScaleField)
                {
                    textBoxScale.Text = column.Scale.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    textBoxScale.Text = string.Empty;
                    // This also clears the flag on the column when it was already false.
                    column.IsScaleField = false;    //Changing it to false Just to be safe
                }

                if (wizState == WizardState.Edit)
                {
                    // For Existing and modified columns, editors are enabled only when all three
                    // key checks return true. The name and default boxes stay read-only either
                    // way.
                    if (column.State == StateOfObject.Existing || column.State == StateOfObject.ExistingAndModified)
                    {
                        bool isPrimaryKeyCol = tableInstance.CheckColumnInPrimaryKey(column, false);
                        bool isUniqueCol = tableInstance.CheckColumnInUniqueKeys(column, false);
                        bool isForeignKeyCol = tableInstance.CheckColumnInForeignKeys(column, false);
                        if (isPrimaryKeyCol && isUniqueCol && isForeignKeyCol)
                        {
                            SetControls(true);
                        }
                        else
                        {
                            SetControls(false);
                        }

                        this.txtColName.ReadOnly = true;
                        this.textBoxDefault.ReadOnly = true;
                        if (column.IsAllowNull == false)
                        {
                            // Clearing the text raises textBoxDefault_TextChanged, which also
                            // empties the column's DefaultValue.
                            this.textBoxDefault.Text = String.Empty;
                            this.textBoxDefault.ReadOnly = true;
                        }
                    }
                    else
                    {
                        SetControls(true);
                    }
                }
                else
                {
                    SetControls(true);
                }

                // A new non-nullable column in Edit needs a default, so its default box is left
                // editable.
                if ((wizState == WizardState.Edit) && (column.State == StateOfObject.New) && (column.IsAllowNull == false))
                {
                    this.textBoxDefault.ReadOnly = false;
                }
            }
            // Runs whether or not anything is selected, so Open stays locked after
            // SetControls(true) above.
            DisableControls();
        }
        #endregion

        #region textBoxLength_TextChanged
        /// <summary>
        /// Writes the box into the selected column's Length or Precision, depending on what the
        /// combo's current type supports.
        /// </summary>
        private void textBoxLength_TextChanged(object sender, EventArgs e)
        {
            if (listBoxColumn.SelectedItem != null)
            {
                Column selectedColumn = (Column)listBoxColumn.SelectedItem;
                // An empty box clears the length flag if it is set, otherwise the precision flag;
                // the stored number is kept.
                if (textBoxLength.Text.Length == 0)
                {
                    if (selectedColumn.IsLengthField)
                    {
                        selectedColumn.IsLengthField = false;
                    }
                    else if (selectedColumn.IsPrecisionField)
                    {
                        selectedColumn.IsPrecisionField = false;
                    }
                }
                else
                {
                    UInt32 ui32Length;
                    // Unparsable text such as "abc" becomes "1". Setting Text re-enters this
                    // handler, which then parses 1 and stores it.
                    if (false == UInt32.TryParse(textBoxLength.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ui32Length))
                    {
                        ui32Length = 1;
                        textBoxLength.Text = "1";
                    }

                    if (((DataType)comboDataType.SelectedItem).IsPrecisionFieldPresent)
                    {
                        // An Existing column is marked modified only when the number actually
                        // changes.
                        if (selectedColumn.State == StateOfObject.Existing && selectedColumn.Precision != ui32Length)
                        {
                            selectedColumn.State = StateOfObject.ExistingAndModified;
                        }
                        selectedColumn.Precision = ui32Length;
                        selectedColumn.IsPrecisionField = true;
                    }
                    else if (((DataType)comboDataType.SelectedItem).IsLengthFieldPresent)
                    {
                        if (selectedColumn.State == StateOfObject.Existing && selectedColumn.Length != ui32Length)
                        {
                            selectedColumn.State = StateOfObject.ExistingAndModified;
                        }
                        selectedColumn.Length = ui32Length;
                        selectedColumn.IsLengthField = true;
                    }
                }
            }
        }
        #endregion

        #region checkBoxAllowNull_CheckedChanged
        /// <summary>
        /// Keeps nullability, modification state and the default box in line with the check box for
        /// the selected column.
        /// </summary>
        private void checkBoxAllowNull_CheckedChanged(object sender, EventArgs e)
        {
            if (listBoxColumn.SelectedItem != null)
            {
                Column column = (Column)listBoxColumn.SelectedItem;
                if (column.State.Equals(StateOfObject.Existing))
                {
                    // An Existing nullable column cannot become NOT NULL. The box is rechecked,
                    // which re-enters this handler with Checked true.
                    if (column.IsAllowNull && (!checkBoxAllowNull.Checked))
                    {
                        MessageBox.Show(Resources.UpdateError_text, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        checkBoxAllowNull.Checked = true;
                    }

                    // After the reset above, a difference remains only when an Existing non-null
                    // column is made nullable.
                    if (column.IsAllowNull != checkBoxAllowNull.Checked)
                    {
                        column.State = StateOfObject.ExistingAndModified;
                    }
                }

                if (wizState == WizardState.Edit)
                {
                    // Only a new, non-null column whose type needs a default gets an editable
                    // default. Every other case clears it, and through textBoxDefault_TextChanged
                    // that also clears the column's DefaultValue.
                    if ((!checkBoxAllowNull.Checked) && (column.State == StateOfObject.New) && (((DataType)comboDataType.SelectedItem).DefaultNotRequired == false))
                    {
                        textBoxDefault.ReadOnly = false;
                    }
                    else
                    {
                        textBoxDefault.Text = String.Empty;
                        textBoxDefault.ReadOnly = true;
                    }
                }
                // Stored last so the checks above compare against the column's old value.
                column.IsAllowNull = checkBoxAllowNull.Checked;
            }
        }
        #endregion

        #region textBoxScale_TextChanged
        /// <summary>
        /// The designer wires this to the box's Leave event, so it runs when focus leaves, not on
        /// each keystroke.
        /// </summary>
        private void textBoxScale_TextChanged(object sender, EventArgs e)
        {
            if (listBoxColumn.SelectedItem != null)
            {
                Column column = (Column)listBoxColumn.SelectedItem;

                UInt32 ui32Scale;
                // Empty or unparsable text becomes 0, and IsScaleField is set even then.
                if (false == UInt32.TryParse(textBoxScale.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ui32Scale))
                {
                    ui32Scale = 0;
                    textBoxScale.Text = "0";
                }

                if (column.State == StateOfObject.Existing && column.Scale != ui32Scale)
                {
                    column.State = StateOfObject.ExistingAndModified;
                }

                column.Scale = ui32Scale;
                column.IsScaleField = true;
            }
        }
        #endregion

        #region textBoxDefault_TextChanged
        /// <summary>
        /// Copies the text as typed, without trimming. OnNext uses its length to decide whether a
        /// default is present.
        /// </summary>
        private void textBoxDefault_TextChanged(object sender, EventArgs e)
        {
            if (listBoxColumn.SelectedItem != null)
            {
                Column column = (Column)listBoxColumn.SelectedItem;
                column.DefaultValue = textBoxDefault.Text;
            }
        }
        #endregion

        #region EnableDisableNextButton
        /// <summary>
        /// Next is enabled only when at least one column is listed. In Open, DisableControls
        /// enables it afterwards anyway.
        /// </summary>
        private void EnableDisableNextButton()
        {
            if (listBoxColumn.Items.Count == 0)
            {
                this.Wizard.NextEnabled = false;
            }
            else
            {
                this.Wizard.NextEnabled = true;
            }
        }
        #endregion
    }
}
