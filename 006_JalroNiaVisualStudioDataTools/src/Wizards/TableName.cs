namespace JalroNia.VisualStudio.DataTools.Wizards 
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Data;
    using JalroNia.VisualStudio.DataTools.WizardFramework;
    using System.Data.Design;

    /// <summary>
    /// Implements the functionality for name the table for both Create table wizard and Edit/Open table designer.
    /// </summary>
    internal class TableName : BaseStep
    {        
      private WizardState wizState;
      private Table tableObject; 
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Label labelTableSchema;
      private System.Windows.Forms.Label labelTableName;
      private System.Windows.Forms.Label labelTableSpace;
      private System.Windows.Forms.ComboBox comboBoxTableSchema;
      private System.Windows.Forms.ComboBox comboBoxTableSpace;
      private System.Windows.Forms.TextBox textBoxTableName;
      private System.Windows.Forms.TextBox textBoxSchema;

      /// <summary>
      /// Step chain: Next goes to "AddColumn" and Back to "WelcomeStep". These names must match the
      /// keys the wizard registers its steps under.
      /// </summary>
      public TableName (WizardState state)
      {       
        wizState           = state;
        this.Name          = "TableName";
        this.NextStep      = "AddColumn";
        this.PreviousStep  = "WelcomeStep";
        this.InitializeComponent();

        // Per design table space is not yet necessary. (may be for later versions)
        labelTableSpace.Visible = false;
        comboBoxTableSpace.Visible = false;
      }

      /// <summary>
      /// Populates the controls with the appropriate titles, descriptions, and values.
      /// </summary>
      /// <param name="e">A System.EventArgs containing the event data.</param>
      protected override void OnLoad(EventArgs e)
      {
          base.OnLoad(e);

	      // Populate Values
	      PopulateValues();

	      // Depending on the wizard state, we set different values
          if (wizState == WizardState.Create)
          {
              this.StepTitle       = Resources.TableNameStepTitle_Text;
              this.StepDescription = Resources.TableNameStepDescription_Text;
              this.tableObject     = new Table(wizState);
              // Create returns here, so ManitainCopy below runs only for existing tables (Edit and
              // Open).
              return;
          }
          else
          {
              // Edit and Open assume the host wizard is an AddTableWizard. Any other wizard type
              // makes this cast throw.
              AddTableWizard wizardParent = (AddTableWizard)(this.Wizard);
              tableObject = Utilities.PopulateTable(Wizard.ProviderName, Wizard.DataViewHierarchyAccessor, wizardParent.ItemId, false, wizState);
              textBoxTableName.Text = tableObject.TableName;

              // Check to see if the schema already exists, if so, we use that value index.
              int count = comboBoxTableSchema.Items.Count;
              // PopulateValues has already filled the list from the connection. If it found
              // nothing, this search fails and the table's own schema is added below.
              bool found = false;
              for (int i = 0; i < count; i++)
              {
                  // string.Equals is ordinal and case-sensitive, so a schema differing only in
                  // case is not matched and gets added as a second entry.
                  if ((comboBoxTableSchema.Items[i].ToString()).Equals(tableObject.TableSchema))
                  {
                      found = true;
                      comboBoxTableSchema.SelectedIndex = i;
                      break;
                  }
              }
              if (found == false)
              {
                  // If for some reason the schema is not in the list, we add it.
                  comboBoxTableSchema.Items.Add(tableObject.TableSchema);
                  // The schema just added is the last item, so selecting Count - 1 selects it.
                  comboBoxTableSchema.SelectedIndex = comboBoxTableSchema.Items.Count - 1;
              }

              // An existing table's name and schema cannot be changed on this page.
              textBoxTableName.ReadOnly = true;
              comboBoxTableSchema.Enabled = false;
              comboBoxTableSpace.Visible = false;
              if (wizState == WizardState.Edit)
              {
                  this.StepDescription = Resources.EditTableNameStepDescription_Text;
                  this.StepTitle = String.Format(CultureInfo.InvariantCulture, Resources.EditTableNameStepTitle_Text, tableObject.TableName);
              }
              else
              {              
                  this.StepDescription = Resources.OpenTableNameStepDescription_Text;
                  this.StepTitle = String.Format(CultureInfo.InvariantCulture, Resources.OpenTableNameStepTitle_Text, tableObject.TableName);
              }

              // Open swaps the combo for a read-only text box. Both sit at the same location with
              // the same tab index.
              if (wizState == WizardState.Open)
              {
                  // Open Table is read only
                  comboBoxTableSchema.Visible = false;
                  textBoxSchema.Visible = true;
                  textBoxSchema.Text = tableObject.TableSchema;
              }

          }

          // Manitains a copy of the original table stored. 
          // (for existing tables because cancel operations did change the actual values)
          tableObject.ManitainCopy();

          
      }

      /// <summary>
      /// Called before the step is going to be displayed.
      /// </summary>
      /// <param name="e">The event arguments corresponding to the event.</param>
      protected override void OnShowStep(ShowStepEventArgs e)
      {
        base.OnShowStep(e);

        // there is no guarantee that ready for shown is going to happen prior to ShowStep
        // also the table information tends to get updated after the step is shown
        // and prior to finish.
        EnableDisableNextButton();
      }

      /// <summary>
      /// Called when the user enters dialog using Next button.
      /// </summary>
      protected override void OnNext()
      {
          // Stores the raw text. The trim in EnableDisableNextButton only gates the button, so
          // surrounding spaces are kept in the name.
          tableObject.TableName   = textBoxTableName.Text;
          // SelectedItem is non-null here because Next is only enabled when a schema is selected.
          tableObject.TableSchema = comboBoxTableSchema.SelectedItem.ToString();

          // we want to verify uniqueness for Create State only
          if (wizState == WizardState.Create)
          {
              // verify that we don't have duplicated tables                
              string[] restrictions = new string[] { tableObject.TableSchema, tableObject.TableName, null };
              // GetSchema restrictions are positional: schema, then table name. The null leaves
              // the third restriction open.
              System.Data.IDbConnection con = (System.Data.IDbConnection) Wizard.DataViewHierarchyAccessor.Connection.ConnectionSupport.ProviderObject;              
              DataTable dataTable = ((DbConnection)con).GetSchema("Tables", restrictions);
              // Any returned row means a table with this schema and name already exists.
              bool found = dataTable.Rows.Count > 0;

              if (found == true)
              {                 
                 MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Resources.TableNameExists_Text, tableObject.TableName), 
                   Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                 this.textBoxTableName.Focus();
                 // Returning without base.OnNext keeps the wizard on this step, so the user can
                 // rename the table.
                 return;
              }
              base.OnNext();
          }
          else
          {
             // for the other states, we don't need to verify anything
             base.OnNext();
          }        
      }

      /// <summary>
      /// Fills the schema list with the schemata available inside the data connection.
      /// </summary>
      void PopulateValues()
      {
          // With no wizard or no connection, the schema list stays empty. Next then stays disabled
          // in Create, because no schema can be selected.
          if (Wizard != null && Wizard.DataViewHierarchyAccessor.Connection != null)
          {
              DataTable schema = Utilities.GetSchema(Wizard.DataViewHierarchyAccessor);
              if (schema != null)
              {
                  foreach (DataRow row in schema.Rows)
                  {
                      // Only the first column of each returned row is used as the schema name.
                      comboBoxTableSchema.Items.Add(row[0].ToString());
                  }
              }
          }
      }

      private void textBoxTableName_TextChanged(object sender, System.EventArgs e)
      {
        EnableDisableNextButton();
      }

      private void comboBoxTableSchema_SelectedIndexChanged(object sender, System.EventArgs e)
      {
        EnableDisableNextButton();
      }

      /// <summary>
      /// A whitespace-only name counts as empty. For example, "   " trims to length 0 and disables
      /// Next.
      /// </summary>
      void EnableDisableNextButton()
      {
        string tableName = this.textBoxTableName.Text.Trim();
        if (tableName.Length == 0 || comboBoxTableSchema.SelectedItem == null)
        {
          // if table name is empty , we disable next button
          Wizard.NextEnabled = false;
          return;
        }
        Wizard.NextEnabled = true;
      }

      /// <summary>
      /// Stays null until OnLoad has run.
      /// </summary>
      internal Table TableDetail
      {
        get { return tableObject; }
      }

      protected override void Dispose(bool disposing)
      {
        if ( disposing && (components != null) )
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
          this.labelTableSchema = new System.Windows.Forms.Label();
          this.labelTableName = new System.Windows.Forms.Label();
          this.labelTableSpace = new System.Windows.Forms.Label();
          this.comboBoxTableSchema = new System.Windows.Forms.ComboBox();
          this.comboBoxTableSpace = new System.Windows.Forms.ComboBox();
          this.textBoxTableName = new System.Windows.Forms.TextBox();
          this.textBoxSchema = new System.Windows.Forms.TextBox();
          this.SuspendLayout();
          // 
          // Description
          // 
          this.Description.Size = new System.Drawing.Size(589, 72);
          // 
          // labelTableSchema
          // 
          this.labelTableSchema.AccessibleName = "labelTableSchema";
          this.labelTableSchema.AutoSize = true;
          this.labelTableSchema.Location = new System.Drawing.Point(27, 15);
          this.labelTableSchema.Name = "labelTableSchema";
          this.labelTableSchema.Size = new System.Drawing.Size(76, 13);
          this.labelTableSchema.TabIndex = 1;
          this.labelTableSchema.Text = Resources.TableSchema_Text;
          // 
          // labelTableName
          // 
          this.labelTableName.AccessibleName = "labelTableName";
          this.labelTableName.AutoSize = true;
          this.labelTableName.Location = new System.Drawing.Point(29, 47);
          this.labelTableName.Name = "labelTableName";
          this.labelTableName.Size = new System.Drawing.Size(65, 13);
          this.labelTableName.TabIndex = 2;
          this.labelTableName.Text = Resources.TableName_Text;
          // 
          // labelTableSpace
          // 
          this.labelTableSpace.AccessibleName = "labelTableSpace";
          this.labelTableSpace.AutoSize = true;
          this.labelTableSpace.Location = new System.Drawing.Point(29, 79);
          this.labelTableSpace.Name = "labelTableSpace";
          this.labelTableSpace.Size = new System.Drawing.Size(68, 13);
          this.labelTableSpace.TabIndex = 3;
          this.labelTableSpace.Text = Resources.TableSpace_Text;
          // 
          // comboBoxTableSchema
          // 
          this.comboBoxTableSchema.AccessibleName = "comboBoxTableSchema";
          this.comboBoxTableSchema.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          this.comboBoxTableSchema.FormattingEnabled = true;
          this.comboBoxTableSchema.Location = new System.Drawing.Point(134, 15);
          this.comboBoxTableSchema.Name = "comboBoxTableSchema";
          this.comboBoxTableSchema.Size = new System.Drawing.Size(463, 21);
          this.comboBoxTableSchema.TabIndex = 4;
          this.comboBoxTableSchema.SelectedIndexChanged += new System.EventHandler(this.comboBoxTableSchema_SelectedIndexChanged);
          // 
          // comboBoxTableSpace
          // 
          this.comboBoxTableSpace.AccessibleName = "comboBoxTableSpace";
          this.comboBoxTableSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          this.comboBoxTableSpace.FormattingEnabled = true;
          this.comboBoxTableSpace.Location = new System.Drawing.Point(134, 78);
          this.comboBoxTableSpace.Name = "comboBoxTableSpace";
          this.comboBoxTableSpace.Size = new System.Drawing.Size(463, 21);
          this.comboBoxTableSpace.TabIndex = 6;
          // 
          // textBoxTableName
          // 
          this.textBoxTableName.AccessibleName = "textBoxTableName";
          this.textBoxTableName.Location = new System.Drawing.Point(134, 47);
          this.textBoxTableName.Name = "textBoxTableName";
          this.textBoxTableName.Size = new System.Drawing.Size(463, 20);
          this.textBoxTableName.TabIndex = 5;
          this.textBoxTableName.TextChanged += new System.EventHandler(this.textBoxTableName_TextChanged);
          // 
          // textBoxSchema
          // 
          this.textBoxSchema.AccessibleName = "textBoxSchema";
          this.textBoxSchema.Location = new System.Drawing.Point(134, 15);
          this.textBoxSchema.Name = "textBoxSchema";
          this.textBoxSchema.ReadOnly = true;
          this.textBoxSchema.Size = new System.Drawing.Size(463, 20);
          this.textBoxSchema.TabIndex = 4;
          this.textBoxSchema.Visible = false;
          // 
          // TableName
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this.textBoxSchema);
          this.Controls.Add(this.textBoxTableName);
          this.Controls.Add(this.comboBoxTableSpace);
          this.Controls.Add(this.comboBoxTableSchema);
          this.Controls.Add(this.labelTableSpace);
          this.Controls.Add(this.labelTableName);
          this.Controls.Add(this.labelTableSchema);
          this.Size = new System.Drawing.Size(605, 387);
          this.Controls.SetChildIndex(this.labelTableSchema, 0);
          this.Controls.SetChildIndex(this.labelTableName, 0);
          this.Controls.SetChildIndex(this.labelTableSpace, 0);
          this.Controls.SetChildIndex(this.comboBoxTableSchema, 0);
          this.Controls.SetChildIndex(this.comboBoxTableSpace, 0);
          this.Controls.SetChildIndex(this.textBoxTableName, 0);
          this.Controls.SetChildIndex(this.textBoxSchema, 0);
          this.Controls.SetChildIndex(this.Description, 0);
          this.ResumeLayout(false);
          this.PerformLayout();
      }
    }
}
