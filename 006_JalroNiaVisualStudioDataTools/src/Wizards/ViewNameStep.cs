using System;
using System.Data;
using System.Windows.Forms;

using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
    internal partial class ViewName : BaseStep
    {
        #region Class Members
        /// <summary>
        /// Created in OnLoad and handed to SelectTables through ViewDetail. It stays null until
        /// this step has loaded.
        /// </summary>
        private View viewObject;
        #endregion

        #region Properties
        /// <summary>
        /// Get the object that needs to be inserted
        /// in the database by the method 
        /// CreateViewAndAddToDatabaseServer.
        /// </summary>
        internal View ViewDetail
        {
            get
            {
                // Returns the same instance OnNext writes the name and schema into.
                return viewObject;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Call it always in the constructor
        /// It is used to set the current step 
        /// and related step names.
        /// </summary>
        public ViewName()
        {
            // Step name should be same as you 
            // have considered in WizardPage.cs file
            this.Name = "ViewName";
            // Set the next and previous step name
            this.NextStep = "SelectTables";
            // These step names must match the Name values the other steps set in their
            // constructors.
            this.PreviousStep = "WelcomeStepView";
            // Initialize the control
            InitializeComponent();
        }
        #endregion

        #region Overriden Methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Load the label details
            this.StepTitle = Resources.ViewNameStepTitle_Text;

            // Load all view schema names in the combo box
            this.PopulateValues();
            // Initialize the Create View object.
            viewObject = new View();
        }

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            base.OnShowStep(e);
            // Wizard.NextEnabled is set by every step, so it is recomputed here each time this
            // page appears.
            this.EnableDisableNextButton();
        }

        protected override void OnNext()
        {
            // Trimmed the same way as in the enable check, so a whitespace-only name cannot get
            // past Next.
            this.viewObject.ViewName = this.textBoxViewName.Text.Trim();
            // SelectedItem is non-null here only because Next stays disabled until a schema is
            // chosen.
            this.viewObject.ViewSchema = this.comboBoxViewSchema.SelectedItem.ToString();
            base.OnNext();
        }
        #endregion Overriden Methods

        #region Private Members
        /// <summary>
        /// Populates the view schema names in this
        /// wizards page.
        /// </summary>
        private void PopulateValues()
        {
            // Without a connection the combo stays empty. No schema can then be chosen, so Next
            // stays disabled.
            if (this.Wizard != null && this.Wizard.DataViewHierarchyAccessor != null
                && this.Wizard.DataViewHierarchyAccessor.Connection != null)
            {
                DataTable schemaCollection =
                    Utilities.GetSchema(this.Wizard.DataViewHierarchyAccessor);
                for (int i = 0; i < schemaCollection.Rows.Count; i++)
                {
                    DataRow row = schemaCollection.Rows[i];
                    // The schema name is taken from the first column of each row.
                    this.comboBoxViewSchema.Items.Add(row[0].ToString());
                }
            }
        }

        /// <summary>
        /// Method to enable or disable the next button.
        /// </summary>
        private void EnableDisableNextButton()
        {
            string strViewName = this.textBoxViewName.Text.Trim();
            // Enable the next button only if the view schema has been selected and
            // view name is provided.
            if (strViewName.Length != 0 && this.comboBoxViewSchema.SelectedItem != null)
            {
                this.Wizard.NextEnabled = true;
            }
            else
            {
                this.Wizard.NextEnabled = false;
            }
        }
        #endregion Private Members

        #region Control Events
        /// <summary>
        /// Event to perform on change of view schema.
        /// </summary>
        private void comboBoxViewSchema_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enable or disable the next button when the view
            // schema has been changed.
            this.EnableDisableNextButton();
        }

        /// <summary>
        /// Event to perform on change of test box text.
        /// </summary>
        private void textBoxViewName_TextChanged(object sender, EventArgs e)
        {
            // Enable or disable the next button as the user
            // provides the View name.
            this.EnableDisableNextButton();
        }

        #endregion
    }
}
