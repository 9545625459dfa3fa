namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using System;
    using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
    using JalroNia.VisualStudio.DataTools.WizardFramework;
    using Microsoft.VisualStudio.Data;

    /// <summary>
    /// Wizard class for adding, editing or opening a table; it starts
    /// from the WelcomeStep step
    /// </summary>
    internal class AddTableWizard : BaseWizard
    {
        #region Private Member Variables
        private System.ComponentModel.IContainer components;
        private WizardState wizardState;
        /// <summary>
        /// This placeholder is always replaced by the constructor argument.
        /// </summary>
        private int itemId = -100;
        #endregion

        #region Public Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="providerName">Invariant name of the provider</param>
        /// <param name="dataViewHierarchy">Data view hierarchy that is passed from the VS package</param>
        /// <param name="itemid">Item id</param>
        /// <param name="wizState">WizardState mode</param>
        public AddTableWizard(string providerName, DataViewHierarchyAccessor dataViewHierarchy, int itemid, WizardState wizState)
            : base(providerName, dataViewHierarchy)
        {
            this.itemId = itemid;

            this.wizardState = wizState;

            // The same name is used both as the accessible name and as the control name.
            this.AccessibleName = this.Name = "TableWizard";

            // Set the first page
            this.FirstStepName = "WelcomeStep";
            InitializeComponent();

            // Any state other than Create or Edit, which is Open, gets the Open title.
            switch (this.wizardState)
            {
                case WizardState.Create:
                    this.Text = Resources.AddTableWizard_Title;
                    break;

                case WizardState.Edit:
                    this.Text = Resources.EditTableWizard_Title;
                    break;

                default:
                    this.Text = Resources.OpenTableWizard_Title;
                    break;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property for ItemId
        /// </summary>
        internal int ItemId
        {
            get
            {
                return this.itemId;
            }
        }
        #endregion

        #region Dispose method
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
        /// Windows generated code
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(AddTableWizard));
            this.SuspendLayout();
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(30, 8);
            // 
            // back
            // 
            this.back.Location = new System.Drawing.Point(403, 8);
            // 
            // next
            // 
            this.next.Location = new System.Drawing.Point(518, 8);
            // 
            // panelStep
            // 
            this.panelStep.BackColor = System.Drawing.SystemColors.Control;
            this.panelStep.Size = new System.Drawing.Size(637, 434);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackVisible = true;
            this.CancelVisible = true;
            this.ClientSize = new System.Drawing.Size(637, 540);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "AddTableWizard";
            this.NextVisible = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.LoadSteps += new System.EventHandler(this.AddTableWizard_LoadSteps);
            this.ResumeLayout(false);
        }
        #endregion

        #region Events

        /// <summary>
        /// This method is used to load steps into the wizard
        /// </summary>
        /// <param name="sender">Event arguments</param>
        /// <param name="e">Event arguments</param>
        private void AddTableWizard_LoadSteps(object sender, EventArgs e)
        {
            // These step names are the strings that steps use in NextStep, PreviousStep and
            // GetStep, for example "TableName" and "AddUniqueKey". Renaming one here breaks
            // navigation unless every step that refers to it changes too.
            AddStep("WelcomeStep", new WelcomeStep(this.wizardState));
            AddStep("TableName", new TableName(this.wizardState));
            AddStep("AddColumn", new AddColumn(this.wizardState));
            // Each step receives the wizard state, so it can switch between add, edit and
            // read-only behaviour.
            AddStep("AddPrimaryKey", new AddPrimaryKey(this.wizardState));
            AddStep("AddUniqueKey", new AddUniqueKey(this.wizardState));
            AddStep("AddForeignKey", new AddForeignKey(this.wizardState));
            // The two review steps take no wizard state.
            AddStep("ReviewSql", new ReviewSql());
            AddStep("ReviewSqlEdit", new ReviewSqlEdit());
        }
        #endregion
    }
}
