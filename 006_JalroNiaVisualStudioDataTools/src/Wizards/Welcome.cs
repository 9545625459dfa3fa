/*
 * The first page of the performance tuning wizard: an exterior-layout page with a title and a
 * welcome message, drawn over the wizard's sidebar image. Next leads to the framework step, and no
 * previous step is set.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using JalroNia.VisualStudio.DataTools.WizardFramework;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	///<summary>
	///Form will be called first in the wizard
	///This will be the landing place for performance tuning wizard
	///</summary>
	internal class Welcome : BaseStep {

		private const string footprint = "$Revision:   1.6  $";

		#region Constructor
			///<summary>
			///Constructor for Welcome Class
			///</summary>
			internal Welcome() {
				Name = "Welcome";
				// Must match the step name that PerformanceTuningWizard registers in LoadSteps.
				NextStep = "PerformaceTuningWizardFramework";
				InitializeComponent();
			}

		#endregion

		#region Event Handlers
			///<summary>
			///Change background image when step is shown
			///</summary>
			protected override void OnShowStep(ShowStepEventArgs e) {
				// The sidebar image is applied each time the step is shown, after the base
				// handling, and stretched to fill the page.
				base.OnShowStep(e);
				BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
				BackgroundImage = Wizard.SideBarImage;
			}

			#endregion Event Handlers
		#region Methods Overridden
			///<summary>
			///Releases the memory used by the Welcome Class
			///</summary>
			protected override void Dispose(bool disposing) {
				if(disposing && components != null) {
					components.Dispose();
				}
				base.Dispose(disposing);
			}
		#endregion
	private System.ComponentModel.IContainer components;
	private Label labelClickNext;
	private Label labelWelcomeMsg;

	///<summary>
	///Designer Controller
	///</summary>
	private void InitializeComponent() {
		this.labelClickNext = new System.Windows.Forms.Label();
		this.labelWelcomeMsg = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// Description
		// 
		this.Description.BackColor = System.Drawing.Color.Transparent;
		this.Description.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
		this.Description.Location = new System.Drawing.Point(257, 37);
		this.Description.Size = new System.Drawing.Size(358, 23);
		this.Description.Text = JalroNia.VisualStudio.DataTools.Resources.PTW_Title;
		// 
		// labelClickNext
		// 
		this.labelClickNext.AccessibleName = "labelClickNext";
		this.labelClickNext.AutoSize = true;
		this.labelClickNext.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
		this.labelClickNext.Location = new System.Drawing.Point(261, 375);
		this.labelClickNext.Name = "labelClickNext";
		this.labelClickNext.Size = new System.Drawing.Size(158, 14);
		this.labelClickNext.TabIndex = 0;
		this.labelClickNext.Text = JalroNia.VisualStudio.DataTools.Resources.WelcomeNext_Text;
		// 
		// labelWelcomeMsg
		// 
		this.labelWelcomeMsg.AccessibleName = "labelWelcomeMsg";
		this.labelWelcomeMsg.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
		this.labelWelcomeMsg.Location = new System.Drawing.Point(261, 95);
		this.labelWelcomeMsg.MaximumSize = new System.Drawing.Size(300, 520);
		this.labelWelcomeMsg.Name = "labelWelcomeMsg";
		this.labelWelcomeMsg.Size = new System.Drawing.Size(300, 156);
		this.labelWelcomeMsg.TabIndex = 2;
		this.labelWelcomeMsg.Text = JalroNia.VisualStudio.DataTools.Resources.PTW_Welcome_Message;
		// 
		// Welcome
		// 
		this.BackColor = System.Drawing.Color.Transparent;
		this.Controls.Add(this.labelWelcomeMsg);
		this.Controls.Add(this.labelClickNext);
		this.PageLayout = JalroNia.VisualStudio.DataTools.WizardFramework.PageLayout.ExteriorPage;
		this.Size = new System.Drawing.Size(637, 412);
		this.Controls.SetChildIndex(this.labelClickNext, 0);
		this.Controls.SetChildIndex(this.labelWelcomeMsg, 0);
		this.Controls.SetChildIndex(this.Description, 0);
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	}
}
