/*
 * Reads pieces of a parse tree built by the MiviTra parser. TokenReaderBase holds the input node
 * and a Parser used to get a node's text. TokenReader calls the virtual Initialize from its
 * constructor, after both of those are set. PathTokenReader overrides Initialize to walk a fixed
 * number of siblings to its current node, and the path it takes depends on ClauseType.
 */
using System;
using System.Text;

using MiviTra.Parser;

namespace Database.Common
{
	internal partial class TokenReaderBase
	{
		internal const String ParserRevision = "$Revision:   1.3.4.0  $";

		/// <summary>
		/// Node-kind codes; this file compares ClauseType against DoubleQuoteToken and
		/// SingleQuoteToken.
		/// </summary>
		internal const int KeywordToken = 8193;
		internal const int ValueToken = 8194;
		internal const int QuotedToken = 8196;
		internal const int EscapeToken = 8200;
		internal const int SpaceToken = 8208;
		internal const int DoubleQuoteToken = 8209;
		internal const int SingleQuoteToken = 8210;
		internal const int PairToken = 8212;
		internal const int NewlineToken = 8214;

        internal Parser Lexer;
        internal ParseContext Input;

		internal TokenReaderBase(ParseContext input)
		{
			Input = input;
			Lexer = new Parser();
		}
	}

	internal class TokenReader : TokenReaderBase
	{
		internal const String TokenRevision = "$Revision:   1.2.4.0  $";

		internal ParseContext Current;

		internal TokenReader(ParseContext input) : base(input)
		{
			// Runs after the base constructor has set Input and Lexer, so overrides can use both.
			Initialize();
		}
		virtual internal void Initialize() {}
		/// <summary>
		/// Any exception while getting the text yields null instead.
		/// </summary>
		String ReadText(ParseContext node)
		{
			try
			{
				return this.Lexer.GetText(node, false);
			}
			catch (System.Exception) { }
			return null;
		}
	}

	internal class PathTokenReader : TokenReader
	{
		internal const String ReaderRevision = "$Revision:   1.3.4.0  $";

		ParseContext m_nodeV;
		internal PathTokenReader(ParseContext input)
			: base(input)
		{
		}

		internal String ValueText
		{
			get
			{
				// Text of the node that Initialize saved in m_nodeV.
				return this.Lexer.GetText(m_nodeV, false);
			}
		}
		/// <summary>
		/// Takes the third child of Input when ClauseType is DoubleQuoteToken, otherwise the fifth,
		/// and returns its text; returns null if the text lookup throws.
		/// </summary>
		internal StringBuilder LiteralText
		{
			get
			{
				ParseContext node = this.Input.FirstChild();
				if (ClauseType == TokenReaderBase.DoubleQuoteToken)
				{
					node = node.NextSibling();
					node = node.NextSibling();
				}
				else
				{
					node = node.NextSibling();
					node = node.NextSibling();
					node = node.NextSibling();
					node = node.NextSibling();
				}

				try
				{
					return new StringBuilder(this.Lexer.GetText(node, false));
				}
				catch (System.Exception) { }
				return null;
			}
		}

		/// <summary>
		/// For SingleQuoteToken, m_nodeV becomes the second child and Current ends on the first
		/// child of the sixth child. Otherwise Current ends on the first child of the fourth child,
		/// and m_nodeV is left unset.
		/// </summary>
		override internal void Initialize()
		{
			Current = this.Input.FirstChild();
			if (ClauseType == TokenReaderBase.SingleQuoteToken)
			{
				m_nodeV = Current = Current.NextSibling();
				Current = Current.NextSibling();
			}
			Current = Current.NextSibling();
			Current = Current.NextSibling();
			Current = Current.NextSibling();
			Current = Current.FirstChild();
		}
	}
}
