// Stand-in for HelpSetup08.exe, the Visual Studio 2008 help-integration setup that MivoLor (007) starts from <licence folder>\tools\.
// It does none of that work: it only reports how it was started (stubs/Started/StartedLog.cs).
namespace Stubs.HelpSetup08
{
	static class Program
	{
		static void Main(string[] args)
		{
			StartedLog.Report(args);
		}
	}
}
