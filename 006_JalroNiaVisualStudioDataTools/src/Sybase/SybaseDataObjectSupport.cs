using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.Sybase
{
	/// <summary>
	/// Information on what objects are supported by Sybase
	/// </summary>
	internal class SybaseDataObjectSupport : DataObjectSupport
	{
        /// <summary>
        /// Create a new instance of the class
        /// </summary>
		public SybaseDataObjectSupport() : base("JalroNia.VisualStudio.DataTools.Sybase.SybaseDataObjectSupport", typeof(SybaseDataObjectSupport).Assembly)
		{
		}
	}
}
