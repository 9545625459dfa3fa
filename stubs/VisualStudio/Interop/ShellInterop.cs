// Stand-ins for the Visual Studio shell interfaces part 006 calls (Microsoft.VisualStudio.Shell.Interop);
// the host implements them.
using System;

namespace Microsoft.VisualStudio.Shell.Interop
{
	public interface IVsInstalledProduct
	{
		int IdBmpSplash(out uint pIdBmp);
		int IdIcoLogoForAboutbox(out uint pIdIco);
		int OfficialName(out string pbstrName);
		int ProductDetails(out string pbstrProductDetails);
		int ProductID(out string pbstrPID);
	}

	public interface IVsResourceManager
	{
		int LoadResourceString(ref Guid guidPackage, int culture, string resourceId, out string pbstrValue);
	}

	/// <summary>Service type under which the host offers its IVsResourceManager.</summary>
	public interface SVsResourceManager
	{
	}

	public interface IVsUIHierarchy
	{
		int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1,
		OLECMDEXECOPT_DONTPROMPTUSER = 2,
		OLECMDEXECOPT_SHOWHELP = 3
	}
}
