// Stand-in for Visual Studio's menu command service (Microsoft.VisualStudio.Shell.OleMenuCommandService):
// the .NET MenuCommandService holds and runs the commands.
using System;
using System.ComponentModel.Design;

namespace Microsoft.VisualStudio.Shell
{
	public class OleMenuCommandService : MenuCommandService
	{
		public OleMenuCommandService(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}
	}
}
