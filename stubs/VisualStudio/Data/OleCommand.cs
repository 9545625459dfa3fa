// Stand-in for Visual Studio's data-designer types OleCommand, OleCommandStatus and the two
// pass-through enums, written from the calls of part 006.
using System;

namespace Microsoft.VisualStudio.Data
{
	public class OleCommand
	{
		public OleCommand(Guid groupGuid, int commandId)
		{
			GroupGuid = groupGuid;
			CommandId = commandId;
		}

		public Guid GroupGuid { get; private set; }

		public int CommandId { get; private set; }
	}

	public class OleCommandStatus
	{
		public bool Supported { get; set; }

		public bool Visible { get; set; }

		public bool Enabled { get; set; }
	}

	public enum OleCommandTextType
	{
		None,
		Name,
		Status
	}

	public enum OleCommandExecutionOption
	{
		DoDefault,
		PromptUser,
		DoNotPromptUser,
		ShowHelp
	}
}
