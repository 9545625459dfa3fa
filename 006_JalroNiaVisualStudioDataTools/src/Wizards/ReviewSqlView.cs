namespace JalroNia.VisualStudio.DataTools.Wizards 
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.Design;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Data;
    using JalroNia.VisualStudio.DataTools.WizardFramework;

  /// <summary>
  /// ReviewSqlView implements View wizard Review SQL View step.
  /// </summary>
  internal class ReviewSqlView : BaseStep
  {
      View viewInstance;
      string sqlString;
      private System.ComponentModel.IContainer components;

      private System.Windows.Forms.TextBox textBoxReviewSqlView;
      private System.Windows.Forms.CheckBox checkBoxEditSql;
      private System.Windows.Forms.GroupBox groupBoxSQL;

      /// <summary>
      /// ReviewSqlView constructor - sets the identifier , next and previous step
      /// </summary>
      public ReviewSqlView()
      {
        this.Name = "ReviewSqlView";     
        // Last step of the view wizard: Next becomes Finish, and IsFinished is set in
        // InitializeComponent.
        this.NextStep = base.FinishStep;
        this.PreviousStep = "SelectTables";
        InitializeComponent();
      }

      /// <summary>
      /// Called when the wizard loads the page, step title is set.
      /// </summary>
      /// <param name="e">A System.EventArgs containing the event data.</param>
      protected override void OnLoad(EventArgs e)
      {
        base.OnLoad(e);
        this.StepTitle = Resources.ReviewStepTitle_Text;
        // If no step is registered as "ViewName", the as-cast yields null and the next line
        // throws.
        ViewName viewName = Wizard.GetStep("ViewName") as ViewName;
        this.viewInstance = viewName.ViewDetail;
	    }

      /// <summary>
      /// Called when the Step is being displayed, the view SQL is generated here and set 
      /// in to the text area.
      /// </summary>
      /// <param name="e"> A <see cref="JalroNia.VisualStudio.DataTools.WizardFramework.ShowStepEventArgs"/> containing the event data.</param>
      protected override void OnShowStep(ShowStepEventArgs e)
      {
        base.OnShowStep(e);
        textBoxReviewSqlView.Clear();        
        // The SQL is regenerated on every show, which replaces any text left in the box.
        textBoxReviewSqlView.Text =  viewInstance.GetSQL(Wizard.ProviderName);
        // Snapshot of the generated SQL, used by the Edit SQL checkbox to detect manual changes.
        sqlString = textBoxReviewSqlView.Text;
        textBoxReviewSqlView.ReadOnly = true;
      }

      /// <summary>
      /// Called when finish button is pressed, executes the SQL and refreshes the Server Explorer.
      /// </summary>
      protected override void OnFinish()
      {
        bool sqlError = false;
       
        // execute the DML
        try
        {
            DataCommand dc = Wizard.DataViewHierarchyAccessor.Connection.Command;             
            // Runs whatever is in the text box, so manual edits are what gets executed.
            dc.ExecuteWithoutResults(textBoxReviewSqlView.Text, CommandType.Text, null, 1000);            
        }
        catch (DbException e)
        {
            // Only DbException is caught here; any other exception propagates out of OnFinish.
            sqlError = true;
            MessageBox.Show(e.Message, Resources.Error_title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
        }        

        // if no SQL error, we close the wizard and refresh the view.
        if (!sqlError)
        {
            // Reached only after the SQL ran without a DbException. On error the wizard stays open
            // so the SQL can be corrected.
            base.OnFinish();
            AddViewWizard viewWizard = (AddViewWizard)this.Wizard;
            // Calls the server explorer to refresh and populate the changes
            Utilities.Refresh(Wizard.DataViewHierarchyAccessor, viewWizard.ItemId);
        }
      }

      private void checkBoxEditSql_CheckedChanged(object sender, EventArgs e)
      {
        if (checkBoxEditSql.Checked == true)
        {
          // enable the text for the sql and moves the focus  
          textBoxReviewSqlView.Focus();
          textBoxReviewSqlView.ReadOnly = false;
          // disable back button, because we execute the sql from the textbox.
          Wizard.BackEnabled = false;
          return;
        }

        // compares the strings , case sensitive
        bool  isEqual = textBoxReviewSqlView.Text.Equals(sqlString);
        
        // if the sql has been modified , display the message to edit or loose changes
        if (!isEqual)
        {
          DialogResult result = MessageBox.Show(Resources.EditSQLWarning_Text, Resources.Warning_Title, MessageBoxButtons.YesNo,  MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
          // Yes discards the edits, restores the generated SQL and returns to read-only.
          if (result == DialogResult.Yes)
          {
            // revert back the sql in to the text box and set readonly property.
            textBoxReviewSqlView.Text = sqlString;
            textBoxReviewSqlView.ReadOnly = true;
            // Enable back button
            Wizard.BackEnabled = true ;
          }
          else
          {
            // if the user press the No button of the warning message 
            // revert back the check value.
            checkBoxEditSql.Checked = true;
          }
          // Setting Checked back to true re-enters this handler through CheckedChanged. That run
          // takes the checked branch, keeping the box editable and Back disabled.
          return;
        }

        // if no changes are there , only Read only
        textBoxReviewSqlView.ReadOnly = true;
        // Enable back button
        Wizard.BackEnabled = true ;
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
          this.textBoxReviewSqlView = new System.Windows.Forms.TextBox();
          this.checkBoxEditSql = new System.Windows.Forms.CheckBox();
          this.groupBoxSQL = new System.Windows.Forms.GroupBox();
          this.groupBoxSQL.SuspendLayout();
          this.SuspendLayout();
          // 
          // Description
          // 
          this.Description.Size = new System.Drawing.Size(585, 72);
          this.Description.Text = Resources.ReviewSqlViewStepDescription_Text;
          // 
          // textBoxReviewSqlView
          // 
          this.textBoxReviewSqlView.AcceptsReturn = true;
          this.textBoxReviewSqlView.AcceptsTab = false;
          this.textBoxReviewSqlView.AccessibleName = "textBoxReviewSqlView";
          this.textBoxReviewSqlView.Location = new System.Drawing.Point(17, 33);
          this.textBoxReviewSqlView.Multiline = true;
          this.textBoxReviewSqlView.Name = "textBoxReviewSqlView";
          this.textBoxReviewSqlView.Size = new System.Drawing.Size(534, 263);
          this.textBoxReviewSqlView.TabIndex = 3;
          // 
          // checkBoxEditSql
          // 
          this.checkBoxEditSql.AccessibleName = "checkBoxEditSql";
          this.checkBoxEditSql.AutoSize = true;
          this.checkBoxEditSql.Location = new System.Drawing.Point(30, 348);
          this.checkBoxEditSql.Name = "checkBoxEditSql";
          this.checkBoxEditSql.Size = new System.Drawing.Size(68, 17);
          this.checkBoxEditSql.TabIndex = 4;
          this.checkBoxEditSql.Text = Resources.EditSql_Text;
          this.checkBoxEditSql.UseVisualStyleBackColor = true;
          this.checkBoxEditSql.CheckedChanged += new System.EventHandler(this.checkBoxEditSql_CheckedChanged);
          // 
          // groupBoxSQL
          // 
          this.groupBoxSQL.AccessibleName = "groupBoxSQL";
          this.groupBoxSQL.Controls.Add(this.textBoxReviewSqlView);
          this.groupBoxSQL.Location = new System.Drawing.Point(32, 15);
          this.groupBoxSQL.Name = "groupBoxSQL";
          this.groupBoxSQL.Size = new System.Drawing.Size(567, 315);
          this.groupBoxSQL.TabIndex = 2;
          this.groupBoxSQL.TabStop = false;
          this.groupBoxSQL.Text = Resources.GeneratedSQL_Text;
          // 
          // ReviewSqlView
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this.checkBoxEditSql);
          this.Controls.Add(this.groupBoxSQL);
          this.IsFinished = true;
          this.Size = new System.Drawing.Size(601, 384);
          this.StepDescription = Resources.ReviewSqlViewStepDescription_Text;
          this.Controls.SetChildIndex(this.groupBoxSQL, 0);
          this.Controls.SetChildIndex(this.checkBoxEditSql, 0);
          this.Controls.SetChildIndex(this.Description, 0);
          this.groupBoxSQL.ResumeLayout(false);
          this.groupBoxSQL.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();
      }
  }
}
