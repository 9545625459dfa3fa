namespace JalroNia.VisualStudio.DataTools.WizardFramework {
	/// <summary>
	/// Arguments of the ShowStep event, raised each time the wizard shows a step.
	/// </summary>
	internal class ShowStepEventArgs : System.EventArgs {
	}

	/// <summary>
	/// Handler for an event fired when the wizard framework
	/// shows a new WizardFrame (option page in VS speak)
	/// </summary>
	internal delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);

} // end of JalroNia.VisualStudio.DataTools.WizardFramework
