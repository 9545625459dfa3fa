namespace JalroNia.VisualStudio.DataTools.WizardFramework {
	/// <summary>
	/// Specifies the types of pages that can be visited.
	/// </summary>
	internal enum PageLayout {
		/// <summary>
		/// An 'inside' page used when the user wishes to enter configuration information.
		/// </summary>
		InteriorPage,
		/// <summary>
		/// An 'outside' page used when the user is about to start, or cannot be helped
		/// via the navigation buttons.
		/// </summary>
		ExteriorPage,	
		/// <summary>
		/// No page.
		/// </summary>
		None
	}
}
