using System;

namespace MiviTra.License
{
	/// <summary>
	/// Action to perform when there is CPU violation.
	/// We can either not do anything, issue a warning or raise an error.
	/// </summary>
	/// <remarks>
	/// This is a 3-value enumeration, integer type, semantically equivalent to a Java int. 
	/// </remarks>
	internal enum LicCpuViolationAction
	{
		/// <summary>
		/// Don't do anything.
		/// </summary>
		None,
		/// <summary>
		/// Issue a warning.
		/// </summary>
		Warn,
		/// <summary>
		/// Raise an error.
		/// </summary>
		Error
	}
}
