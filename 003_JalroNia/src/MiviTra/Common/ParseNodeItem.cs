/*
 * Reads fixed child positions of a parse-tree node. Initialize locates the token list and, for
 * root type 8210, a text token; Description picks another child by its position.
 */
using System;
using System.Data.Common;
using Formula.Parser;
using MiviTra.Common;
using System.Text;
using System.Runtime.CompilerServices;

namespace MiviTra.Common
{
	internal class ParseNodeItem : ParseNodeListBase
	{
		internal const string RevisionTag3 = "$Revision:   1.3.6.0  $";

		private SqlToken textNode;

		internal ParseNodeItem(SqlToken node)
			: base(node)
		{
		}

		[SpecialName]
		internal string Text()
		{
			return converter.GetText(textNode, false);
		}

		[SpecialName]
		internal StringBuilder Description()
		{
			// Takes the third child when the root type is 8209 and the fifth otherwise. Only a
			// text-conversion failure yields null; a missing sibling throws before the try block.
			SqlToken node = rootNode.FirstChild();
			if (Value() == 8209)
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
				return new StringBuilder(converter.GetText(node, false));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Tracing the siblings: for other root types, firstNode becomes the first child of the
		/// fourth child. For 8210, textNode is the second child and firstNode is the first child of
		/// the sixth child.
		/// </summary>
		internal override void Initialize()
		{
			firstNode = rootNode.FirstChild();
			if (Value() == 8210)
			{
				textNode = (firstNode = firstNode.NextSibling());
				firstNode = firstNode.NextSibling();
			}
			firstNode = firstNode.NextSibling();
			firstNode = firstNode.NextSibling();
			firstNode = firstNode.NextSibling();
			firstNode = firstNode.FirstChild();
		}
	}
}
