using System;
using System.Collections;
using System.Text;

namespace Database.Common {
	using Hashtable = System.Collections.Hashtable;

	#region class SqlClauseBuilder

	/// <summary>
	/// Builds column lists and WHERE clauses from parsed command text.
	/// </summary>
	internal class SqlClauseBuilder {
		internal const string SqlClauseBuilderRevision = "$Revision:   1.10.4.0  $";

		// Builder state.
		internal const int StateDefault = 0;
		internal const int StateActive = 1;
		internal const int StateClosed = 2;

		#region Members

		private string sourceName;
		private string whereClause;

		#endregion Members

		#region Methods

		/// <summary>
		/// Reset the state.
		/// </summary>
		internal virtual void Reset() {
			// Returns the builder to its initial values; DeletedIndex goes back to -1, the same
			// value it has at construction.
			sourceName = null;
			whereClause = null;
			DeletedIndex = -1;
		}

		/// <summary>
		/// Get the SQL text for an expression.
		/// </summary>
		/// <param name="sm">Expression reader.</param>
		/// <returns>null by default.</returns>
		internal virtual string GetExpressionSql(PathTokenReader sm) {
			return null;
		}

		/// <summary>
		/// Get the SQL text for a column.
		/// </summary>
		/// <param name="sm">Function lookup.</param>
		/// <returns>null by default.</returns>
		internal virtual string GetColumnSql(SqlFunctionLookup sm) {
			return null;
		}

		/// <summary>
		/// Get the SQL text for a table.
		/// </summary>
		/// <param name="sm">Table reader.</param>
		/// <returns>null by default.</returns>
		internal virtual string GetTableSql(h sm) {
			return null;
		}

		/// <summary>
		/// Get the SQL text for a parser.
		/// </summary>
		/// <param name="sm">Parser adapter.</param>
		/// <returns>null by default.</returns>
		internal virtual string GetParserSql(ParserAdapter sm) {
			return null;
		}

		/// <summary>
		/// Get the precedence of a predicate type.
		/// </summary>
		/// <param name="type">Predicate type.</param>
		/// <returns>2 by default.</returns>
		internal virtual int GetPrecedence(int type) {
			// Every predicate type has the same precedence unless a subclass overrides this.
			return 2;
		}

		/// <summary>
		/// SELECT COLUMN LIST
		/// </summary>
		/// <param name="sm">Value reader.</param>
		/// <returns></returns>
		internal virtual string BuildColumnList(ParsedValueReader sm) {
			// Returns the columns joined by ", ", each optionally followed by a space and its type
			// text; an empty reader gives an empty string.
			String colName, typeScalar;
			Boolean notFirst = false;
			bool cont;
			StringBuilder cols = new StringBuilder("");

			while (true) {
				// Initialize returning false ends the list; it is called again for every column.
				cont = sm.Initialize();
				if (!cont)
					break;
				colName = sm.ReadSourceText();
				typeScalar = sm.ReadFinalText();
				if (notFirst)
					cols.Append(", ");
				else
					notFirst = true;
				cols.Append(colName);
				// A null type text adds nothing, so the column name stands alone with no trailing
				// space.
				if (typeScalar != null) {
					cols.Append(" ");
					cols.Append(typeScalar);
				}
			}
			return cols.ToString();
		}

		/// <summary>
		/// Append to a predicate according to its type.
		/// </summary>
		/// <param name="test">Predicate text.</param>
		/// <param name="type">Predicate type.</param>
		internal virtual void AppendClause(StringBuilder test, int type) {
			// no-op
		}

		/// <summary>
		/// SELECT-WHERE clause
		/// </summary>
		/// <param name="sm">Value reader.</param>
		/// <returns></returns>
		private string BuildWhereClause(ParsedValueReader sm, String s) {
			// Each predicate after the first is joined with " ) AND ", and the matching "(" is
			// inserted later. For predicates a, b, c the result is "WHERE  ( (a ) AND b ) AND c".
			Int32 type;
			Boolean first = true;
			Int32 countRightParenthesis = 0;
			StringBuilder test;
			StringBuilder result;

			// WHERE clause could be NULL.
			if (s == null) {
				result = new StringBuilder("WHERE ");
				first = true;
			}
			else {
				// An existing clause is continued, so the first new predicate is already joined
				// with " ) AND ".
				result = new StringBuilder(s);
				first = false;
			}
			while (sm.d()) {
				test = new StringBuilder(sm.ReadValue());
				type = sm.GetPosition();
				AppendClause(test, type);
				if (first)
					first = false;
				else {
					result.Append(" ) AND ");
					countRightParenthesis++;
				}
				result.Append(test);
			}

			// open one parenthesis for each right parenthesis added
			while (countRightParenthesis != 0) {
				// Offset 6 is the length of "WHERE ", so s must begin with that prefix, or the
				// parentheses land inside other text. Each insert goes in front of the earlier
				// ones, which keeps them balanced.
				result.Insert(6, " (");
				countRightParenthesis--;
			}

			return result.ToString();
		}

		internal string GetSourceName() {
			return sourceName;
		}

		internal string GetWhereClause() {
			return whereClause;
		}
		#endregion Methods

		#region Properties

		/// <summary>
		/// Read-only view of DeletedIndex; -1 is the value after construction and after Reset.
		/// </summary>
		internal int _Deleted {
			get { return DeletedIndex; }
		}
		#endregion Properties

		#region Members
		internal int DeletedIndex = -1;
		#endregion Members
	}
	#endregion class SqlClauseBuilder
}
