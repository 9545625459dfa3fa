// Stand-in for Visual Studio's data-designer type DataConnectionOpenCanceledException.
using System;

namespace Microsoft.VisualStudio.Data
{
	public class DataConnectionOpenCanceledException : Exception
	{
	}
}
