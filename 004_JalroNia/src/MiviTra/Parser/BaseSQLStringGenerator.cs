using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Text;
using MiviTra.Common;

namespace MiviTra.Parser
{
	/// <summary>
	/// Generates SQL for a parse tree.
	/// </summary>
	/// <version>	3.3.77 </version>
	internal class BaseSQLStringGenerator : BaseSQLTreeTraversalVisitor
	{
        internal const String footprint = "$Revision:   1.10  $";

		private bool findVerbOnly;
		private bool whereZeroEqualOne;

		private int skipUntilBackToLevel = -1;

		private StringBuilder SQL;
		private UtilStringStream stringStream;
		private System.Text.Encoding encoding;

		/// <summary> Generates a SQL statement.  Resets state on each call so
		/// that instance may be reused.
		/// </summary>
		/// <param name="root">The root of the parse tree.
		/// </param>
		/// <param name="findVerbOnly">true = find statement type, false = don't.
		/// </param>
		/// <returns> The generated SQL.
		/// </returns>
		internal String generateSQL(BaseSQLTreeNode root, bool findVerbOnly)
		{
			// The traverser is created per call, so traversal depth never carries over between
			// calls.
			BaseSQLTreePreOrderTraverser sqlTraverser = new BaseSQLTreePreOrderTraverser();
			this.findVerbOnly = findVerbOnly;

			// A fresh builder per call keeps text from an earlier call out of this one; its being
			// non-null also routes visit output here instead of to the stream.
			SQL = new StringBuilder();

			sqlTraverser.setVisitor(this);
			sqlTraverser.traverse(root);
			if (findVerbOnly)
			{
				// "(" is a delimiter so a verb glued to a parenthesis still splits off as its own
				// token.
				char[] delims = {' ', '\t', '\n', '\r', '\f', '('};
				Tokens tokens = new Tokens(SQL.ToString(), delims);
				IEnumerator enuTokens = tokens.GetEnumerator();
				String retStatement;
				if (enuTokens.MoveNext())
				{
					retStatement = (String)enuTokens.Current;
					// Any first token starting with SELECT, in any case, is reported as lowercase
					// "select".
					if (retStatement.ToUpper().StartsWith("SELECT"))
						retStatement ="select";
					else if (retStatement.ToUpper().StartsWith("CREATE") && enuTokens.MoveNext())
						retStatement = retStatement + " " + (String)enuTokens.Current;
				}
				else
					retStatement ="";
				// Empty text, or text made only of delimiters, yields "" rather than null.
				return retStatement;
			}
			else
				return SQL.ToString();
		}

		/// <summary>
		/// Write out the tree to a stream.
		/// </summary>
		/// <param name="root">Tree to convert to a string</param>
		/// <param name="stringStream">Stream to write the tree to</param>
		/// <param name="encoding">Encoding type to use</param>
		public void generateSQL(BaseSQLTreeNode root, UtilStringStream stringStream, Encoding encoding)
		{
			BaseSQLTreePreOrderTraverser sqlTraverser = new BaseSQLTreePreOrderTraverser();
			this.stringStream = stringStream;
			this.encoding = encoding;
			SQL = null;
			sqlTraverser.setVisitor(this);
			sqlTraverser.traverse(root);
		}

		/// <summary> Generates a SQL statement where top level where clause
		/// gets "1 = 0".  Resets state on each call so
		/// that instance may be reused.
		/// </summary>
		/// <remarks> We could take care of this in the populateNode code,
		/// i.e., we really only need the fields, not the data.
		/// </remarks>
		/// <param name="root">The root of the parse tree.
		/// </param>
		/// <returns> The generated SQL.
		/// </returns>
		internal String generateSQLWhereZeroEqualOne(BaseSQLTreeNode root)
		{
			whereZeroEqualOne = true;
			// The flag is cleared after this call, so later calls on this instance keep their
			// where clause.
			String result = generateSQL(root, false);
			whereZeroEqualOne = false;
			return result;
		}

		/// <summary>
		/// </summary>
		/// <seealso cref="BaseSQLTreeTraversalVisitor.visit ">
		/// </seealso>
		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			bool keepTraversing = true;
			
			// For doing "where 0 = 1"
			if (whereZeroEqualOne)
			{
				// Only the first where clause met while not already skipping is replaced; nested
				// ones inside the skipped subtree are dropped with it.
				if (node.Type == BaseSQLTreeNode.NODE_WHERE_CLAUSE && skipUntilBackToLevel == -1)
				{
					if (SQL != null)
						SQL.Append(" where 0 = 1 ");
					else
						stringStream.write(" where 0 = 1 ", encoding);
					// Remembers the where clause's depth so its whole subtree is suppressed until
					// traversal returns to that depth or shallower.
					skipUntilBackToLevel = level;
				}
				else
				{
					// A node at the same or shallower depth means the skipped where subtree is
					// finished.
					if (skipUntilBackToLevel >= level)
						skipUntilBackToLevel = -1; // Stop skipping.

					if (skipUntilBackToLevel == -1 && node.Value != null)
					{
						if (SQL != null)
							SQL.Append(node.Value);
						else
							stringStream.write(node.Value, encoding);
					}
				}
			}
			else if (node.Value != null)
			{
				if (SQL != null)
					SQL.Append(node.Value);
				else
					stringStream.write(node.Value, encoding);
			}

			// In verb-only mode, traversal stops at the first node with a value other than
			// whitespace, "create" or "(", so only leading text reaches the builder; for CREATE,
			// one more word follows.
			if (findVerbOnly && node.Value != null  &&
				node.Type != BaseSQLTreeNode.NODE_WHITESPACE &&
				!node.equalsIgnoreCase("create") &&
				!node.equalsIgnoreCase("("))
				keepTraversing = false;

			return keepTraversing;
		}
	}
}
