using System;

namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// Delegate created when a new row is added to the keymapcolumns collection
	/// </summary>
	internal delegate void AddKeyMapColumn(object sender, EventArgs e);
} // end of JalroNia.VisualStudio.DataTools.Wizards
