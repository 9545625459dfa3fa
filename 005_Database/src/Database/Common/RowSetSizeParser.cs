/*
 * Pairs a ParseContext-backed token reader with a static test for the ROWSETSIZE keyword, matched
 * regardless of case; the reading itself comes from TokenReaderBase.
 */
using ParseContext = MiviTra.Parser.ParseContext;

namespace Database.Common
{
    #region RowSetSizeParser
    internal class RowSetSizeParser : TokenReaderBase
    {
        internal const string RowSetSizeParserRevision = "$Revision:   1.1.4.0  $";

        internal RowSetSizeParser(ParseContext parser)
			: base(parser)
		{
		}

		#region ROWSETSIZE
		
		internal static bool IsRowSetSizeKeyword(string ident)
		{
			// string.Compare with ignoreCase set uses current-culture rules, so "rowsetsize" and
			// "RowSetSize" both match; a null ident compares as nonzero and gives false.
			if(0 == string.Compare(ident,"ROWSETSIZE",true))
				return (true);
			return (false);
		}
		#endregion ROWSETSIZE
    }

	#endregion RowSetSizeParser
}
