namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// Discrete states for an object in relation to the database.
	/// </summary>
	internal enum StateOfObject {
		/// <summary>
		/// An object that doesn't exist in the database and has just been added.
		/// </summary>
		New,		
		/// <summary>
		/// An object that will be dropped from the database when created - these are not generally
		/// displayed unless they have already moved from a 'New' (to be created) object to one that
		/// will be dropped.
		/// </summary>
		Drop,
		/// <summary>
		/// An existing object in the database.
		/// </summary>
		Existing,
		/// <summary>
		/// An existing object in the database that has been modified by the end-user.
		/// </summary>
		ExistingAndModified
	}
}
