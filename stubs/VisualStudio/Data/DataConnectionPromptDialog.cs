// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataConnectionPromptDialog:
// the host sets ConnectionSupport and shows the dialog; the dialog writes the edited string back.
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Data
{
	public class DataConnectionPromptDialog : Form
	{
		public DataConnectionSupport ConnectionSupport { get; set; }
	}
}
