namespace JalroNia.VisualStudio.DataTools.Wizards 
{
    using System;
    using System.Data.Common;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Data;
    using JalroNia.VisualStudio.DataTools.WizardFramework;
    using System.Data.Design;
    using System.Resources;

    /// <summary>
    /// AddViewWizard creates a View wizard.
    /// </summary>
    internal class AddViewWizard : BaseWizard
    {
        // Required by Win Forms Designer
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// The ID of the Server Explorer node the wizard was started from.
      /// </summary>
      internal int ItemId
      {
        get
        {
          return this.itemId;
        }
      }
      
      /// <summary>
      /// Placeholder only. The constructor always replaces it with the item id passed in.
      /// </summary>
      private int itemId = -100;

      /// <summary>
      /// Constructor for the AddViewWizard.
      /// </summary>
      /// <param name="providerName">The name of the provider.</param>
      /// <param name="dataViewHierarchy">Object for accessing the data view information in Server Explorer.</param>
      /// <param name="itemid">The ID of the Node.</param>
      public AddViewWizard(string providerName, DataViewHierarchyAccessor dataViewHierarchy,int itemid) : base(providerName, dataViewHierarchy)
	    {
        // InitializeComponent runs afterwards and sets Name to "AddViewWizard", so only
        // AccessibleName keeps "ViewWizard".
        this.AccessibleName = this.Name="ViewWizard";
        // first step must be set
        this.FirstStepName = "WelcomeStepView";
        InitializeComponent();
        this.itemId = itemid;
      }

      /// <summary>
      /// The keys must match the step names used in NextStep, PreviousStep and GetStep. For
      /// example, ReviewSqlView looks up "ViewName" and goes back to "SelectTables".
      /// </summary>
      void AddViewWizard_LoadSteps(object sender, EventArgs e)
      {
        this.AddStep("WelcomeStepView", new WelcomeStepView());
        this.AddStep("ViewName", new ViewName());
        this.AddStep("SelectTables", new SelectTables());
        this.AddStep("ReviewSqlView", new ReviewSqlView());
      }
  
      protected override void Dispose( bool disposing )
      {
        if ( disposing && (components != null) )
        {
          components.Dispose();
        }
        base.Dispose( disposing );
      }

    #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddViewWizard));
          this.SuspendLayout();
          // 
          // cancel
          // 
          this.cancel.Location = new System.Drawing.Point(30, 8);
          // 
          // back
          // 
          this.back.Location = new System.Drawing.Point(398, 8);
          // 
          // next
          // 
          this.next.Location = new System.Drawing.Point(518, 8);
          // 
          // panelStep
          // 
          this.panelStep.BackColor = System.Drawing.SystemColors.Control;
          // 
          // AddViewWizard
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.BackVisible = true;
          this.CancelVisible = true;
          this.ClientSize = new System.Drawing.Size(637, 518);
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.Name = "AddViewWizard";
          this.NextVisible = true;
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
          this.Text = "Example Provider for ADO.NET Add View Wizard";
          this.LoadSteps += new System.EventHandler(this.AddViewWizard_LoadSteps);
          this.ResumeLayout(false);
      }
      #endregion
    }
}
