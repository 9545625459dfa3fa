// Stand-in for Visual Studio's data-designer enum Microsoft.VisualStudio.Data.DataConnectionState.
namespace Microsoft.VisualStudio.Data
{
	public enum DataConnectionState
	{
		Closed,
		Open,
		Broken
	}
}
