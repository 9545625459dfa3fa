namespace MiviTra.Parser
{
	/// <summary>
	/// What CommonEscapeTranslator.getTranslationNeeded answers for an escape type: NONE, the
	/// escape is parsed in full and the translator rewrites it; BACKDOOR, its braces and keyword
	/// are blanked out and the rest is kept as SQL; any other value (0), the escape is kept as
	/// written for the server.
	/// </summary>
	internal sealed class SQLEscapeTranslationTypes
	{
		internal const int CX_ESCAPETRANSLATIONTYPE_BACKDOOR = 1;
		internal const int CX_ESCAPETRANSLATIONTYPE_NONE = 2;
	}
}
