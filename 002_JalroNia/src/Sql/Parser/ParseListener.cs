using System;
using System.Collections;
using Database.Common;
using MiviTra.Parser;

namespace Sql.Parser
{
	/// <summary>
	/// A command's SQL text and its parse tree (the SqlParser's form of JalroNia.Common's BaseSQL):
	/// the parameter markers of a dialect, the select list's sections, the target objects, and the
	/// text rendered back from the tree. The parser reports the parts it finds through AddTargetObject,
	/// SetInsertColumns, SetInsertValues, SetUpdateAssignments, SetForUpdate and SetReadOnly.
	/// </summary>
	internal sealed class ParseListener
	{
		private ParseNode root;
		private DialectOptions dialect;
		private bool mayHaveParameters;
		private ArrayList markerNodes;
		private string[] cachedMarkerNames;
		private ArrayList targetObjects = new ArrayList();
		private ArrayList sections;
		private ArrayList sectionFlags;
		private ParseNode valuesNode;
		private ParseNode namesNode;
		private ParseNode nameValuesNode;
		private bool forUpdate;
		private bool readOnly;

		/// <summary>
		/// Parses immediately. As BaseSQL does, the marker pass is added whenever the text holds a
		/// marker character, even if the parse mode did not ask for it.
		/// </summary>
		internal ParseListener(string sql, int parseMode, char delimiter, bool intoOptional, IParserHost host, DialectOptions options)
		{
			dialect = options;
			mayHaveParameters = BaseSQL.containsParameterMarker(sql, SQLDialect.Ansi);
			if (mayHaveParameters)
			{
				parseMode |= 1;
			}
			SqlParser parser = new SqlParser(host, parseMode, intoOptional, options);
			parser.SetListener(this);
			root = parser.Parse(sql, delimiter);
		}

		/// <summary>Transact-SQL style reads @name markers.</summary>
		internal static bool IsTransactSql(DialectOptions options)
		{
			return options == DialectOptions.TSql;
		}

		/// <summary>DB2's dialect reads :name markers.</summary>
		internal static bool IsDb2(DialectOptions options)
		{
			return options == DialectOptions.Db2;
		}

		/// <summary>The target table of an insert or update.</summary>
		internal void AddTargetObject(ParseNode tableNode)
		{
			TokenCollector target = new TokenCollector();
			for (ParseNode part = tableNode.GetFirstChild(); part != null; part = part.GetNextSibling())
			{
				if (part.get_text != null)
				{
					target.AddToken(part.get_text);
				}
			}
			targetObjects.Add(target);
		}

		/// <summary>The parenthesised column list of an insert.</summary>
		internal void SetInsertColumns(ParseNode columnsNode)
		{
			namesNode = columnsNode;
		}

		/// <summary>The parenthesised values list of an insert.</summary>
		internal void SetInsertValues(ParseNode node)
		{
			valuesNode = node;
		}

		/// <summary>The name = value list of an update.</summary>
		internal void SetUpdateAssignments(ParseNode node)
		{
			nameValuesNode = node;
		}

		internal void SetForUpdate(bool hasForUpdate)
		{
			forUpdate = hasForUpdate;
		}

		internal void SetReadOnly(bool hasReadOnly)
		{
			readOnly = hasReadOnly;
		}

		/// <summary>The kind of the first statement (1003 select, 1004 insert, 1005 update ...).</summary>
		internal int StatementType
		{
			get
			{
				ParseNode statement = new NodeFinder().FindNode(root, ParseNode.Code1002);
				if (statement == null || statement.GetFirstChild() == null)
				{
					return 0;
				}
				return statement.GetFirstChild().get_type;
			}
		}

		internal int ParameterCount()
		{
			return CountParameters(dialect);
		}

		/// <summary>
		/// Also refreshes the marker nodes that SetParameterMarker and GetParameterName index
		/// into. A create table statement reports none.
		/// </summary>
		internal int CountParameters(DialectOptions options)
		{
			if (!mayHaveParameters || StatementType == ParseNode.Code1039)
			{
				return 0;
			}
			markerNodes = new ResultCodeChooser(options).GetParameterNodes(root);
			return markerNodes.Count;
		}

		/// <summary>
		/// The marker's name as it stood in the text once ResetMarkers has run, else its current
		/// text.
		/// </summary>
		internal string GetParameterName(int index)
		{
			if (cachedMarkerNames == null)
			{
				return ((ParseNode)markerNodes[index]).get_text;
			}
			return cachedMarkerNames[index];
		}

		/// <summary>A negative index is ignored.</summary>
		internal void SetParameterMarker(int index, string text)
		{
			if (markerNodes != null && index >= 0)
			{
				((ParseNode)markerNodes[index]).get_text = text;
			}
		}

		/// <summary>Keeps the markers' names before they are replaced.</summary>
		internal void ResetMarkers()
		{
			int count = ParameterCount();
			if (count > 0)
			{
				cachedMarkerNames = new string[count];
				for (int i = 0; i < count; i++)
				{
					cachedMarkerNames[i] = ((ParseNode)markerNodes[i]).get_text;
				}
			}
		}

		internal string GetText()
		{
			try
			{
				return new SqlTextBuilder().RenderSql(root, false);
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>The target tables (TokenCollector each) the parser reported.</summary>
		internal ArrayList GetTargetObjects()
		{
			return targetObjects;
		}

		/// <summary>The number of elements of a select list (top-level commas split them); -1
		/// for any other statement.</summary>
		internal int SectionCount()
		{
			if (StatementType != ParseNode.Code1003)
			{
				return -1;
			}
			if (sections == null)
			{
				sections = new ArrayList();
				sectionFlags = new ArrayList();
				ParseNode list = new NodeFinder().FindNode(root, ParseNode.Code1014);
				if (list != null)
				{
					int nesting = 0;
					AddSection();
					CollectSection(list.GetFirstChild(), ref nesting);
				}
			}
			return sections.Count;
		}

		/// <summary>The texts of a select list element's nodes, null when there is none.</summary>
		internal ArrayList GetSectionTokens(int index)
		{
			if (SectionCount() <= index || index < 0)
			{
				return null;
			}
			return (ArrayList)sections[index];
		}

		/// <summary>Per select list element: whether it is a plain column reference (names, dots
		/// and an alias only), which an update can target.</summary>
		internal ParsedItem[] GetSectionFlags()
		{
			if (SectionCount() < 0)
			{
				return new ParsedItem[0];
			}
			return (ParsedItem[])sectionFlags.ToArray(typeof(ParsedItem));
		}

		private void AddSection()
		{
			sections.Add(new ArrayList());
			sectionFlags.Add(new ParsedItem(true));
		}

		private void CollectSection(ParseNode node, ref int nesting)
		{
			for (; node != null; node = node.GetNextSibling())
			{
				string text = node.get_text;
				if (text != null && text.Length > 0)
				{
					if (text[0] == '(')
					{
						nesting++;
					}
					else if (text[0] == ')')
					{
						nesting--;
					}
					if (text[0] == ',' && nesting == 0)
					{
						AddSection();
					}
					else
					{
						((ArrayList)sections[sections.Count - 1]).Add(text);
						if (node.get_type != ParseNode.Code1020 && !IsColumnReferencePart(node))
						{
							((ParsedItem)sectionFlags[sectionFlags.Count - 1]).SetTarget(false);
						}
					}
				}
				CollectSection(node.GetFirstChild(), ref nesting);
			}
		}

		private static bool IsColumnReferencePart(ParseNode node)
		{
			string text = node.get_text.Trim();
			if (text.Length == 0 || text == "." || text == "*")
			{
				return true;
			}
			char first = text[0];
			return first == '"' || Char.IsLetter(first) || first == '_';
		}
	}
}
