using System;

namespace Database.Common
{
	/// <summary>
	/// Defines values for the SchemaOptions connection property.
	/// </summary>
	[Flags]
	internal enum CommonSchemaOptions : int
	{
		ShowDescriptions				= (1<<0),	// 0x00000001
		IncludeSynonyms					= (1<<1),	// 0x00000002
		ShowColumnDefaults				= (1<<2),	// 0x00000004
		ShowParameterDefaults			= (1<<3),	// 0x00000008
		FixParameterDirections			= (1<<4),	// 0x00000010
		ShowProcedureDefinitions		= (1<<5), 	// 0x00000020
		ShowViewDefinitions				= (1<<6),	// 0x00000040
		ShowObjectsIgnoringPermissions	= (1<<7),	// 0x00000080
		/// <summary>
		/// Shares bit 0x80 with ShowObjectsIgnoringPermissions, so the two names are aliases and
		/// setting either sets both.
		/// </summary>
		IgnoreUserPermissions			= (1<<7),	// 0x00000080
		/// <summary>
		/// All 32 bits are set, so this includes every flag above and any bit added later.
		/// </summary>
		ShowAll							= unchecked ( (int) 0xffffffff ) 
	}
}
