namespace JalroNia.DB2
{
	/// <summary>
	/// How a command's parameters are bound. Marker (the default) reads the text's markers in
	/// DB2's dialect (:name, or @name when the text has only those), bound by name in the text's
	/// order; Named binds by name; Positional binds "?" markers in collection order (the command
	/// builder's commands).
	/// </summary>
	internal enum ParameterMarkerMode
	{
		Marker,
		Named,
		Positional
	}
}
