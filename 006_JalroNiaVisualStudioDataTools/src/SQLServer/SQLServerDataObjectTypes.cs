using System;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
	/// <summary>
	/// Constants of the data object types recognised by the Microsoft SQL Server provider
	/// </summary>
	internal static class SQLServerDataObjectTypes
	{

		/// <summary>
		/// Data object type for the root object in the Design Window tree
		/// </summary>
		internal const string Root = "";

		/// <summary>
		/// Data object type representing a Database user
		/// </summary>
		internal const string User = "User";

		/// <summary>
		/// Data object type representing a Database table
		/// </summary>
		internal const string Table = "Table";

		/// <summary>
		/// Data object type representing a column in a table
		/// </summary>
		internal const string Column = "Column";

		/// <summary>
		/// Data Object type representing an Index on a table
		/// </summary>
		internal const string Index = "Index";

		/// <summary>
		/// Data Object type representing a column in an index
		/// </summary>
		internal const string IndexColumn = "IndexColumn";

		/// <summary>
		/// Date Object type representing a relationship between tables
		/// </summary>
		internal const string ForeignKey = "ForeignKey";

		/// <summary>
		/// Data Object type representing...a column in a ForeignKey
		/// </summary>
		internal const string ForeignKeyColumn = "ForeignKeyColumn";

		/// <summary>
		/// Data Object type representing a view in the database
		/// </summary>
		internal const string View = "View";

		/// <summary>
		/// Data Object type representing a column in a View
		/// </summary>
		internal const string ViewColumn = "ViewColumn";

		/// <summary>
		/// Data Object type representing a Stored Procedure in the database
		/// </summary>
		internal const string Procedure = "Procedure";

		/// <summary>
		/// Data Object type representing a parameter in a Stored Procedure
		/// </summary>
		internal const string ProcedureParameter = "ProcedureParameter";

		/// <summary>
		/// Data Object type representing a Function in the database
		/// </summary>
		internal const string Function = "Function";

		/// <summary>
		/// Data Object type representing a parameter in a Function
		/// </summary>
		internal const string FunctionParameter = "FunctionParameter";

		/// <summary>
		/// Data Object type representing a Trigger in the database
		/// </summary>
		internal const string Trigger = "Trigger";

		/// <summary>
		/// Data Object type representing a Table Trigger in the database
		/// </summary>
		internal const string TableTrigger = "TableTrigger";

		/// <summary>
		/// Data Object type representing a View Trigger in the database
		/// </summary>
		internal const string ViewTrigger = "ViewTrigger";

		/// <summary>
		/// Data Object type representing a Synonym in the database
		/// </summary>
		internal const string Synonym = "Synonym";

		/// <summary>
		/// Data Object type representing a unique key for a table
		/// </summary>
		internal const string UniqueKey = "UniqueKey";
	}
}
