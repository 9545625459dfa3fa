// Stand-in for Visual Studio's Microsoft.VisualStudio.VSConstants and ErrorHandler: the members
// part 006 uses. Item ids and command ids are the host's own numbering.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio
{
	public static class VSConstants
	{
		public const int S_OK = 0;

		public static readonly Guid GUID_VSStandardCommandSet97 = new Guid("5EFC7975-14BC-11CF-9B2B-00AA00573819");

		public enum VSITEMID : uint
		{
			Nil = 0xFFFFFFFF,
			Root = 0xFFFFFFFE,
			Selection = 0xFFFFFFFD
		}

		public enum VSStd97CmdID
		{
			Properties = 397
		}
	}

	public static class ErrorHandler
	{
		public static int ThrowOnFailure(int hr)
		{
			if (hr < 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
			return hr;
		}
	}
}
