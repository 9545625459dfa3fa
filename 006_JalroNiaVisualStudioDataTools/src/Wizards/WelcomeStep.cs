/*
 * Shows the opening page of the table wizard, with texts that depend on the WizardState given to
 * the constructor. OnLoad picks the title and welcome text for Edit, Open or Create. OnShowStep
 * stretches the wizard's sidebar image across the page and turns the Next button on.
 */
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

    /// <summary>
    /// Provides a welcome message for the Wizard.
    /// </summary>
    internal class WelcomeStep : BaseStep
    {

      private System.Windows.Forms.Label labelClickNext;
      private System.Windows.Forms.Label labelWelcomeDescription;      
      private System.ComponentModel.IContainer components;
      /// <summary>
      /// Fixed at construction; OnLoad reads it to choose which resource texts to show.
      /// </summary>
      private WizardState wizState;

      public WelcomeStep(WizardState state)
	    {
        wizState          = state;
        this.Name         = "WelcomeStep";
        // Must match the Name that the TableName step sets, and that step's PreviousStep points
        // back to "WelcomeStep", so renaming either side breaks navigation.
        this.NextStep     = "TableName";
        this.StepTitle    = "WelcomeStep";
        InitializeComponent();
      }

      protected override void Dispose(bool disposing)
      {
        if ( disposing && (components != null) )
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }

      protected override void OnLoad(EventArgs e)
      {
	      base.OnLoad(e);
          switch (wizState)
          {
              case (WizardState.Edit) :
                  this.StepDescription        = Resources.EditTableWizard_Title;
                  labelWelcomeDescription.Text= Resources.EditTableWelcomeStepDescription_Text;
              break;
              case(WizardState.Open):
                  this.StepDescription        = Resources.OpenTableWizard_Title;
                  labelWelcomeDescription.Text= Resources.OpenTableWelcomeStepDescription_Text;
              break;
              case(WizardState.Create):
              // Create and any unlisted state both fall through here, so they get the add-table
              // texts.
              default:
                  this.StepDescription        = Resources.AddTableWizard_Title;
                  // keep default text
                  labelWelcomeDescription.Text=Resources.AddTableWelcome_StepDescription;
              break;
          }
      }

      /// <summary>
      /// Called before the step is going to be displayed.
      /// </summary>
      /// <param name="e">The event arguments corresponding to the event.</param>
      protected override void OnShowStep(ShowStepEventArgs e)
      {
        base.OnShowStep(e);
        this.BackgroundImage = this.Wizard.SideBarImage;
        this.BackgroundImageLayout = ImageLayout.Stretch;
        // Next is set on the shared wizard, and the TableName step turns it off while the name or
        // schema is empty. Without this line, Next could stay disabled when the user comes Back to
        // this page.
        this.Wizard.NextEnabled = true;
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.labelClickNext = new System.Windows.Forms.Label();
          this.labelWelcomeDescription = new System.Windows.Forms.Label();
          this.SuspendLayout();
          // 
          // Description
          // 
          this.Description.BackColor = System.Drawing.Color.Transparent;
          this.Description.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.Description.Location = new System.Drawing.Point(257, 37);
          this.Description.Size = new System.Drawing.Size(320, 36);
          // 
          // labelClickNext
          // 
          this.labelClickNext.AccessibleName = "labelClickNext";
          this.labelClickNext.Anchor = System.Windows.Forms.AnchorStyles.Left;
          this.labelClickNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.labelClickNext.Location = new System.Drawing.Point(261, 408);
          this.labelClickNext.Name = "labelClickNext";
          this.labelClickNext.Size = new System.Drawing.Size(192, 24);
          this.labelClickNext.TabIndex = 1;
          this.labelClickNext.Text = Resources.WelcomeNext_Text;
          // 
          // labelWelcomeDescription
          // 
          this.labelWelcomeDescription.AccessibleName = "labelWelcomeDescription";
          this.labelWelcomeDescription.BackColor = System.Drawing.Color.Transparent;
          this.labelWelcomeDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.labelWelcomeDescription.Location = new System.Drawing.Point(261, 95);
          this.labelWelcomeDescription.Name = "labelWelcomeDescription";
          this.labelWelcomeDescription.Size = new System.Drawing.Size(280, 180);
          this.labelWelcomeDescription.TabIndex = 3;
          this.labelWelcomeDescription.Text = Resources.AddTableWelcome_StepDescription;
          // 
          // WelcomeStep
          // 
          this.AutoScroll = true;
          this.BackColor = System.Drawing.Color.Transparent;
          this.Controls.Add(this.labelWelcomeDescription);
          this.Controls.Add(this.labelClickNext);
          this.PageLayout = JalroNia.VisualStudio.DataTools.WizardFramework.PageLayout.ExteriorPage;
          this.Size = new System.Drawing.Size(600, 400);
          this.StepDescription = Resources.AddTableWelcome_Text;
          this.Controls.SetChildIndex(this.labelClickNext, 0);
          this.Controls.SetChildIndex(this.labelWelcomeDescription, 0);
          this.Controls.SetChildIndex(this.Description, 0);
          this.ResumeLayout(false);
      }
	}
}
