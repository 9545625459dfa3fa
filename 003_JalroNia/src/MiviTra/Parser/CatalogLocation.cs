namespace MiviTra.Parser
{
	/// <summary>
	/// Catalog Location
	/// </summary>
	internal enum CatalogLocation
	{
		Not,
		Start,
		End
	}
}
