/*
 * Wraps a ParseContext in the shared token-reader base; it adds only a constant, so its reading
 * behavior comes from TokenReaderBase.
 */
namespace Database.Common {
	using CultureInfo = System.Globalization.CultureInfo;
	using ParseContext = MiviTra.Parser.ParseContext;

	#region ParserAdapter

	internal class ParserAdapter : TokenReaderBase {
		internal const string ParserAdapterRevision = "$Revision:   1.2.4.0  $";

		internal ParserAdapter(ParseContext parser)
				: base(parser) {
		}
	}

	#endregion ParserAdapter

}
