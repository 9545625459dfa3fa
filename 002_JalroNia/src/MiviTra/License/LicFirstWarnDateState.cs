namespace MiviTra.License
{
	/// <summary>
	/// State of obtaining the date of the first warning:
	/// not tried yet, obtained successfully, or failed.
	/// </summary>
    internal enum LicFirstWarnDateState
	{
		/// <summary>
		/// Still unknown (didn't try to get yet).
		/// </summary>
		Unknown,
		/// <summary>
		/// Date was obtained successfully.
		/// </summary>
		Obtained,
		/// <summary>
		/// Failed to obtain the date last time.
		/// </summary>
		Failed
	}
}
