using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    /// <summary>
    /// Class to show wizard welcome page.
    /// </summary>
    internal partial class WelcomeStepView : BaseStep
    {
        #region Constructor
        /// <summary>
        /// Call it always in the constructor
        /// It is used to set the current step 
        /// and related step names.
        /// </summary>
        public WelcomeStepView()
        {
            // Step name should be same as you 
            // have considered in WizardPage.cs file
            this.Name = "WelcomeStepView";
            // Set the next step name
            this.NextStep = "ViewName";
            // Initialize the control
            InitializeComponent();
        }
        #endregion

        #region Overriden Methods
        protected override void OnShowStep(ShowStepEventArgs e)
        {
            // This page has no input, so Next is always enabled when it appears.
            base.OnShowStep(e);
            // Update the banner image
            this.BackgroundImage = this.Wizard.SideBarImage;
            // The page stretches the wizard's side bar image across its background each time it is
            // shown.
            this.BackgroundImageLayout = ImageLayout.Stretch;

            // Enable the Next Button.
            this.Wizard.NextEnabled = true;
        }

        #endregion
    }
}
