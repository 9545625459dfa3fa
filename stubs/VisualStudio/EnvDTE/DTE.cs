// Stand-ins for the Visual Studio automation types part 006 uses (EnvDTE, EnvDTE80): the host
// implements them.
namespace EnvDTE
{
	public interface DTE
	{
		string Version { get; }

		Solution Solution { get; }
	}

	public interface Solution
	{
		void Create(string destination, string name);

		Project AddFromTemplate(string fileName, string destination, string projectName, bool exclusive);

		void SaveAs(string fileName);

		void Close(bool saveFirst);
	}

	public interface Project
	{
		string Name { get; }
	}

	public interface ProjectItem
	{
		string Name { get; }
	}
}

namespace EnvDTE80
{
	public interface DTE2 : EnvDTE.DTE
	{
	}

	public interface Solution2 : EnvDTE.Solution
	{
		string GetProjectTemplate(string templateName, string language);
	}
}
