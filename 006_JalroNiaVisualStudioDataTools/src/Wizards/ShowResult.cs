/*
 * The final step of the performance tuning wizard: when shown, it reads the options gathered in
 * the owning PerformanceTuningWizard, builds a "key=value;" connection string from them, and lists
 * the batch size and encryption changes separately under it. On Finish, the checked option decides
 * what happens: the quoted string is copied to the clipboard, the connection is reconfigured, or a
 * new solution is created from a project template with the string passed through
 * IWizardImplementation. The connectionString builder is the state shared by ShowResult_ShowStep
 * and OnFinish, so the step must have been shown before Finish uses it.
 */
namespace JalroNia.VisualStudio.DataTools.Wizards
{
	#region Using Directives

		using System;
		using System.Collections;
		using JalroNia.VisualStudio.DataTools.WizardFramework;
		using EnvDTE;
		using EnvDTE80;
		using System.Windows.Forms;
		using System.IO;
		using JalroNia.VisualStudio.DataTools.Common;
		using Microsoft.VisualStudio.Data;
		using System.Text;
		using System.ComponentModel;

  #endregion

	///<summary>
	///Show the status of the test connection
	///</summary>
	internal class ShowResult : BaseStep {

		private const string footprint = "$Revision:   1.12  $";
		/// <summary>
		/// Rebuilt on every ShowStep and read by each of the three Finish branches.
		/// </summary>
		private StringBuilder connectionString;

	///<summary>
	///Constructor for ShowResult class
	///</summary>
	internal ShowResult() {

		Name = "ShowResult";
		AccessibleName = "ShowResult";
		// Back returns to the framework step, which matches the step name added by the wizard's
		// LoadSteps.
		PreviousStep = "PerformaceTuningWizardFramework";
		InitializeComponent();
		connectionString = new StringBuilder();
	}

	///<summary>
	///Invoked when the user clicks the finish button in the wizard
	///Based on the selected option the connection string is copied,
	///the connection is reconfigured or a new project is created.
	///</summary>
	protected override void OnFinish() {
		// The three radio buttons in groupBoxOptions pick exactly one branch; copying to the
		// clipboard is the default, because radioButtonCopyConnStr starts checked.
		if (radioButtonNewProject.Checked) {
			DTE2 applicationObject = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE)) as DTE2;

			String language;
			// The template name is looked up by the wizard's provider type and is replaced by the
			// generic template when radioButtonGeneric is checked.
			string providerName = JalroNia.VisualStudio.DataTools.Common.Constants.TalraRaProjectTemplateName[(int)Wizard.DataProviderType];
			IWizardImplementation.Concatenate = " + GeneratedPerfWizardOptions";
			// With options "Pooling=true;", ConnectionString becomes GeneratedPerfWizardOptions =
			// "Pooling=true;" and the C# branch then adds a trailing ";".
			IWizardImplementation.ConnectionString = "GeneratedPerfWizardOptions = \"";
			IWizardImplementation.ConnectionString +=
				connectionString.ToString() + "\"";

			if (radioButtonGeneric.Checked) {
				providerName = "Progress TalraRa Generic Provider Project.zip";
			}

			if (radioButtonVisualBasic.Checked) {
				language = "VisualBasic";
				IWizardImplementation.GeneratedPerfWizardOptions = "Dim GeneratedPerfWizardOptions As String";
			} else {
				language = "CSharp";
				IWizardImplementation.GeneratedPerfWizardOptions = "String GeneratedPerfWizardOptions;";
				IWizardImplementation.ConnectionString += ";";
			}

			try {
				// For "C:\Projects\MyApp" the name is "MyApp"; a path ending in a separator gives
				// an empty name, which is reported through the catch below.
				string fileName = Path.GetFileName(textBoxProjectLocation.Text);

				if (String.IsNullOrEmpty(fileName)) {
					throw new System.ApplicationException(JalroNia.VisualStudio.DataTools.Resources.File_Name_Empty);
				}

				string fullPath = Path.GetFullPath(textBoxProjectLocation.Text);

				string projectTemplateName = ((Solution2)applicationObject.Solution).GetProjectTemplate(providerName, language);

				applicationObject.Solution.Create(fullPath, fileName);

				applicationObject.Solution.AddFromTemplate(projectTemplateName, fullPath, fileName, false);
				// For the example above, the solution is saved as "C:\Projects\MyApp\MyApp".
				applicationObject.Solution.SaveAs(fullPath + Path.DirectorySeparatorChar + fileName);
				base.OnFinish();
			} catch (Exception exc) {
				// base.OnFinish is skipped on failure, and the half-built solution is closed.
				showExceptionMessage(ref applicationObject, exc.Message);
			} finally {
				// These are reset whether or not creation succeeded, so their values do not carry
				// into a later run.
				IWizardImplementation.ConnectionString = String.Empty;
				IWizardImplementation.GeneratedPerfWizardOptions = String.Empty;
				IWizardImplementation.Concatenate = String.Empty;
			}
		} else if (radioButtonReconfigConn.Checked) {
			if (Wizard.DataViewHierarchyAccessor == null) {
				// From Tools menu

				Guid providerGuid = new Guid(JalroNia.VisualStudio.DataTools.Common.Constants.ProiverGuid[(int)Wizard.DataProviderType]);
				DataExplorerConnectionManager dataExplorerConnectionManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DataExplorerConnectionManager)) as DataExplorerConnectionManager;

				// The count of existing connections makes the name, for example "My Connection3"
				// when three exist.
				string connectionName = "My Connection" + dataExplorerConnectionManager.Count;
				Guid ConnectToDatabaseCmdId = new Guid("{501822E1-B5AF-11d0-B4DC-00A0C91506EF}");
				DataExplorerConnection addedConection = dataExplorerConnectionManager.AddConnection(connectionName,
					providerGuid, connectionString.ToString(), false);
				dataExplorerConnectionManager.SelectConnection(addedConection);
				addedConection.Hierarchy.ExecCommand((uint)Microsoft.VisualStudio.VSConstants.VSITEMID.Selection, ref ConnectToDatabaseCmdId,
							12325u,
							(uint)Microsoft.VisualStudio.Shell.Interop.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT,
							IntPtr.Zero,
							IntPtr.Zero);
			} else {
				// From Server Explorer
				Wizard.DataViewHierarchyAccessor.Connection.Close();
				DataConnection dataConnection = Wizard.DataViewHierarchyAccessor.Connection;
				// Appends the generated options after a ";" to the existing display string; the
				// connection was closed just above, before the change.
				dataConnection.DisplayConnectionString = dataConnection.DisplayConnectionString + ";" + Convert.ToString(connectionString);
				Microsoft.VisualStudio.Shell.Interop.IVsUIHierarchy vsUIHircy = Wizard.DataViewHierarchyAccessor.Hierarchy;
				Guid std97Cmds = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
				vsUIHircy.ExecCommand((uint)Microsoft.VisualStudio.VSConstants.VSITEMID.Selection, ref std97Cmds,
							(uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Properties,
							(uint)Microsoft.VisualStudio.Shell.Interop.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT,
							IntPtr.Zero,
							IntPtr.Zero);
				// A user cancelling the reopen is ignored, so Finish still completes.
				try {
					Wizard.DataViewHierarchyAccessor.Connection.Open();
				} catch (DataConnectionOpenCanceledException) {}
			}

			base.OnFinish();
		} else {
			// Wraps the string in double quotes, ready to paste as a literal.
			Clipboard.SetText("\u0022" + connectionString.ToString() + "\u0022");
			base.OnFinish();
		}
	}

	/// <summary>
	/// Shows a modal error owned by the wizard, then closes the solution without saving it.
	/// </summary>
	private void showExceptionMessage(ref DTE2 applicationObject, string message) {
		MessageBox.Show(Wizard, message, JalroNia.VisualStudio.DataTools.Resources.Error_title,
		MessageBoxButtons.OK, MessageBoxIcon.Error);
		applicationObject.Solution.Close(false);
	}

	///<summary>
	///Invoked when the wizard recalls the show step of this class
	///All availables options under "Modified Connection string options" are displayed.
	///</summary>
	private void ShowResult_ShowStep(object sender, ShowStepEventArgs e) {
		// Starting with a newline puts the modification messages on a new line below the
		// connection string in the label.
		StringBuilder modifications = new System.Text.StringBuilder(Environment.NewLine);

		IDictionaryEnumerator enumerator = ((PerformanceTuningWizard)Wizard).GetEnumerator();

		if (((PerformanceTuningWizard)Wizard).ContainsKey("UpdateBatchSize")) {
			modifications.AppendFormat(Environment.NewLine);
			modifications.AppendFormat("{0} {1} to {2}.", JalroNia.VisualStudio.DataTools.Resources.ShowResult_DataAdapterMessage, JalroNia.VisualStudio.DataTools.Common.Constants.DataAdapterName[(int)Wizard.DataProviderType], ((PerformanceTuningWizard)Wizard).GetValue("UpdateBatchSize"));
		}

		// The cast expects the wizard to hold a bool under the "Encryption" key.
		if ((bool)((PerformanceTuningWizard)Wizard).GetValue("Encryption")) {
			modifications.AppendFormat(Environment.NewLine);
			modifications.AppendFormat(JalroNia.VisualStudio.DataTools.Resources.ShowResult_EncryptionMessage);
		}

		// Cleared first, so that returning to this step does not append the options a second time.
		connectionString.Remove(0, connectionString.Length);
		while (enumerator.MoveNext()) {
			// These two keys are reported in the modification text instead, so they stay out of
			// the string; for example, "Max Pool Size" with 100 adds "Max Pool Size=100;", in
			// Hashtable order.
			if (enumerator.Key.ToString() != "UpdateBatchSize" && enumerator.Key.ToString() != "Encryption") {
				connectionString.AppendFormat("{0}={1};", enumerator.Key.ToString(), enumerator.Value.ToString());
			}
		}

		labelConnectionString.Text = connectionString.ToString() + modifications.ToString();

		// The wording depends on the source: a hierarchy accessor means the wizard was opened from
		// Server Explorer, and its absence means the Tools menu.
		if (Wizard.DataViewHierarchyAccessor != null) {
			radioButtonReconfigConn.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_Option2TextFromServerExplorer;
		} else {
			radioButtonReconfigConn.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_Option2TextFromToolsMenu;
		}
	}

	///<summary>
	///Invoked when the user changes the status of radiobutton3
	///</summary>
	private void radioButtonOption3_CheckedChanged(object sender, EventArgs e) {
		// The project location and template choices only matter for the new-project option.
		if (radioButtonNewProject.Checked) {
			groupBoxLanguage.Enabled = true;
		} else {
			groupBoxLanguage.Enabled = false;
		}
	}

	///<summary>
	///Invoked when the user clicks the Browse button in the wizard.
	///The browse will go to the last known valid directory
	///</summary>
	private void buttonBrowse_Click(object sender, EventArgs e) {
		try {
			if (!String.IsNullOrEmpty(textBoxProjectLocation.Text)) {
				dialogSaveFile.InitialDirectory = System.IO.Path.GetFullPath(textBoxProjectLocation.Text);
				dialogSaveFile.FileName = Path.GetFileName(textBoxProjectLocation.Text);
			}
		} catch (System.ArgumentException) {
			// The user has typed an invalid directory name, but this is ok because we
			// use the stored "last known good" directory here.
		}
		// On OK, the chosen path replaces the text box contents; when the dialog is cancelled, the
		// existing text is kept.
		if (dialogSaveFile.ShowDialog() == DialogResult.OK) {
			textBoxProjectLocation.Text = dialogSaveFile.FileName;
		}
	}
	private IContainer components;
	private GroupBox groupBoxOptions;
	private RadioButton radioButtonReconfigConn;
	private RadioButton radioButtonNewProject;
	private TextBox textBoxResult;
	private GroupBox groupBoxConnString;
	private RadioButton radioButtonCopyConnStr;
	private Label labelConnectionString;
	private GroupBox groupBoxLanguage;
	private RadioButton radioButtonCSharp;
	private RadioButton radioButtonVisualBasic;
	private TextBox textBoxProjectLocation;
	private Label labelProjectPath;
	private Label labelProjectType;
	private Button buttonBrowse;
	private SaveFileDialog dialogSaveFile;
	/// <summary>
	/// Checked by default, so the generic template is used unless the provider-specific one is
	/// chosen.
	/// </summary>
	private RadioButton radioButtonGeneric;
	private RadioButton radioButtonProviderSpecific;
	private Panel panel1;

	///<summary>
	///Release the memory used up by the show result class
	///</summary>
	///<param name="disposing">true if the resource managed false if its freed</param>
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#region Component Designer generated code

	///<summary>
	///Designer Controller for Show Result Class
	///</summary>
	private void InitializeComponent() {
			groupBoxOptions = new GroupBox();
			groupBoxLanguage = new GroupBox();
			panel1 = new Panel();
			radioButtonCSharp = new RadioButton();
			radioButtonVisualBasic = new RadioButton();
			radioButtonGeneric = new RadioButton();
			radioButtonProviderSpecific = new RadioButton();
			buttonBrowse = new Button();
			textBoxProjectLocation = new TextBox();
			labelProjectPath = new Label();
			labelProjectType = new Label();
			radioButtonCopyConnStr = new RadioButton();
			radioButtonReconfigConn = new RadioButton();
			radioButtonNewProject = new RadioButton();
			textBoxResult = new TextBox();
			groupBoxConnString = new GroupBox();
			labelConnectionString = new Label();
			dialogSaveFile = new SaveFileDialog();
			groupBoxOptions.SuspendLayout();
			groupBoxLanguage.SuspendLayout();
			panel1.SuspendLayout();
			groupBoxConnString.SuspendLayout();
			SuspendLayout();
			// 
			// Description
			// 
			Description.Size = new System.Drawing.Size(604, 72);
			Description.Text = "Result";
			// 
			// groupBoxOptions
			// 
			groupBoxOptions.AccessibleName = "groupBoxOptions";
			groupBoxOptions.BackColor = System.Drawing.SystemColors.Control;
			groupBoxOptions.Controls.Add(groupBoxLanguage);
			groupBoxOptions.Controls.Add(radioButtonCopyConnStr);
			groupBoxOptions.Controls.Add(radioButtonReconfigConn);
			groupBoxOptions.Controls.Add(radioButtonNewProject);
			groupBoxOptions.FlatStyle = FlatStyle.System;
			groupBoxOptions.ForeColor = System.Drawing.SystemColors.ControlText;
			groupBoxOptions.Location = new System.Drawing.Point(44, 34);
			groupBoxOptions.Name = "groupBoxOptions";
			groupBoxOptions.Size = new System.Drawing.Size(573, 232);
			groupBoxOptions.TabIndex = 34;
			groupBoxOptions.TabStop = false;
			// 
			// groupBoxLanguage
			// 
			groupBoxLanguage.AccessibleName = "groupBoxLanguage";
			groupBoxLanguage.Controls.Add(panel1);
			groupBoxLanguage.Controls.Add(radioButtonGeneric);
			groupBoxLanguage.Controls.Add(radioButtonProviderSpecific);
			groupBoxLanguage.Controls.Add(buttonBrowse);
			groupBoxLanguage.Controls.Add(textBoxProjectLocation);
			groupBoxLanguage.Controls.Add(labelProjectPath);
			groupBoxLanguage.Controls.Add(labelProjectType);
			groupBoxLanguage.Enabled = false;
			groupBoxLanguage.FlatStyle = FlatStyle.System;
			groupBoxLanguage.Location = new System.Drawing.Point(25, 77);
			groupBoxLanguage.Name = "groupBoxLanguage";
			groupBoxLanguage.Size = new System.Drawing.Size(457, 142);
			groupBoxLanguage.TabIndex = 6;
			groupBoxLanguage.TabStop = false;
			// 
			// panel1
			// 
			panel1.Controls.Add(radioButtonCSharp);
			panel1.Controls.Add(radioButtonVisualBasic);
			panel1.Location = new System.Drawing.Point(102, 91);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(221, 45);
			panel1.TabIndex = 37;
			// 
			// radioButtonCSharp
			// 
			radioButtonCSharp.AccessibleName = "radioButtonCSharp";
			radioButtonCSharp.AutoSize = true;
			radioButtonCSharp.Checked = true;
			radioButtonCSharp.Location = new System.Drawing.Point(14, 1);
			radioButtonCSharp.Name = "radioButtonCSharp";
			radioButtonCSharp.Size = new System.Drawing.Size(39, 17);
			radioButtonCSharp.TabIndex = 8;
			radioButtonCSharp.TabStop = true;
			radioButtonCSharp.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_radioButtonCSharp_Text;
			radioButtonCSharp.UseVisualStyleBackColor = true;
			// 
			// radioButtonVisualBasic
			// 
			radioButtonVisualBasic.AccessibleName = "radioButtonVisualBasic";
			radioButtonVisualBasic.AutoSize = true;
			radioButtonVisualBasic.Location = new System.Drawing.Point(14, 23);
			radioButtonVisualBasic.Name = "radioButtonVisualBasic";
			radioButtonVisualBasic.Size = new System.Drawing.Size(82, 17);
			radioButtonVisualBasic.TabIndex = 9;
			radioButtonVisualBasic.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_radioButtonVisualBasic_Text;
			radioButtonVisualBasic.UseVisualStyleBackColor = true;
			// 
			// radioButtonGeneric
			// 
			radioButtonGeneric.AutoSize = true;
			radioButtonGeneric.Checked = true;
			radioButtonGeneric.Location = new System.Drawing.Point(14, 35);
			radioButtonGeneric.Name = "radioButtonGeneric";
			radioButtonGeneric.Size = new System.Drawing.Size(276, 17);
			radioButtonGeneric.TabIndex = 5;
			radioButtonGeneric.TabStop = true;
			radioButtonGeneric.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_radioButtonGeneric_Text;
			radioButtonGeneric.UseVisualStyleBackColor = true;
			// 
			// radioButtonProviderSpecific
			// 
			radioButtonProviderSpecific.AutoSize = true;
			radioButtonProviderSpecific.Location = new System.Drawing.Point(14, 13);
			radioButtonProviderSpecific.Name = "radioButtonProviderSpecific";
			radioButtonProviderSpecific.Size = new System.Drawing.Size(250, 17);
			radioButtonProviderSpecific.TabIndex = 4;
			radioButtonProviderSpecific.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_radioButtonProviderSpecific_Text;
			radioButtonProviderSpecific.UseVisualStyleBackColor = true;
			// 
			// buttonBrowse
			// 
			buttonBrowse.AccessibleName = "buttonBrowse";
			buttonBrowse.Location = new System.Drawing.Point(336, 63);
			buttonBrowse.Name = "buttonBrowse";
			buttonBrowse.Size = new System.Drawing.Size(75, 23);
			buttonBrowse.TabIndex = 7;
			buttonBrowse.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_buttonBrowse_Text;
			buttonBrowse.UseVisualStyleBackColor = true;
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			// 
			// textBoxProjectLocation
			// 
			textBoxProjectLocation.AccessibleName = "textBoxProjectLocation";
			textBoxProjectLocation.Location = new System.Drawing.Point(102, 63);
			textBoxProjectLocation.Name = "textBoxProjectLocation";
			textBoxProjectLocation.Size = new System.Drawing.Size(221, 20);
			textBoxProjectLocation.TabIndex = 6;
			// 
			// labelProjectPath
			// 
			labelProjectPath.AccessibleName = "labelProjectPath";
			labelProjectPath.AutoSize = true;
			labelProjectPath.Location = new System.Drawing.Point(11, 63);
			labelProjectPath.Name = "labelProjectPath";
			labelProjectPath.Size = new System.Drawing.Size(84, 13);
			labelProjectPath.TabIndex = 37;
			labelProjectPath.Text = "Project &Location";
			// 
			// labelProjectType
			// 
			labelProjectType.AccessibleName = "labelProjectType";
			labelProjectType.AutoSize = true;
			labelProjectType.Location = new System.Drawing.Point(11, 91);
			labelProjectType.Name = "labelProjectType";
			labelProjectType.Size = new System.Drawing.Size(67, 13);
			labelProjectType.TabIndex = 6;
			labelProjectType.Text = "Project Type";
			// 
			// radioButtonCopyConnStr
			// 
			radioButtonCopyConnStr.AccessibleName = "radioButtonCopyConnStr";
			radioButtonCopyConnStr.AutoSize = true;
			radioButtonCopyConnStr.Checked = true;
			radioButtonCopyConnStr.Location = new System.Drawing.Point(11, 12);
			radioButtonCopyConnStr.Name = "radioButtonCopyConnStr";
			radioButtonCopyConnStr.Size = new System.Drawing.Size(209, 17);
			radioButtonCopyConnStr.TabIndex = 1;
			radioButtonCopyConnStr.TabStop = true;
			radioButtonCopyConnStr.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_Option1Text;
			radioButtonCopyConnStr.UseVisualStyleBackColor = true;
			// 
			// radioButtonReconfigConn
			// 
			radioButtonReconfigConn.AccessibleName = "radioButtonReconfigConn";
			radioButtonReconfigConn.AutoSize = true;
			radioButtonReconfigConn.Location = new System.Drawing.Point(11, 34);
			radioButtonReconfigConn.Name = "radioButtonReconfigConn";
			radioButtonReconfigConn.Size = new System.Drawing.Size(504, 17);
			radioButtonReconfigConn.TabIndex = 2;
			radioButtonReconfigConn.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_Option2TextFromServerExplorer;
			radioButtonReconfigConn.UseVisualStyleBackColor = true;
			// 
			// radioButtonNewProject
			// 
			radioButtonNewProject.AccessibleName = "radioButtonNewProject";
			radioButtonNewProject.AutoSize = true;
			radioButtonNewProject.Location = new System.Drawing.Point(11, 56);
			radioButtonNewProject.Name = "radioButtonNewProject";
			radioButtonNewProject.Size = new System.Drawing.Size(372, 17);
			radioButtonNewProject.TabIndex = 3;
			radioButtonNewProject.Text = JalroNia.VisualStudio.DataTools.Resources.Show_Result_Option3Text;
			radioButtonNewProject.UseVisualStyleBackColor = true;
			radioButtonNewProject.CheckedChanged += new EventHandler(radioButtonOption3_CheckedChanged);
			// 
			// textBoxResult
			// 
			textBoxResult.AccessibleName = "textBoxResult";
			textBoxResult.BackColor = System.Drawing.SystemColors.Control;
			textBoxResult.BorderStyle = BorderStyle.None;
			textBoxResult.Location = new System.Drawing.Point(44, 4);
			textBoxResult.Multiline = true;
			textBoxResult.Name = "textBoxResult";
			textBoxResult.Size = new System.Drawing.Size(573, 28);
			textBoxResult.TabIndex = 33;
			textBoxResult.TabStop = false;
			textBoxResult.Text = "The Performance Tuning Wizard has generated the optimal connection configuration based on your answers. Choose from the following options to apply the new connection string options.";
			// 
			// groupBoxConnString
			// 
			groupBoxConnString.AccessibleName = "groupBoxConnString";
			groupBoxConnString.AutoSize = true;
			groupBoxConnString.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			groupBoxConnString.BackColor = System.Drawing.SystemColors.Control;
			groupBoxConnString.Controls.Add(labelConnectionString);
			groupBoxConnString.Location = new System.Drawing.Point(44, 274);
			groupBoxConnString.Name = "groupBoxConnString";
			groupBoxConnString.Size = new System.Drawing.Size(573, 32);
			groupBoxConnString.TabIndex = 36;
			groupBoxConnString.TabStop = false;
			groupBoxConnString.Text = "Connection String";
			// 
			// labelConnectionString
			// 
			labelConnectionString.AccessibleName = "labelConnectionString";
			labelConnectionString.AutoSize = true;
			labelConnectionString.Dock = DockStyle.Fill;
			labelConnectionString.ImageKey = "(none)";
			labelConnectionString.Location = new System.Drawing.Point(3, 16);
			labelConnectionString.MaximumSize = new System.Drawing.Size(567, 300);
			labelConnectionString.MinimumSize = new System.Drawing.Size(567, 10);
			labelConnectionString.Name = "labelConnectionString";
			labelConnectionString.Size = new System.Drawing.Size(567, 13);
			labelConnectionString.TabIndex = 36;
			labelConnectionString.Text = "This is where the connection string goes";
			// 
			// dialogSaveFile
			// 
			dialogSaveFile.CheckPathExists = false;
			dialogSaveFile.RestoreDirectory = true;
			dialogSaveFile.Title = JalroNia.VisualStudio.DataTools.Resources.Show_Result_labelProjectPath_Text;
			// 
			// ShowResult
			// 
			Controls.Add(groupBoxConnString);
			Controls.Add(textBoxResult);
			Controls.Add(groupBoxOptions);
			IsFinished = true;
			Name = "ShowResult";
			NextStep = FinishStep;
			Size = new System.Drawing.Size(620, 340);
			StepDescription = "Result";
			StepTitle = JalroNia.VisualStudio.DataTools.Resources.Performance_Wizard_Title;
			ShowStep += new ShowStepEventHandler(ShowResult_ShowStep);
			Controls.SetChildIndex(groupBoxOptions, 0);
			Controls.SetChildIndex(textBoxResult, 0);
			Controls.SetChildIndex(Description, 0);
			Controls.SetChildIndex(groupBoxConnString, 0);
			groupBoxOptions.ResumeLayout(false);
			groupBoxOptions.PerformLayout();
			groupBoxLanguage.ResumeLayout(false);
			groupBoxLanguage.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			groupBoxConnString.ResumeLayout(false);
			groupBoxConnString.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion
	}
}
