using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalroNia.VisualStudio.DataTools.WizardFramework
{
	/// <summary>
	/// One page of a BaseWizard. A step names the steps before and after it; the wizard shows the
	/// step it is sent to and raises ShowStep each time it does.
	/// </summary>
	internal class BaseStep : UserControl
	{
		private string stepTitle;
		private string stepDescription;
		private PageLayout pageLayout = PageLayout.InteriorPage;

		/// <summary>
		/// The label that shows the step description at the top of the page.
		/// </summary>
		protected internal Label Description;

		/// <summary>
		/// Raised each time the wizard shows this step.
		/// </summary>
		public event ShowStepEventHandler ShowStep;

		public BaseStep()
		{
			this.Description = new Label();
			this.Description.AccessibleName = "Description";
			this.Description.Name = "Description";
			this.Description.Location = new Point(8, 8);
			this.Description.Size = new Size(560, 32);
			this.Controls.Add(this.Description);
		}

		/// <summary>
		/// The wizard that shows this step; set when the step is added to it.
		/// </summary>
		internal BaseWizard Wizard { get; set; }

		/// <summary>
		/// Name of the step shown on Next, or FinishStep for the last step.
		/// </summary>
		internal string NextStep { get; set; }

		/// <summary>
		/// Name of the step shown on Back; none on the first step.
		/// </summary>
		internal string PreviousStep { get; set; }

		/// <summary>
		/// The step name that stands for the end of the wizard.
		/// </summary>
		internal string FinishStep
		{
			get { return Common.Constants.Finished; }
		}

		/// <summary>
		/// True for a step on which the wizard can finish: its Next button finishes.
		/// </summary>
		internal bool IsFinished { get; set; }

		/// <summary>
		/// Title shown in the wizard's top banner.
		/// </summary>
		internal string StepTitle
		{
			get { return this.stepTitle; }
			set
			{
				this.stepTitle = value;
				if (this.Wizard != null && this.Wizard.CurrentStep == this)
				{
					this.Wizard.ShowTitle(this);
				}
			}
		}

		/// <summary>
		/// Description of the step, shown in its Description label.
		/// </summary>
		internal string StepDescription
		{
			get { return this.stepDescription; }
			set
			{
				this.stepDescription = value;
				this.Description.Text = value;
			}
		}

		/// <summary>
		/// Interior pages show the banner; exterior pages (welcome and result) fill the wizard.
		/// </summary>
		internal PageLayout PageLayout
		{
			get { return this.pageLayout; }
			set { this.pageLayout = value; }
		}

		/// <summary>
		/// Called by the wizard when it shows this step.
		/// </summary>
		internal void RaiseShowStep()
		{
			OnShowStep(new ShowStepEventArgs());
		}

		/// <summary>
		/// Called by the wizard when its Next (or Finish) button is clicked.
		/// </summary>
		internal void PerformNext()
		{
			if (this.NextStep == this.FinishStep)
			{
				OnFinish();
			}
			else
			{
				OnNext();
			}
		}

		/// <summary>
		/// Called by the wizard when its Back button is clicked.
		/// </summary>
		internal void PerformBack()
		{
			OnBack();
		}

		protected virtual void OnShowStep(ShowStepEventArgs e)
		{
			if (ShowStep != null)
			{
				ShowStep(this, e);
			}
		}

		/// <summary>
		/// Moves the wizard to NextStep; a step that must check its input first does so before
		/// calling the base.
		/// </summary>
		protected virtual void OnNext()
		{
			this.Wizard.MoveTo(this.NextStep);
		}

		/// <summary>
		/// Moves the wizard to PreviousStep.
		/// </summary>
		protected virtual void OnBack()
		{
			this.Wizard.MoveTo(this.PreviousStep);
		}

		/// <summary>
		/// Ends the wizard with DialogResult.OK; a last step does its work before calling the base.
		/// </summary>
		protected virtual void OnFinish()
		{
			this.Wizard.Finish();
		}
	}
}
