namespace JalroNia.VisualStudio.DataTools.WizardFramework {
	/// <summary>
	/// Set of events relating to the closing of a wizard page.
	/// </summary>
	internal enum AllowClose {
		/// <summary>
		/// Query the user if they wish to close.
		/// </summary>
		Ask,
		/// <summary>
		/// Query the user if they wish to close if
		/// the dialog is not finishing.
		/// </summary>
		AskIfNotFinish,
		/// <summary>
		/// Always allow the wizard to close.
		/// </summary>
		AlwaysAllow
	}
}
