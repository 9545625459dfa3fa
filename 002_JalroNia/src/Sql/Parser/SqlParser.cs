/*
 * Recursive-descent parser that turns one SQL text into a tree of ParseNode objects, each tagged
 * with a numeric kind. Parse builds a fresh scanner and hands off to ParseRoot, which, depending
 * on mode, wraps the whole text, reads one raw statement, or reads a list of statements; each
 * statement is tried as SELECT, INSERT, UPDATE, DELETE and CREATE TABLE before falling back to raw
 * tokens. The Parse and Match methods leave their result in the shared field current and return
 * whether they matched; the caller then attaches current to its own node. A method that fails
 * usually moves Scanner.scanPosition back to where it began, so the next alternative starts from
 * the same token. Bits of mode turn on parameter markers (1), escape clauses (2), statement
 * grammar (4), structured conditions (8) and the collection of FROM tables into Captures (16). The
 * FROM and join methods trim Captures back whenever an attempt fails.
 */
using System;
using System.Collections;
using Database.Common;
using MiviTra.Parser;
namespace Sql.Parser {
internal sealed partial class SqlParser {
	internal const System.String Revision = "$Revision:   1.13.5.0  $";
	/// <summary>
	/// Told about insert and update targets, columns, values, assignments and FOR clauses as they
	/// are read. It may stay null: the insert and update paths check for that, but ParseForClause
	/// calls it directly.
	/// </summary>
	internal ParseListener Listener;
	/// <summary>
	/// Replaced on every Parse call. Its scanPosition is the backtracking mark that the methods
	/// save on entry and restore on failure.
	/// </summary>
	internal BaseSQLScanner Scanner;
	/// <summary>
	/// Result register shared by every method. A matcher sets it to the node it built, or to null,
	/// and the caller must attach it with AddChild or AppendSibling before the next matcher
	/// overwrites it.
	/// </summary>
	private ParseNode current;
	/// <summary>
	/// Holds two-element arrays, each a table name node and its alias node, filled by
	/// ParseTableList when mode bit 16 is set. Null means tables are not collected at the current
	/// query nesting level.
	/// </summary>
	internal System.Collections.ArrayList Captures;
	/// <summary>
	/// When true, IsJoinKeywordAhead always answers false, so a table is captured even when a join
	/// keyword follows it.
	/// </summary>
	internal bool SuppressJoinKeywords;
	/// <summary>
	/// ParseRoot treats the values 0 and 1 as special raw modes. Any other value is read as bit
	/// flags by the grammar methods.
	/// </summary>
	private int mode;
	/// <summary>
	/// When true, INSERT is accepted without the INTO keyword.
	/// </summary>
	private bool intoOptional;
	private IParserHost host;
	private DialectOptions dialect;
	/// <summary>
	/// Only stores the settings. No scanner exists until Parse runs, so no other method may be
	/// called before Parse.
	/// </summary>
	internal SqlParser(IParserHost parserHost, int parseMode, bool allowMissingInto, DialectOptions options)
	{
		host = parserHost;
		mode = parseMode;
		intoOptional = allowMissingInto;
		dialect = options;
	}

	internal void SetListener(ParseListener listener)
	{
		Listener = listener;
	}

	/// <summary>
	/// Entry point. A new scanner is set up for each text, so one parser can be reused for many
	/// texts, one call at a time, since all state sits in fields.
	/// </summary>
	internal ParseNode Parse(System.String text, char delimiter)
	{
		ParseNode root = null;
		Scanner = new BaseSQLScanner();
		// Quote character is fixed to a single quote; only the statement delimiter varies per
		// call. Transact-SQL style reads @name markers (SQL Server's dialect); DB2's reads :name
		// markers as well (the plain dialect).
		Scanner.setup(text, '\'', delimiter, dialect == DialectOptions.TSql ? SQLDialect.SQLServer : SQLDialect.Ansi);
		// Begin must run after the scanner is set up and before any matcher, because it clears
		// current, which ParseRoot and everything below it read and write.
		Begin();
		if (ParseRoot()) {
			root = current;
		}
		else {
			// On failure the caller still gets a node: a single node of kind 1016 that holds the
			// whole input text.
			root = new ParseNode(1016, text);
		}
		return root;
	}

	private void Begin()
	{
		Initialize();
		current = null;
	}

	/// <summary>
	/// Builds the kind 1001 root. With mode 0 no tokens are matched: the root holds a 1006 node
	/// whose only child carries Scanner.getSQL(), the text as the scanner has it.
	/// </summary>
	private bool ParseRoot()
	{
		bool ok = false;
		current = null;
		ParseNode root = new ParseNode(1001);
		if (mode == 0) {
			ParseNode raw = new ParseNode(1006);
			raw.AddChild(new ParseNode(1016, Scanner.getSQL()));
			root.AddChild(raw);
			current = root;
			ok = true;
		}
		else if (mode == 1) {
			if (ParseRawStatement()) {
				root.AddChild(current);
				current = root;
				ok = true;
			}
		}
		else {
			// Every mode other than 0 and 1 parses a statement list. The result of
			// ParseStatementList is attached even when it left current null.
			ParseStatementList();
			root.AddChild(current);
			current = root;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Wraps the first statement form that matches in a 1002 node.
	/// </summary>
	private bool ParseStatement()
	{
		bool ok = false;
		current = null;
		// Order matters: each specific form rewinds the scanner when it fails, and
		// ParseRawStatement comes last because it returns true in every case, so ParseStatement
		// itself always succeeds.
		if (ParseSelectStatement() || ParseInsert() || ParseUpdate() || ParseDelete() || ParseCreateTable() || ParseRawStatement()) {
			ParseNode statement = new ParseNode(1002);
			statement.AddChild(current);
			current = statement;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Chains the statements, and each optional terminator and end token after them, as siblings of
	/// the first statement node. The loop ends only once MatchEnd succeeds.
	/// </summary>
	private void ParseStatementList()
	{
		bool done = false;
		current = null;
		ParseNode first = null;
		bool more = true;
		while (more) {
			if (ParseStatement()) {
				if (first == null) {
					first = current;
				}
				else {
					first.AppendSibling(current);
				}
				// ParseTerminator always returns true, so this branch always runs; current is a
				// 1015 node when a separator was read and null otherwise.
				if (ParseTerminator()) {
					first.AppendSibling(current);
					if (MatchEnd()) {
						first.AppendSibling(current);
						done = true;
						more = false;
					}
				}
			}
			else if (MatchEnd()) {
				done = true;
				more = false;
			}
		}
		if (done) {
			current = first;
			return;
		}
		current = null;
	}

	/// <summary>
	/// An optional statement separator wrapped in a 1015 node. The method never fails, which lets
	/// ParseStatementList go straight on to checking for the end.
	/// </summary>
	private bool ParseTerminator()
	{
		current = null;
		if (MatchSeparator()) {
			ParseNode terminator = new ParseNode(1015);
			terminator.AddChild(current);
			current = terminator;
		}
		return true;
	}

	/// <summary>
	/// CREATE TABLE followed by a single expression run with names allowed, so the column
	/// definitions become one flat token chain. Unlike INSERT, UPDATE and DELETE, this form is
	/// tried whatever the mode bits are.
	/// </summary>
	private bool ParseCreateTable()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchCreateTable()) {
			ParseNode statement = new ParseNode(1039);
			statement.AddChild(current);
			if (ParseExpression(true, true, null)) {
				statement.AddChild(current);
				current = statement;
				ok = true;
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// A query, then optional ORDER BY, then an optional FOR clause, under a 1003 node. The
	/// optional clauses return true when absent, so only a malformed clause makes the whole
	/// statement fail and rewind.
	/// </summary>
	private bool ParseSelectStatement()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (ParseQuery()) {
			ParseNode statement = new ParseNode(1003);
			statement.AddChild(current);
			if (ParseOrderBy()) {
				statement.AddChild(current);
				if (ParseForClause()) {
					statement.AddChild(current);
					current = statement;
					ok = true;
				}
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Reads SELECT list, FROM, WHERE, GROUP BY, HAVING and a trailing set operation into a 1022
	/// node. Only the select list is required after SELECT; the other clauses succeed when they are
	/// absent.
	/// </summary>
	private bool ParseQuery()
	{
		// Without bit 4, queries are still parsed when bit 2 is set and the host option for 8208
		// is 2. For example, mode 18 has bit 4 clear and bit 2 set, and GetHostOption returns 2
		// because bit 16 is set, so parsing goes on.
		if ((mode & 4) == 0) {
			if ((mode & 2) == 0 || GetHostOption(8208) != 2) {
				return false;
			}
		}
		bool ok = false;
		current = null;
		System.Collections.ArrayList ownCaptures = null;
		if (MatchSelect()) {
			// With captures on, the outermost query creates the list. A nested query, such as a
			// subquery or the operand after UNION, finds the list set, keeps it aside and nulls
			// Captures, so its own FROM tables are not added.
			if ((mode & 16) != 0) {
				if (Captures == null) {
					Captures = new System.Collections.ArrayList();
					ownCaptures = Captures;
				}
				else {
					ownCaptures = Captures;
					Captures = null;
				}
			}
			ParseNode query = new ParseNode(1022);
			query.AddChild(current);
			// The select list is one expression run that absorbs commas, so "a, b" becomes a flat
			// token chain rather than separate items.
			if (ParseExpressionList()) {
				query.AddChild(current);
				if (ParseFromClause()) {
					query.AddChild(current);
					if (ParseWhereClause()) {
						query.AddChild(current);
						if (ParseGroupBy()) {
							query.AddChild(current);
							if (ParseHaving()) {
								query.AddChild(current);
								if (ParseSetOperation()) {
									query.AddChild(current);
									current = query;
									ok = true;
								}
							}
						}
					}
				}
			}
		}
		if (ok) {
			// On success Captures is set back to the list this call created, or, for a nested
			// query, to the outer list it cleared. That keeps the outer list available to the rest
			// of the outer query.
			Captures = ownCaptures;
		}
		else {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// DELETE [FROM] table [WHERE] under a 1048 node. It is only tried when mode bit 4 is set.
	/// </summary>
	private bool ParseDelete()
	{
		if ((mode & 4) == 0)
			return false;
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchDelete()) {
			ParseNode statement = new ParseNode(1048);
			statement.AddChild(current);
			// FROM is optional. When it is missing, the table name is read right after DELETE.
			if (MatchFrom()) {
				statement.AddChild(current);
			}
			if (ParseTableName()) {
				statement.AddChild(current);
				if (ParseWhereClause()) {
					statement.AddChild(current);
					current = statement;
					ok = true;
				}
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// INSERT [INTO] table [(columns)] followed by VALUES (list), a parenthesized query, or DEFAULT
	/// VALUES, under a 1004 node.
	/// </summary>
	private bool ParseInsert()
	{
		if ((mode & 4) == 0)
			return false;
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchInsert()) {
			ParseNode statement = new ParseNode(1004);
			statement.AddChild(current);
			bool hasInto = MatchInto();
			// INTO may be missing only when the constructor allowed it. When INTO is missing,
			// nothing is added to the node for it.
			if (hasInto || intoOptional) {
				if (hasInto) {
					statement.AddChild(current);
				}
				if (ParseTableName()) {
					// The listener is called as each part is matched. A later part can still fail
					// and rewind the scanner after such a call has been made.
					if (Listener != null) {
						Listener.AddTargetObject(current);
					}
					statement.AddChild(current);
					// This call always succeeds, so SetInsertColumns receives null when there is
					// no column list.
					if (ParseOptionalColumnList()) {
						if (Listener != null) {
							Listener.SetInsertColumns(current);
						}
						statement.AddChild(current);
						// The three tails are tried in order. DEFAULT counts only when VALUES
						// follows it.
						if (MatchValues()) {
							statement.AddChild(current);
							if (ParseParenthesizedList()) {
								if (Listener != null) {
									Listener.SetInsertValues(current);
								}
								statement.AddChild(current);
								current = statement;
								ok = true;
							}
						}
						else if (ParseSubquery()) {
							statement.AddChild(current);
							current = statement;
							ok = true;
						}
						else if (MatchDefault()) {
							statement.AddChild(current);
							if (MatchValues()) {
								statement.AddChild(current);
								current = statement;
								ok = true;
							}
						}
					}
				}
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// UPDATE table SET assignments [WHERE] under a 1005 node. The assignments are one expression
	/// run, so "a = 1, b = 2" reaches SetUpdateAssignments as a flat chain.
	/// </summary>
	private bool ParseUpdate()
	{
		if ((mode & 4) == 0)
			return false;
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchUpdate()) {
			ParseNode statement = new ParseNode(1005);
			statement.AddChild(current);
			if (ParseTableName()) {
				if (Listener != null) {
					Listener.AddTargetObject(current);
				}
				statement.AddChild(current);
				if (MatchSet()) {
					statement.AddChild(current);
					if (ParseExpressionList()) {
						if (Listener != null) {
							Listener.SetUpdateAssignments(current);
						}
						statement.AddChild(current);
						if (ParseWhereClause()) {
							statement.AddChild(current);
							current = statement;
							ok = true;
						}
					}
				}
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Reads a dotted name into a 1016 node, one child per name and dot.
	/// </summary>
	private bool ParseTableName()
	{
		bool ok = false;
		if (MatchName(false)) {
			ParseNode name = new ParseNode(1016);
			name.AddChild(current);
			bool complete = true;
			// The inner loop lets empty parts through, so "a..b" gives name, dot, dot, name.
			while (MatchDot()) {
				name.AddChild(current);
				while (MatchDot()) {
					name.AddChild(current);
				}
				// A dot with no name after it makes the whole name fail, and the method returns
				// false with current null.
				if (!MatchName(false)) {
					complete = false;
					break;
				}
				name.AddChild(current);
			}
			if (complete) {
				// A separator token after the name is taken along with the number that follows it
				// (a numbered procedure, name;1), and both become part of the table name. Any other
				// separator is left to end the statement.
				int position = Scanner.scanPosition;
				if (MatchSeparator() && IsNumberAhead()) {
					name.AddChild(current);
					SkipToken();
					name.AddChild(current);
					current = name;
					ok = true;
				}
				else {
					Scanner.scanPosition = position;
					current = name;
					ok = true;
				}
			}
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Always succeeds: it wraps whatever token chain ParseRawTokens collected in a 1006 node.
	/// </summary>
	private bool ParseRawStatement()
	{
		current = null;
		ParseNode raw = new ParseNode(1006);
		ParseRawTokens();
		raw.AddChild(current);
		current = raw;
		return true;
	}

	/// <summary>
	/// Collects tokens up to and including the end token as a sibling chain. first is the head;
	/// last is the most recent node appended after it.
	/// </summary>
	private void ParseRawTokens()
	{
		current = null;
		bool done = false;
		ParseNode first = null;
		ParseNode last = null;
		// The first three values are the token types that ParseParameterMarker accepts; 11 and 1
		// are the types that MatchOpenParen and MatchComma read.
		int[] markers = new int[]{8, 18, 19, 10, 11, 1};
		while (!done) {
			// A run of the marked token types is appended first, and current is then cleared so
			// that MatchEnd starts clean.
			if (ParseTokensOf(markers)) {
				if (first == null) {
					first = current;
				}
				else {
					if (last == null) {
						first.AppendSibling(current);
					}
					else {
						last.AppendSibling(current);
					}
					last = current;
				}
				current = null;
			}
			if (MatchEnd()) {
				if (first == null) {
					first = current;
				}
				else {
					if (last == null) {
						first.AppendSibling(current);
					}
					else {
						last.AppendSibling(current);
					}
					last = current;
				}
				current = first;
				done = true;
			}
			else {
				// Parameter markers, escapes and parenthesized lists are kept as structured nodes.
				// Any other token is passed over by SkipToken, and its result is appended like the
				// rest, so every iteration consumes input.
				if (!ParseParameterMarker() && !ParseEscape() && !ParseParenthesizedList()) {
					SkipToken();
				}
				if (first == null) {
					first = current;
				}
				else {
					if (last == null) {
						first.AppendSibling(current);
					}
					else {
						last.AppendSibling(current);
					}
					last = current;
				}
			}
		}
	}

	/// <summary>
	/// A required expression run wrapped in a 1014 node. It fails only when not a single token
	/// matches.
	/// </summary>
	private bool ParseExpressionList()
	{
		bool ok = false;
		current = null;
		if (ParseExpression(true, false, null)) {
			ParseNode list = new ParseNode(1014);
			list.AddChild(current);
			current = list;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// An optional FROM clause under a 1008 node. When FROM is missing, the method succeeds with
	/// current null.
	/// </summary>
	private bool ParseFromClause()
	{
		bool ok = false;
		current = null;
		if (MatchFrom()) {
			ParseNode clause = new ParseNode(1008);
			// The capture count is recorded so that tables captured by a failed table-list attempt
			// can be dropped before the fallback. For example, with 2 entries before and 3 after a
			// failed try, RemoveRange(2, 1) drops the extra one.
			int captureCount = 0;
			if (Captures != null) {
				captureCount = Captures.Count;
			}
			clause.AddChild(current);
			// Only with captures on are the table forms tried. Otherwise FROM is followed by a
			// generic expression run.
			if ((mode & 16) != 0) {
				if (ParseOuterJoinEscape() || ParseTableList()) {
					clause.AddChild(current);
					current = clause;
					ok = true;
				}
			}
			if (!ok) {
				if (Captures != null) {
					Captures.RemoveRange(captureCount, Captures.Count - captureCount);
				}
				if (ParseExpressionList()) {
					clause.AddChild(current);
					current = clause;
					ok = true;
				}
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Unlike the other optional clauses, a missing WHERE still yields a 1009 node, only empty.
	/// </summary>
	private bool ParseWhereClause()
	{
		bool ok = false;
		current = null;
		ParseNode clause = new ParseNode(1009);
		if (MatchWhere()) {
			clause.AddChild(current);
			if (ParseCondition()) {
				clause.AddChild(current);
				current = clause;
				ok = true;
			}
		}
		else {
			current = clause;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// With bit 8 set, reads [NOT] predicate [tail], or ( condition ) [tail], into a 1041 node.
	/// </summary>
	private bool ParseCondition()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		ParseNode condition = new ParseNode(1041);
		if ((mode & 8) != 0) {
			if (MatchNot()) {
				condition.AddChild(current);
			}
			if (ParsePredicate()) {
				condition.AddChild(current);
				ok = true;
				if (ParseConditionTail()) {
					condition.AddChild(current);
				}
			}
			else {
				// The predicate attempt may have consumed tokens, so the scanner goes back before
				// trying the parenthesized form.
				Scanner.scanPosition = position;
				if (MatchOpenParen()) {
					condition.AddChild(current);
					if (ParseCondition()) {
						condition.AddChild(current);
						if (MatchCloseParen()) {
							ok = true;
							condition.AddChild(current);
							if (ParseConditionTail()) {
								condition.AddChild(current);
							}
						}
					}
				}
			}
		}
		// When the structured forms fail, or bit 8 is clear, the condition becomes a plain
		// expression run. current is then the bare token chain, not a 1041 node.
		if (!ok) {
			Scanner.scanPosition = position;
			if (ParseExpression(true, false, null)) {
				ok = true;
			}
			else {
				Scanner.scanPosition = position;
			}
		}
		else {
			current = condition;
		}
		return ok;
	}

	/// <summary>
	/// Reads an optional IS truth test followed by an optional AND or OR and a nested condition. It
	/// returns false when neither is present, and callers treat that as an absent tail. A
	/// connective with no valid condition after it also gives false.
	/// </summary>
	private bool ParseConditionTail()
	{
		bool ok = false;
		ParseNode tail = new ParseNode(1016);
		if (ParseIsTruthTest()) {
			tail.AddChild(current);
			ok = true;
		}
		if (MatchAnd() || MatchOr()) {
			tail.AddChild(current);
			if (ParseCondition()) {
				tail.AddChild(current);
				ok = true;
			}
			else {
				ok = false;
			}
		}
		if (ok) {
			current = tail;
		}
		else {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// IS [NOT] TRUE, FALSE or UNKNOWN. When none of the three words follows, the scanner goes back
	/// to before IS.
	/// </summary>
	private bool ParseIsTruthTest()
	{
		bool ok = false;
		int position = Scanner.scanPosition;
		ParseNode test = new ParseNode(1016);
		if (MatchIs()) {
			test.AddChild(current);
			if (MatchNot()) {
				test.AddChild(current);
			}
			if (MatchTrue()) {
				test.AddChild(current);
				ok = true;
			}
			else if (MatchFalse()) {
				test.AddChild(current);
				ok = true;
			}
			else if (MatchUnknown()) {
				test.AddChild(current);
				ok = true;
			}
		}
		if (ok) {
			current = test;
		}
		else {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Tries comparison, BETWEEN, IN, LIKE and IS NULL in that order, rewinding between tries, and
	/// wraps the first match in a 1042 node.
	/// </summary>
	private bool ParsePredicate()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		ParseNode predicate = new ParseNode(1042);
		if (ParseComparison()) {
			predicate.AddChild(current);
			ok = true;
		}
		else {
			Scanner.scanPosition = position;
			if (ParseBetween()) {
				predicate.AddChild(current);
				ok = true;
			}
			else {
				Scanner.scanPosition = position;
				if (ParseIn()) {
					predicate.AddChild(current);
					ok = true;
				}
				else {
					Scanner.scanPosition = position;
					if (ParseLike()) {
						predicate.AddChild(current);
						ok = true;
					}
					else if (ParseNullTest()) {
						predicate.AddChild(current);
						ok = true;
					}
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
		}
		else {
			current = predicate;
		}
		return ok;
	}

	/// <summary>
	/// Left expression up to the keyword "is", then IS [NOT] NULL, in a 1016 node.
	/// </summary>
	private bool ParseNullTest()
	{
		bool ok = false;
		int position = Scanner.scanPosition;
		ParseNode test = null;
		System.Object[] stopAt = new System.Object[1];
		stopAt[0] = "is";
		if (ParseExpressionUntil(stopAt)) {
			test = new ParseNode(1016);
			test.AddChild(current);
			if (MatchIs()) {
				test.AddChild(current);
				if (MatchNot()) {
					test.AddChild(current);
				}
				if (MatchNull()) {
					test.AddChild(current);
					ok = true;
				}
			}
		}
		if (ok) {
			current = test;
		}
		else {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// The left expression stops at token type 3 or 7, the types MatchComparisonOperator accepts.
	/// That operator must be left in place for MatchComparisonOperator to read next.
	/// </summary>
	private bool ParseComparison()
	{
		bool ok = false;
		int position = Scanner.scanPosition;
		ParseNode comparison;
		System.Object[] operators = new System.Object[2];
		operators[0] = 3;
		operators[1] = 7;
		if (ParseExpressionUntil(operators)) {
			comparison = new ParseNode(1043);
			comparison.AddChild(current);
			if (MatchComparisonOperator()) {
				comparison.AddChild(current);
				System.Object[] closing = new System.Object[1];
				closing[0] = 13;
				// The right side runs until token type 13, the type MatchCloseParen reads, so a
				// comparison inside parentheses stops before the closing parenthesis.
				if (ParseExpressionUntil(closing)) {
					comparison.AddChild(current);
					ok = true;
				}
			}
			current = comparison;
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Children in order: left expression, optional NOT, BETWEEN, low bound ending at "and", AND,
	/// high bound ending at token type 13.
	/// </summary>
	private bool ParseBetween()
	{
		bool ok = false;
		int position = Scanner.scanPosition;
		ParseNode between;
		System.Object[] stopAt = new System.Object[2];
		stopAt[0] = "not";
		stopAt[1] = "between";
		if (ParseExpressionUntil(stopAt)) {
			between = new ParseNode(1044);
			between.AddChild(current);
			if (MatchNot()) {
				between.AddChild(current);
			}
			if (MatchBetween()) {
				between.AddChild(current);
				System.Object[] lowerEnd = new System.Object[1];
				lowerEnd[0] = "and";
				if (ParseExpressionUntil(lowerEnd)) {
					between.AddChild(current);
					if (MatchAnd()) {
						between.AddChild(current);
						System.Object[] upperEnd = new System.Object[1];
						upperEnd[0] = 13;
						if (ParseExpressionUntil(upperEnd)) {
							between.AddChild(current);
							current = between;
							ok = true;
						}
					}
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Left expression, optional NOT, IN, then either a parenthesized query or a 1007 list. For "x
	/// IN (1, 2)" the list children are "(", 1, ",", 2, ")".
	/// </summary>
	private bool ParseIn()
	{
		bool ok = false;
		ParseNode inNode = null;
		int position = Scanner.scanPosition;
		ParseNode list;
		System.Object[] separators;
		bool more;
		System.Object[] stopAt = new System.Object[2];
		stopAt[0] = "in";
		stopAt[1] = "not";
		if (ParseExpressionUntil(stopAt)) {
			inNode = new ParseNode(1045);
			inNode.AddChild(current);
			if (MatchNot()) {
				inNode.AddChild(current);
			}
			if (MatchIn()) {
				inNode.AddChild(current);
				if (ParseSubquery()) {
					inNode.AddChild(current);
				}
				else if (MatchOpenParen()) {
					list = new ParseNode(1007);
					inNode.AddChild(list);
					list.AddChild(current);
					// Each item stops at token type 1 or 13, the types MatchComma and
					// MatchCloseParen read, and the loop ends at the closing parenthesis. Any
					// other token ends the loop with a failure.
					separators = new System.Object[2];
					separators[0] = 1;
					separators[1] = 13;
					ok = true;
					more = true;
					do {
						if (ParseExpressionUntil(separators)) {
							list.AddChild(current);
							if (MatchComma()) {
								list.AddChild(current);
							}
							else if (MatchCloseParen()) {
								list.AddChild(current);
								more = false;
							}
							else {
								ok = false;
							}
						}
						else {
							ok = false;
						}
					} while (ok && more);
				}
			}
		}
		if (ok) {
			current = inNode;
		}
		else {
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// LIKE with an optional NOT. The pattern runs until "escape" or token type 13.
	/// </summary>
	private bool ParseLike()
	{
		bool ok = false;
		ParseNode like = null;
		int position = Scanner.scanPosition;
		System.Object[] stopAt = new System.Object[2];
		stopAt[0] = "like";
		stopAt[1] = "not";
		if (ParseExpressionUntil(stopAt)) {
			like = new ParseNode(1046);
			like.AddChild(current);
			if (MatchNot()) {
				like.AddChild(current);
			}
			if (MatchLike()) {
				like.AddChild(current);
				System.Object[] patternEnd = new System.Object[2];
				patternEnd[0] = "escape";
				patternEnd[1] = 13;
				if (ParseExpressionUntil(patternEnd)) {
					like.AddChild(current);
					// After ESCAPE, exactly one token is taken by SkipToken as the escape
					// character.
					if (MatchEscape()) {
						like.AddChild(current);
						SkipToken();
						like.AddChild(current);
					}
					ok = true;
				}
			}
		}
		if (ok) {
			current = like;
		}
		else {
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Wraps a required expression run that ends at one of the given terminators in a 1047 node,
	/// and rewinds when the run fails.
	/// </summary>
	private bool ParseExpressionUntil(System.Object[] terminators)
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		ParseNode expression = new ParseNode(1047);
		if (ParseExpression(true, false, terminators)) {
			expression.AddChild(current);
			ok = true;
		}
		if (!ok) {
			Scanner.scanPosition = position;
		}
		else {
			current = expression;
		}
		return ok;
	}

	/// <summary>
	/// Optional GROUP BY and a required expression run after it. When the clause is absent, the
	/// method succeeds with current null.
	/// </summary>
	private bool ParseGroupBy()
	{
		bool ok = false;
		current = null;
		if (MatchGroupBy()) {
			ParseNode clause = new ParseNode(1010);
			clause.AddChild(current);
			if (ParseExpression(true, false, null)) {
				clause.AddChild(current);
				current = clause;
				ok = true;
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Optional HAVING, with a condition read the same way as WHERE. When absent, the method
	/// succeeds with current null.
	/// </summary>
	private bool ParseHaving()
	{
		bool ok = false;
		current = null;
		if (MatchHaving()) {
			ParseNode clause = new ParseNode(1013);
			clause.AddChild(current);
			if (ParseCondition()) {
				clause.AddChild(current);
				current = clause;
				ok = true;
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// FOR UPDATE [OF list] or FOR READ/FETCH ONLY, under a 1040 node. FOR followed by anything
	/// else fails and rewinds, and that makes the enclosing SELECT statement fail too.
	/// </summary>
	private bool ParseForClause()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchFor()) {
			ParseNode clause = new ParseNode(1040);
			clause.AddChild(current);
			if (MatchUpdate()) {
				clause.AddChild(current);
				if (MatchOf()) {
					clause.AddChild(current);
					if (ParseExpressionList()) {
						clause.AddChild(current);
						current = clause;
						Listener.SetForUpdate(true);
						ok = true;
					}
				}
				else {
					// Plain FOR UPDATE: without OF, the node keeps only the FOR and UPDATE
					// children.
					current = clause;
					Listener.SetForUpdate(true);
					ok = true;
				}
			}
			else if (MatchRead()) {
				clause.AddChild(current);
				if (MatchOnly()) {
					clause.AddChild(current);
					current = clause;
					Listener.SetReadOnly(true);
					ok = true;
				}
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// An optional UNION, INTERSECT or EXCEPT, then optional ALL, optional CORRESPONDING [BY
	/// (list)] and an operand, under a 1011 node.
	/// </summary>
	private bool ParseSetOperation()
	{
		bool ok = false;
		current = null;
		if (ParseSetOperator()) {
			ParseNode operation = new ParseNode(1011);
			operation.AddChild(current);
			if (ParseAll()) {
				operation.AddChild(current);
				if (ParseCorresponding()) {
					operation.AddChild(current);
					if (ParseSetOperand()) {
						operation.AddChild(current);
						current = operation;
						ok = true;
					}
				}
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// CORRESPONDING with an optional BY list. When CORRESPONDING is absent, the method succeeds
	/// with current null.
	/// </summary>
	private bool ParseCorresponding()
	{
		bool ok = false;
		current = null;
		if (MatchCorresponding()) {
			ParseNode corresponding = new ParseNode(1016);
			corresponding.AddChild(current);
			if (ParseCorrespondingBy()) {
				corresponding.AddChild(current);
				current = corresponding;
				ok = true;
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// When BY is missing, the method succeeds with current null. When BY is present, a
	/// parenthesized list must follow.
	/// </summary>
	private bool ParseCorrespondingBy()
	{
		bool ok = false;
		current = null;
		if (MatchBy()) {
			ParseNode columns = new ParseNode(1016);
			columns.AddChild(current);
			if (ParseParenthesizedList()) {
				columns.AddChild(current);
				current = columns;
				ok = true;
			}
		}
		else {
			current = null;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// The operand is a full query when one parses; otherwise it is any expression run. The chosen
	/// result is wrapped in a 1016 node.
	/// </summary>
	private bool ParseSetOperand()
	{
		bool ok = false;
		current = null;
		if (ParseQuery()) {
			ParseNode operand = new ParseNode(1016);
			operand.AddChild(current);
			current = operand;
			ok = true;
		}
		else if (ParseExpression(true, false, null)) {
			ParseNode operand = new ParseNode(1016);
			operand.AddChild(current);
			current = operand;
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Optional ORDER BY with a required expression run, so commas and directions end up in one
	/// flat chain.
	/// </summary>
	private bool ParseOrderBy()
	{
		bool ok = false;
		current = null;
		if (MatchOrderBy()) {
			ParseNode clause = new ParseNode(1012);
			clause.AddChild(current);
			if (ParseExpression(true, false, null)) {
				clause.AddChild(current);
				current = clause;
				ok = true;
			}
		}
		else {
			ok = true;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// ALL is optional. The method always returns true, with current null when ALL is absent.
	/// </summary>
	private bool ParseAll()
	{
		current = null;
		if (MatchAll()) {
			ParseNode all = new ParseNode(1016);
			all.AddChild(current);
			current = all;
		}
		return true;
	}

	/// <summary>
	/// Always returns true. current is a 1016 node over the parenthesized list, or null when there
	/// is none.
	/// </summary>
	private bool ParseOptionalColumnList()
	{
		current = null;
		if (ParseParenthesizedList()) {
			ParseNode columns = new ParseNode(1016);
			columns.AddChild(current);
			current = columns;
		}
		return true;
	}

	/// <summary>
	/// The keyword node from the successful match is left in current as the result. No wrapper node
	/// is made.
	/// </summary>
	private bool ParseSetOperator()
	{
		bool ok = false;
		current = null;
		if (MatchUnion()) {
			ok = true;
		}
		else if (MatchIntersect()) {
			ok = true;
		}
		else if (MatchExcept()) {
			ok = true;
		}
		else {
			current = null;
		}
		if (!ok) {
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Collects tokens as a sibling chain of first. It stops at the first terminator, at any token
	/// no alternative accepts, or at the end. For example, with terminators {3, 7}, "a + b"
	/// followed by an equals token keeps a, +, b and stops before the equals.
	/// </summary>
	private bool ParseExpression(bool required, bool nameOption, object[] terminators)
	{
		bool matched = false;
		bool more = true;
		bool stopped = false;
		ParseNode first = null;
		while (more) {
			current = null;
			// The terminator check runs before the token alternatives on each pass. That matters
			// because comparison operators and commas are themselves accepted alternatives.
			if (terminators != null) {
				bool hit;
				for (int index = 0; index < terminators.Length; index++) {
					// An int entry is a token type; a string entry is a keyword. The loop checks
					// every entry without breaking at the first hit.
					if (terminators[index].GetType() == typeof(int)) {
						hit = MatchToken((int) terminators[index], 1016, true);
					}
					else {
						hit = MatchKeyword((string) terminators[index], true);
					}
					if (hit) {
						stopped = true;
						more = false;
						matched = true;
					}
				}
			}
			// Hitting a terminator counts as success even when no token came before it; current is
			// then null.
			if (!stopped) {
				// The order of the alternatives decides how input is read. ParseSubquery comes
				// before ParseParenthesizedList, so "(SELECT ...)" becomes a query tree rather
				// than flat tokens.
				if (MatchName(nameOption) || MatchDot() || MatchOperator() || MatchLiteral() || ParseEscape() || ParseParameterMarker() || MatchComma() || MatchComparisonOperator() || MatchEquals() || ParseSubquery() || ParseParenthesizedList()) {
					if (first == null) {
						first = current;
					}
					else {
						first.AppendSibling(current);
					}
					matched = true;
				}
				else {
					// With required false, a run with no tokens at all succeeds with current null.
					// With required true, that case fails. Once at least one token has matched,
					// the flag makes no difference.
					if (!required) {
						current = null;
						matched = true;
					}
					more = false;
				}
			}
		}
		if (!matched) {
			current = null;
		}
		else {
			current = first;
		}
		return matched;
	}

	/// <summary>
	/// A 1007 node with two children, the open and close parenthesis nodes. Because the inner
	/// expression is optional, "()" is accepted.
	/// </summary>
	private bool ParseParenthesizedList()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchOpenParen()) {
			ParseNode group = new ParseNode(1007);
			group.AddChild(current);
			// The contents are hung under the opening parenthesis node, not under the group. Code
			// that walks the tree must look there.
			ParseNode opening = current;
			if (ParseExpression(false, true, null)) {
				opening.AddChild(current);
				if (MatchCloseParen()) {
					group.AddChild(current);
					current = group;
					ok = true;
				}
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Same layout as ParseParenthesizedList, but the contents must parse as a query, so Captures
	/// follows ParseQuery's nesting rule.
	/// </summary>
	private bool ParseSubquery()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchOpenParen()) {
			ParseNode group = new ParseNode(1007);
			group.AddChild(current);
			ParseNode opening = current;
			if (ParseQuery()) {
				opening.AddChild(current);
				if (MatchCloseParen()) {
					group.AddChild(current);
					current = group;
					ok = true;
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Needs mode bit 2. BeginEscape(0) is only a probe, and the scanner goes back either way
	/// before the specific escape forms are tried in order.
	/// </summary>
	private bool ParseEscape()
	{
		bool ok = false;
		current = null;
		if ((mode & 2) == 0)
			return false;
		int position = Scanner.scanPosition;
		if (BeginEscape(0)) {
			Scanner.scanPosition = position;
		}
		else {
			Scanner.scanPosition = position;
			return false;
		}
		if (ParseCallEscape() || ParseOtherEscape() || ParseOuterJoinEscape() || ParseFunctionEscape() || ParseDateTimeEscape() || ParseScalarEscape() || ParseLikeEscape() || ParseExtensionEscape()) {
			ok = true;
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Kind is the host's answer for option 8214. It is passed both to open and to close the
	/// escape, and the node kind is 8214 itself.
	/// </summary>
	private bool ParseExtensionEscape()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8214);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8214);
			escape.AddChild(current);
			if (MatchExt()) {
				escape.AddChild(current);
				if (ParseExtensionName()) {
					escape.AddChild(current);
					if (MatchOperator()) {
						escape.AddChild(current);
						if (MatchEscapeClose(kind)) {
							escape.AddChild(current);
							current = escape;
							ok = true;
						}
					}
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Function, date-time and scalar escapes share one shape: open with the host kind, read the
	/// body with that kind, then FinishEscape with it.
	/// </summary>
	private bool ParseFunctionEscape()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8193);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8193);
			escape.AddChild(current);
			if (ParseFunctionEscapeBody(kind)) {
				escape.AddChild(current);
				if (FinishEscape(escape, kind)) {
					current = escape;
					ok = true;
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool ParseDateTimeEscape()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8194);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8194);
			escape.AddChild(current);
			if (ParseDateTimeEscapeBody(kind)) {
				escape.AddChild(current);
				if (FinishEscape(escape, kind)) {
					current = escape;
					ok = true;
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool ParseScalarEscape()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8196);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8196);
			escape.AddChild(current);
			if (ParseScalarEscapeBody(kind)) {
				escape.AddChild(current);
				if (FinishEscape(escape, kind)) {
					current = escape;
					ok = true;
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool ParseLikeEscape()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8212);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8212);
			escape.AddChild(current);
			if (MatchEscape()) {
				escape.AddChild(current);
				if (FinishEscape(escape, kind)) {
					current = escape;
					ok = true;
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// First tries the form with a result marker (marker, equals, CALL) as kind 8210. When that
	/// fails, it goes back to the start and tries the plain CALL form as kind 8209.
	/// </summary>
	private bool ParseCallEscape()
	{
		bool ok = false;
		current = null;
		ParseNode escape;
		int kind;
		int position = Scanner.scanPosition;
		kind = GetHostOption(8210);
		if (BeginEscape(kind)) {
			escape = new ParseNode(8210);
			escape.AddChild(current);
			if (ParseParameterMarker()) {
				escape.AddChild(current);
				if (MatchEquals()) {
					escape.AddChild(current);
					if (MatchCall()) {
						escape.AddChild(current);
						if (FinishCallEscape(escape, kind)) {
							current = escape;
							ok = true;
						}
					}
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
			kind = GetHostOption(8209);
			if (BeginEscape(kind)) {
				escape = new ParseNode(8209);
				escape.AddChild(current);
				if (MatchCall()) {
					escape.AddChild(current);
					if (FinishCallEscape(escape, kind)) {
						current = escape;
						ok = true;
					}
				}
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Table list, join operator, table reference, ON and a condition, under a 1016 node. On any
	/// failure, captures added during the attempt are removed and the scanner is rewound.
	/// </summary>
	private bool ParseJoinedTable()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		int captureCount = 0;
		if (Captures != null) {
			captureCount = Captures.Count;
		}
		if (ParseTableList()) {
			ParseNode join = new ParseNode(1016);
			join.AddChild(current);
			if (MatchJoinOperator(join)) {
				join.AddChild(current);
				if (ParseTableReference()) {
					join.AddChild(current);
					if (MatchOn()) {
						join.AddChild(current);
						if (ParseJoinCondition()) {
							join.AddChild(current);
							current = join;
							ok = true;
						}
					}
				}
			}
		}
		if (!ok) {
			if (Captures != null) {
				Captures.RemoveRange(captureCount, Captures.Count - captureCount);
			}
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// A joined table is tried first. If that fails, captures are trimmed again and a plain table
	/// list is tried.
	/// </summary>
	private bool ParseTableReference()
	{
		current = null;
		int captureCount = 0;
		if (Captures != null) {
			captureCount = Captures.Count;
		}
		if (ParseJoinedTable()) {
			return true;
		}
		if (Captures != null) {
			Captures.RemoveRange(captureCount, Captures.Count - captureCount);
		}
		if (ParseTableList()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A table name with an optional alias under a 1023 node. With captures on, a comma followed by
	/// a further list is nested under this node, and a failure of that nested list is ignored.
	/// </summary>
	private bool ParseTableList()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (ParseTableName()) {
			ParseNode table = new ParseNode(1023);
			table.AddChild(current);
			System.Object[] capture = null;
			// A table is captured only when captures are on, a list exists at this nesting level,
			// and no join keyword comes right after the name.
			if ((mode & 16) != 0 && Captures != null && !IsJoinKeywordAhead()) {
				capture = new System.Object[2];
				capture[0] = current;
				Captures.Add(capture);
			}
			if (ParseOptionalAlias()) {
				table.AddChild(current);
				ok = true;
				// The alias slot is filled only when no join keyword follows the alias; otherwise
				// the slot stays null.
				if (Captures != null && capture != null && !IsJoinKeywordAhead()) {
					capture[1] = current;
				}
			}
			if ((mode & 16) != 0 && MatchComma()) {
				table.AddChild(current);
				if (ParseTableList()) {
					table.AddChild(current);
				}
			}
			if (ok) {
				current = table;
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Pure look-ahead: current and the scan position are saved and put back. It checks whether the
	/// next token of type 9 reads CROSS, LEFT, RIGHT, FULL, INNER or ON.
	/// </summary>
	private bool IsJoinKeywordAhead()
	{
		if (SuppressJoinKeywords) {
			return false;
		}
		bool found = false;
		ParseNode saved = current;
		int position = Scanner.scanPosition;
		if (MatchToken(9, 1016, false)) {
			if (current.MatchesText("CROSS") || current.MatchesText("LEFT") || current.MatchesText("RIGHT") || current.MatchesText("FULL") || current.MatchesText("INNER") || current.MatchesText("ON")) {
				found = true;
			}
		}
		current = saved;
		Scanner.scanPosition = position;
		return found;
	}

	/// <summary>
	/// Any name after a table is taken as its alias. The method always succeeds and leaves the name
	/// node, or null, in current.
	/// </summary>
	private bool ParseOptionalAlias()
	{
		current = null;
		MatchName(false);
		return true;
	}

	/// <summary>
	/// On failure, current is left as the empty 1038 node rather than null.
	/// </summary>
	private bool ParseJoinCondition()
	{
		bool ok = false;
		current = null;
		ParseNode condition = new ParseNode(1038);
		int position = Scanner.scanPosition;
		if (ParseExpression(true, false, null)) {
			condition.AddChild(current);
			current = condition;
			ok = true;
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = condition;
		}
		return ok;
	}

	/// <summary>
	/// Without an opening parenthesis, the method succeeds with an empty 1007 group. "()" gives a
	/// group with just the two parentheses.
	/// </summary>
	private bool ParseParenthesizedTokens()
	{
		bool ok = false;
		current = null;
		ParseNode group = new ParseNode(1007);
		int position = Scanner.scanPosition;
		if (MatchOpenParen()) {
			group.AddChild(current);
			if (MatchCloseParen()) {
				group.AddChild(current);
				current = group;
				ok = true;
			}
			else {
				ParseTokenSequence();
				group.AddChild(current);
				if (MatchCloseParen()) {
					group.AddChild(current);
					current = group;
					ok = true;
				}
			}
		}
		else {
			current = group;
			ok = true;
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	/// <summary>
	/// Splits the contents at commas into 1024 groups chained as siblings. For example, "a, b"
	/// gives group(a), comma, group(b).
	/// </summary>
	private void ParseTokenSequence()
	{
		current = null;
		ParseTokenGroup();
		ParseNode first = current;
		if (MatchComma()) {
			first.AppendSibling(current);
			ParseTokenSequence();
			first.AppendSibling(current);
			current = first;
			return;
		}
		current = first;
	}

	private void ParseTokenGroup()
	{
		current = null;
		ParseNode group = new ParseNode(1024);
		ParseTokenRun();
		group.AddChild(current);
		current = group;
	}

	/// <summary>
	/// Recursion builds one sibling chain per run. The accepted alternatives include separators but
	/// not commas, so a comma ends the run and gives ParseTokenSequence its split point.
	/// </summary>
	private void ParseTokenRun()
	{
		current = null;
		if (MatchName(true) || MatchOperator() || MatchLiteral() || MatchDot() || ParseParameterMarker() || MatchSeparator() || MatchEquals() || ParseSubquery() || ParseEscape() || ParseParenthesizedList()) {
			ParseNode first = current;
			ParseTokenRun();
			first.AppendSibling(current);
			current = first;
		}
	}

	/// <summary>
	/// Recursive form of the raw-token loop for escape bodies. It consumes tokens until the end or
	/// the closing mark of the given kind, chaining the results onto the first node.
	/// </summary>
	private void SkipEscapeBody(int kind)
	{
		current = null;
		ParseNode first = null;
		int[] markers = new int[]{8, 18, 19, 10, 12};
		if (ParseTokensOf(markers)) {
			if (first == null) {
				first = current;
			}
			else {
				first.AppendSibling(current);
			}
			current = null;
		}
		if (MatchEnd() || MatchEscapeClose(kind)) {
			if (first == null) {
				first = current;
			}
			else {
				first.AppendSibling(current);
			}
			current = first;
			return;
		}
		if (!ParseEscape() && !ParseParameterMarker()) {
			SkipToken();
		}
		if (first == null) {
			first = current;
		}
		else {
			first.AppendSibling(current);
		}
		SkipEscapeBody(kind);
		first.AppendSibling(current);
		current = first;
	}

	/// <summary>
	/// Needs mode bit 1. The three token types become node kinds 1018, 1049 and 1050 respectively.
	/// </summary>
	private bool ParseParameterMarker()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if ((mode & 1) != 0) {
			if (MatchToken(8, 1018, false) || MatchToken(18, 1049, false) || MatchToken(19, 1050, false)) {
				ok = true;
			}
		}
		if (!ok) {
			current = null;
			Scanner.scanPosition = position;
		}
		return ok;
	}

	/// <summary>
	/// Two-word match: BY is attached as a child of the GROUP node, and the method rewinds when BY
	/// does not follow GROUP.
	/// </summary>
	private bool MatchGroupBy()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchKeyword("group", false)) {
			ParseNode keyword = current;
			if (MatchKeyword("by", false)) {
				keyword.AddChild(current);
				current = keyword;
				ok = true;
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool MatchHaving()
	{
		return MatchKeyword("having", false);
	}

	private bool MatchFor()
	{
		return MatchKeyword("for", false);
	}

	private bool MatchOf()
	{
		return MatchKeyword("of", false);
	}

	// FOR READ ONLY, or DB2's FOR FETCH ONLY (the same clause).
	private bool MatchRead()
	{
		return MatchKeyword("read", false) || MatchKeyword("fetch", false);
	}

	private bool MatchOnly()
	{
		return MatchKeyword("only", false);
	}

	private bool MatchOrderBy()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchKeyword("order", false)) {
			ParseNode keyword = current;
			if (MatchKeyword("by", false)) {
				keyword.AddChild(current);
				current = keyword;
				ok = true;
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool MatchUnion()
	{
		return MatchKeyword("union", false);
	}

	private bool MatchIntersect()
	{
		return MatchKeyword("intersect", false);
	}

	private bool MatchExcept()
	{
		return MatchKeyword("except", false);
	}

	private bool MatchBy()
	{
		return MatchKeyword("by", false);
	}

	private bool MatchCreateTable()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchKeyword("create", false)) {
			ParseNode keyword = current;
			if (MatchKeyword("table", false)) {
				keyword.AddChild(current);
				current = keyword;
				ok = true;
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool MatchSelect()
	{
		return MatchKeyword("select", false);
	}

	private bool MatchFrom()
	{
		return MatchKeyword("from", false);
	}

	private bool MatchWhere()
	{
		return MatchKeyword("where", false);
	}

	private bool MatchNot()
	{
		return MatchKeyword("not", false);
	}

	private bool MatchNull()
	{
		return MatchKeyword("null", false);
	}

	private bool MatchExists()
	{
		return MatchKeyword("exists", false);
	}

	private bool MatchBetween()
	{
		return MatchKeyword("between", false);
	}

	private bool MatchLike()
	{
		return MatchKeyword("like", false);
	}

	private bool MatchIn()
	{
		return MatchKeyword("in", false);
	}

	private bool MatchAll()
	{
		return MatchKeyword("all", false);
	}

	private bool MatchCorresponding()
	{
		return MatchKeyword("corresponding", false);
	}

	private bool MatchAnd()
	{
		return MatchKeyword("and", false);
	}

	private bool MatchOr()
	{
		return MatchKeyword("or", false);
	}

	private bool MatchIs()
	{
		return MatchKeyword("is", false);
	}

	private bool MatchTrue()
	{
		return MatchKeyword("true", false);
	}

	private bool MatchFalse()
	{
		return MatchKeyword("false", false);
	}

	private bool MatchUnknown()
	{
		return MatchKeyword("unknown", false);
	}

	private bool MatchInsert()
	{
		return MatchKeyword("insert", false);
	}

	private bool MatchDelete()
	{
		return MatchKeyword("delete", false);
	}

	private bool MatchSet()
	{
		return MatchKeyword("set", false);
	}

	private bool MatchInto()
	{
		return MatchKeyword("into", false);
	}

	private bool MatchUpdate()
	{
		return MatchKeyword("update", false);
	}

	private bool MatchValues()
	{
		return MatchKeyword("values", false);
	}

	private bool MatchDefault()
	{
		return MatchKeyword("default", false);
	}

	private bool MatchOn()
	{
		return MatchKeyword("ON", false);
	}

	private bool MatchCross()
	{
		return MatchKeyword("CROSS", false);
	}

	private bool MatchInner()
	{
		return MatchKeyword("INNER", false);
	}

	private bool MatchJoin()
	{
		return MatchKeyword("JOIN", false);
	}

	private bool MatchUsing()
	{
		return MatchKeyword("USING", false);
	}

	private bool MatchLeft()
	{
		return MatchKeyword("left", false);
	}

	private bool MatchRight()
	{
		return MatchKeyword("right", false);
	}

	private bool MatchFull()
	{
		return MatchKeyword("full", false);
	}

	private bool MatchOuter()
	{
		return MatchKeyword("OUTER", false);
	}

	private bool MatchOuterJoin()
	{
		bool ok = false;
		current = null;
		int position = Scanner.scanPosition;
		if (MatchKeyword("outer", false)) {
			ParseNode keyword = current;
			if (MatchKeyword("join", false)) {
				keyword.AddChild(current);
				current = keyword;
				ok = true;
			}
		}
		if (!ok) {
			Scanner.scanPosition = position;
			current = null;
		}
		return ok;
	}

	private bool MatchCall()
	{
		return MatchKeyword("CALL", false);
	}

	private bool MatchExt()
	{
		return MatchKeyword("EXT", false);
	}

	private bool MatchEscape()
	{
		return MatchKeyword("ESCAPE", false);
	}

	private bool MatchSeparator()
	{
		return MatchToken(15, 1016, false);
	}

	private bool MatchEquals()
	{
		return MatchToken(7, 1016, false);
	}

	private bool MatchComma()
	{
		return MatchToken(1, 1019, false);
	}

	/// <summary>
	/// Token type 3 or the equals token, so "=" is accepted here as well as in MatchEquals.
	/// </summary>
	private bool MatchComparisonOperator()
	{
		if (MatchToken(3, 1019, false)) {
			return true;
		}
		return MatchEquals();
	}

	private bool MatchDot()
	{
		return MatchToken(5, 1016, false);
	}

	private bool MatchOpenParen()
	{
		return MatchToken(11, 1016, false);
	}

	private bool MatchCloseParen()
	{
		return MatchToken(13, 1016, false);
	}

	/// <summary>
	/// Option 8208 answers 2 whenever captures are on, without asking the host. Other options
	/// answer 0 when there is no host.
	/// </summary>
	private int GetHostOption(int option)
	{
		if (option == 8208 && (mode & 16) != 0) {
			return 2;
		}
		if (host == null) {
			return 0;
		}
		return host.GetCodeWidth(option);
	}
}
}
