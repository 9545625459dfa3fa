/*
 * Treats the siblings starting at firstNode as a list, where tokens of type 1024 are items and
 * tokens of type 1019 are separators. It can count the items, fetch one item's text or join all of
 * them.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Formula.Parser;
using MiviTra.Common;
using System.Text;

namespace MiviTra.Common
{
	internal class ParseNodeListBase : ParseNodeWrapper
	{
		internal const string RevisionTag2 = "$Revision:   1.2.6.0  $";

		internal SqlToken firstNode;

		internal ParseNodeListBase(SqlToken node)
			: base(node)
		{
			// Initialize is virtual and is called here, so a subclass override runs before the
			// subclass constructor body, using rootNode and converter already set by
			// ParseNodeWrapper.
			Initialize();
		}

		[SpecialName]
		internal int CountItems()
		{
			SqlToken node = firstNode;
			int count = 0;
			while (node != null)
			{
				if (node.TokenType() == 1024)
				{
					count++;
				}
				node = node.NextSibling();
			}
			return count;
		}

		/// <summary>
		/// index is 1-based: 1 returns the first item, while 0 or any value above CountItems
		/// returns null.
		/// </summary>
		public StringBuilder GetItemText(int index)
		{
			SqlToken node = firstNode;
			int count = 0;
			while (node != null)
			{
				if (node.TokenType() == 1024)
				{
					count++;
					if (count == index)
					{
						return new StringBuilder(TryGetText(node));
					}
				}
				node = node.NextSibling();
			}
			return null;
		}

		/// <summary>
		/// For items a and b with one separator between them, the result is "a, b"; an item whose
		/// text fails to convert adds nothing.
		/// </summary>
		public string GetJoinedText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			SqlToken node = firstNode;
			while (node != null)
			{
				if (node.TokenType() == 1024)
				{
					stringBuilder.Append(TryGetText(node));
				}
				else if (node.TokenType() == 1019)
				{
					stringBuilder.Append(", ");
				}
				node = node.NextSibling();
			}
			return stringBuilder.ToString();
		}

		internal virtual void Initialize()
		{
		}

		private string TryGetText(SqlToken token)
		{
			try
			{
				return converter.GetText(token, false);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
