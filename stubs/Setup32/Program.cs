// Stand-in for setup32.exe, the native 32-bit setup bootstrapper that ADONETInstaller (008) starts from support\.
// It does none of that work: it only reports how it was started (stubs/Started/StartedLog.cs).
namespace Stubs.Setup32
{
	static class Program
	{
		static void Main(string[] args)
		{
			StartedLog.Report(args);
		}
	}
}
