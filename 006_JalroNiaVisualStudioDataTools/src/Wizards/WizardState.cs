namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// The three possible wizard states.
	/// </summary>
	internal enum WizardState {
		/// <summary>
		/// This is the Create Table wizard.
		/// </summary>
		Create,
		/// <summary>
		/// This is the Edit Table wizard
		/// </summary>
		Edit,
		/// <summary>
		/// This is the Open Table wizard
		/// </summary>
		Open 
	}
}
