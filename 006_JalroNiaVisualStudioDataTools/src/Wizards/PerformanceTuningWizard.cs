namespace JalroNia.VisualStudio.DataTools.Wizards {
	#region Using Directives

		using JalroNia.VisualStudio.DataTools.WizardFramework;
		using Microsoft.VisualStudio.Data;
		using System;
		using System.Collections;
		using System.ComponentModel;
		using System.Windows.Forms;

    #endregion

	///<summary>
	///Implements the Performance Tuning Wizard
	///</summary>
	internal class PerformanceTuningWizard : BaseWizard {
		#region Fields

			private const string footprint = "$Revision:   1.5  $";
			private Hashtable connectionStringOptions;
			private IContainer components;

		#endregion

		#region Constructors

			///<summary>
			///Constructor
			///</summary>
			///<param name ="providerName">Name of provider</param>
			///<param name="dataViewHierarchyAccessor">DataViewHierarchyAccessor of the current connection</param>
			internal PerformanceTuningWizard(string providerName, DataViewHierarchyAccessor dataViewHierarchyAccessor) : base(providerName, dataViewHierarchyAccessor) {
				// Must match the name given to the welcome step in
				// PerformanceTuningWizard_LoadSteps, or the wizard has no known step to start on.
				FirstStepName = "Welcome";
				connectionStringOptions = new Hashtable();
				InitializeComponent();
				Text = JalroNia.VisualStudio.DataTools.Resources.Performance_Wizard_Title;
			}

		#endregion

		#region Methods

			///<summary>
			///Method to add the key and value to the collection
			///</summary>
			///<param name="key">key to be added</param>
			///<param name="value">value associated with the key to be added</param>
			internal void AddKey(string key, object value) {
				// Adding a key that already exists replaces its value, so each option is kept once
				// and the last value set wins.
				if (!connectionStringOptions.ContainsKey(key)) {
					connectionStringOptions.Add(key, value);
				} else {
					connectionStringOptions[key] = value;
				}
			}
			///<summary>
			///Method to remove the key and the value associated with it from the collection
			///</summary>
			///<param name="key">key to be removed</param>
			internal void RemoveKey(string key) {
				// Removing a key that is not present does nothing.
				if (connectionStringOptions.ContainsKey(key)) {
					connectionStringOptions.Remove(key);
				}
			}
			///<summary>
			///Method to get the enumerator for the collection
			///</summary>
			internal IDictionaryEnumerator GetEnumerator() {
				// Hashtable has no defined order, so options come back in any order and the built
				// connection string may list them differently from run to run.
				return connectionStringOptions.GetEnumerator();
			}

			internal bool ContainsKey(string key) {
				return connectionStringOptions.ContainsKey(key);
			}

			/// <summary>
			/// Returns null for a key that was never added, because the Hashtable indexer does not
			/// throw on a missing key.
			/// </summary>
			internal object GetValue(string key) {
				return connectionStringOptions[key];
			}

			private void panelStep_Paint(object sender, PaintEventArgs e) {
			}
			///<summary>
			///Dispose method is used to extract the resources used
			///to render the performance tuning wizard
			///</summary>
			///<param name="disposing">true if the resource is still managed else false</param>
			protected override void Dispose(bool disposing) {
				if (disposing && components != null) {
					components.Dispose();
				}

				base.Dispose(disposing);
			}

			///<summary>
			///Set up and initialize the performance tuning wizard.
			///</summary>
			private void InitializeComponent() {
				SuspendLayout();

				wizardTop.Size = new System.Drawing.Size(660, 64);
				cancel.Location = new System.Drawing.Point(6, 8);
				back.Location = new System.Drawing.Point(408, 8);
				next.Location = new System.Drawing.Point(528, 8);
				panelStep.BackColor = System.Drawing.SystemColors.Control;
				panelStep.Size = new System.Drawing.Size(660, 398);

				panelStep.Paint += new PaintEventHandler(panelStep_Paint);
				// 
				// PerformanceTuningWizard
				// 
				AccessibleName = "PerformanceTuningWizard";
				AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				AutoScaleMode = AutoScaleMode.Font;
				AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
				BackVisible = true;
				CancelVisible = true;
				ClientSize = new System.Drawing.Size(665, 504);
				Name = "PerformanceTuningWizard";
				NextVisible = true;
				StartPosition = FormStartPosition.CenterScreen;
				LoadSteps += new System.EventHandler(PerformanceTuningWizard_LoadSteps);
				ResumeLayout(false);
			}

			/// <summary>
			/// These step names are the strings the steps use for NextStep and PreviousStep. A
			/// renamed step, including the spelling "PerformaceTuningWizardFramework", must be
			/// renamed in every step that refers to it.
			/// </summary>
			private void PerformanceTuningWizard_LoadSteps(object sender, System.EventArgs e) {
				AddStep("Welcome", new Welcome());
				AddStep("PerformaceTuningWizardFramework", new PerformaceTuningWizardFramework(ProviderName));
				AddStep("ShowResult", new ShowResult());
			}
		#endregion

	}
}
