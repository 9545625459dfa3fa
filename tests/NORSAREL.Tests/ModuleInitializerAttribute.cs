namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The compiler's marker for a module initializer; net48 does not define it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
