namespace JalroNia.VisualStudio.DataTools.Wizards
{
    partial class WelcomeStepView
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
            this.labelWelcomeView = new System.Windows.Forms.Label();
            this.labelClickNextView = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.BackColor = System.Drawing.Color.Transparent;
            this.Description.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Description.Location = new System.Drawing.Point(257, 37);
            this.Description.Size = new System.Drawing.Size(344, 35);
            this.Description.Text = global::JalroNia.VisualStudio.DataTools.Resources.AddViewWizard_Title;
            // 
            // labelWelcomeView
            // 
            this.labelWelcomeView.AccessibleName = "labelWelcomeView";
            this.labelWelcomeView.Location = new System.Drawing.Point(261, 95);
            this.labelWelcomeView.Name = "labelWelcomeView";
            this.labelWelcomeView.Size = new System.Drawing.Size(231, 180);
            this.labelWelcomeView.TabIndex = 4;
            this.labelWelcomeView.Text = global::JalroNia.VisualStudio.DataTools.Resources.AddViewWelcome_StepDescription;
            // 
            // labelClickNextView
            // 
            this.labelClickNextView.AccessibleName = "labelClickNextView";
            this.labelClickNextView.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelClickNextView.Location = new System.Drawing.Point(267, 392);
            this.labelClickNextView.Name = "labelClickNextView";
            this.labelClickNextView.Size = new System.Drawing.Size(192, 24);
            this.labelClickNextView.TabIndex = 5;
            this.labelClickNextView.Text = global::JalroNia.VisualStudio.DataTools.Resources.WelcomeNext_Text;
            // 
            // WelcomeStepView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.labelClickNextView);
            this.Controls.Add(this.labelWelcomeView);
            this.Name = "WelcomeStepView";
            this.PageLayout = JalroNia.VisualStudio.DataTools.WizardFramework.PageLayout.ExteriorPage;
            this.Size = new System.Drawing.Size(640, 412);
            this.StepDescription = global::JalroNia.VisualStudio.DataTools.Resources.AddViewWizard_Title;
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelWelcomeView, 0);
            this.Controls.SetChildIndex(this.labelClickNextView, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelWelcomeView;
        private System.Windows.Forms.Label labelClickNextView;
    }
}
