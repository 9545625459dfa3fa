// Stand-in for MachineConfigSil.exe, the outside tool that IntegrationTool (009) starts from <licence folder>tools\ to install the provider list.
// It does none of that work: it only reports how it was started (stubs/Started/StartedLog.cs).
namespace Stubs.MachineConfigSil
{
	static class Program
	{
		static void Main(string[] args)
		{
			StartedLog.Report(args);
		}
	}
}
