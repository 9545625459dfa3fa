// Stand-in for devenv.exe, the Visual Studio host that IntegrationTool (009) starts as <InstallDir>devenv.exe /setup.
// It does none of that work: it only reports how it was started (stubs/Started/StartedLog.cs).
namespace Stubs.DevEnv
{
	static class Program
	{
		static void Main(string[] args)
		{
			StartedLog.Report(args);
		}
	}
}
