// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataConnectionUIControl:
// the host (the Add Connection dialog) sets ConnectionProperties and calls LoadProperties.
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Data
{
	public class DataConnectionUIControl : UserControl
	{
		public DataConnectionProperties ConnectionProperties { get; set; }

		public virtual void LoadProperties()
		{
		}
	}
}
