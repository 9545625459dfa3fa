// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataViewCommandHandler.
namespace Microsoft.VisualStudio.Data
{
	public class DataViewCommandHandler
	{
		public DataViewHierarchyAccessor DataViewHierarchyAccessor { get; set; }

		public virtual OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command, OleCommandTextType textType, OleCommandStatus status)
		{
			return status;
		}

		public virtual object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments)
		{
			return null;
		}
	}
}
