using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;
using JalroNia.VisualStudio.DataTools.Wizards;

namespace JalroNia.VisualStudio.DataTools.WizardFramework
{
	/// <summary>
	/// A wizard form: a banner (wizardTop) over the current step (panelStep) over the Cancel, Back
	/// and Next buttons. The derived wizard adds its steps in its LoadSteps handler and names the
	/// first one; each step names the steps before and after it.
	/// </summary>
	internal class BaseWizard : Form
	{
		private readonly Dictionary<string, BaseStep> steps = new Dictionary<string, BaseStep>();
		private readonly Label labelTitle;
		private readonly Panel panelButtons;

		protected Button back;
		protected Button next;
		protected Button cancel;
		protected Panel panelStep;
		protected Panel wizardTop;

		/// <summary>
		/// Raised once, when the wizard loads, so the derived wizard can add its steps.
		/// </summary>
		public event EventHandler LoadSteps;

		internal BaseWizard(string providerName, DataViewHierarchyAccessor dataViewHierarchyAccessor)
		{
			this.ProviderName = providerName;
			this.DataViewHierarchyAccessor = dataViewHierarchyAccessor;
			this.SideBarImage = LoadImage(Constants.BackgroundImageFullPath);

			this.wizardTop = new Panel();
			this.labelTitle = new Label();
			this.panelStep = new Panel();
			this.panelButtons = new Panel();
			this.back = new Button();
			this.next = new Button();
			this.cancel = new Button();
			this.SuspendLayout();

			PictureBox logo = new PictureBox();
			logo.Dock = DockStyle.Right;
			logo.SizeMode = PictureBoxSizeMode.Zoom;
			logo.Image = LoadImage(Constants.LogoFullPath);
			this.labelTitle.Dock = DockStyle.Fill;
			this.labelTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.labelTitle.Padding = new Padding(12, 12, 0, 0);
			this.wizardTop.AccessibleName = this.wizardTop.Name = "wizardTop";
			this.wizardTop.BackColor = SystemColors.Window;
			this.wizardTop.Dock = DockStyle.Top;
			this.wizardTop.Height = 64;
			this.wizardTop.Controls.Add(this.labelTitle);
			this.wizardTop.Controls.Add(logo);

			this.panelStep.AccessibleName = this.panelStep.Name = "panelStep";
			this.panelStep.Dock = DockStyle.Fill;

			this.back.AccessibleName = this.back.Name = "back";
			this.back.Text = Resources.Back_Text;
			this.back.Size = new Size(100, 23);
			this.back.Click += new EventHandler(this.back_Click);
			this.next.AccessibleName = this.next.Name = "next";
			this.next.Text = Resources.Next_Text;
			this.next.Size = new Size(100, 23);
			this.next.Click += new EventHandler(this.next_Click);
			this.cancel.AccessibleName = this.cancel.Name = "cancel";
			this.cancel.Text = Resources.Cancel_Text;
			this.cancel.Size = new Size(100, 23);
			this.cancel.DialogResult = DialogResult.Cancel;
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Height = 42;
			this.panelButtons.Controls.Add(this.cancel);
			this.panelButtons.Controls.Add(this.back);
			this.panelButtons.Controls.Add(this.next);

			this.Controls.Add(this.panelStep);
			this.Controls.Add(this.wizardTop);
			this.Controls.Add(this.panelButtons);
			this.AcceptButton = this.next;
			this.CancelButton = this.cancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The product name of the connection ("DB2", "Oracle", "Microsoft SQL Server", ...); null
		/// when the wizard is opened without a connection.
		/// </summary>
		internal string ProviderName { get; set; }

		internal DataViewHierarchyAccessor DataViewHierarchyAccessor { get; private set; }

		internal ProviderType DataProviderType
		{
			get { return Utilities.GetProviderType(this.ProviderName); }
		}

		/// <summary>
		/// The image that exterior pages show as their background.
		/// </summary>
		internal Image SideBarImage { get; set; }

		/// <summary>
		/// Name of the step shown when the wizard opens.
		/// </summary>
		internal string FirstStepName { get; set; }

		internal BaseStep CurrentStep { get; private set; }

		internal bool BackVisible
		{
			get { return this.back.Visible; }
			set { this.back.Visible = value; }
		}

		internal bool NextVisible
		{
			get { return this.next.Visible; }
			set { this.next.Visible = value; }
		}

		internal bool CancelVisible
		{
			get { return this.cancel.Visible; }
			set { this.cancel.Visible = value; }
		}

		internal bool BackEnabled
		{
			get { return this.back.Enabled; }
			set { this.back.Enabled = value; }
		}

		internal bool NextEnabled
		{
			get { return this.next.Enabled; }
			set { this.next.Enabled = value; }
		}

		internal void AddStep(string stepName, BaseStep step)
		{
			if (String.IsNullOrEmpty(stepName) || step == null)
			{
				throw new ArgumentException(Resources.NullOrEmptyStep);
			}
			step.Wizard = this;
			this.steps[stepName] = step;
		}

		internal BaseStep GetStep(string stepName)
		{
			BaseStep step;
			return stepName != null && this.steps.TryGetValue(stepName, out step) ? step : null;
		}

		/// <summary>
		/// Shows the named step: interior pages under the banner, exterior pages without it.
		/// </summary>
		internal void MoveTo(string stepName)
		{
			BaseStep step = GetStep(stepName);
			if (step == null)
			{
				throw new ArgumentException(Resources.StepNameAbsent, "stepName");
			}
			this.panelStep.SuspendLayout();
			this.panelStep.Controls.Clear();
			step.Dock = DockStyle.Fill;
			this.panelStep.Controls.Add(step);
			this.panelStep.ResumeLayout();
			this.CurrentStep = step;
			this.wizardTop.Visible = step.PageLayout != PageLayout.ExteriorPage;
			ShowTitle(step);
			this.BackEnabled = step.PreviousStep != null;
			this.NextEnabled = true;
			step.RaiseShowStep();
			this.next.Text = step.IsFinished || step.NextStep == step.FinishStep ? Resources.Finish_Text : Resources.Next_Text;
		}

		internal void ShowTitle(BaseStep step)
		{
			this.labelTitle.Text = step.StepTitle;
		}

		/// <summary>
		/// Closes the wizard with DialogResult.OK.
		/// </summary>
		internal void Finish()
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (LoadSteps != null)
			{
				LoadSteps(this, EventArgs.Empty);
			}
			if (String.IsNullOrEmpty(this.FirstStepName))
			{
				throw new InvalidOperationException(Resources.EmptyFirstStepName);
			}
			MoveTo(this.FirstStepName);
		}

		private void next_Click(object sender, EventArgs e)
		{
			this.CurrentStep.PerformNext();
		}

		private void back_Click(object sender, EventArgs e)
		{
			this.CurrentStep.PerformBack();
		}

		/// <summary>
		/// An image embedded in this assembly.
		/// </summary>
		private static Image LoadImage(string resourceName)
		{
			return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));
		}
	}
}
