namespace JalroNia.DB2
{
	/// <summary>
	/// How a command's parameters are bound. Marker (the default) uses "?" markers, which the
	/// command builder writes; Named binds by name; Positional binds in collection order and needs
	/// no parsing of the command text.
	/// </summary>
	internal enum ParameterMarkerMode
	{
		Marker,
		Named,
		Positional
	}
}
