/*
 * Walks a parsed SQL token tree, collects the nodes whose kind matches a kind picked from the
 * dialect, and turns each collected node into a list of text fragments taken from the condition
 * around it. The constructor fixes targetKind. BuildClauses hands this visitor to a
 * ReplacementWalker, and the walker's traversal calls Visit, which fills the expressions list.
 * BuildClauses then reads that list in order and uses BuildSelectText to turn nodes into strings.
 * The expressions list is only ever appended to, so a later BuildClauses call on the same instance
 * also sees nodes gathered by earlier walks.
 */
using System;
using System.Collections;
using System.Text;

namespace Formula.Parser
{
	/// <summary>
	/// $Revision:   1.4.6.0  $
	/// </summary>
	internal class  ExpressionCollector : ParseVisitor
	{
		internal const string RevisionTag = "$Revision:   1.4.6.0  $";
		/// <summary>
		/// Set only by the constructor, to one of three kinds, and compared in Visit.
		/// </summary>
		private int targetKind;

		/// <summary>
		/// Filled by Visit in walk order and read by BuildClauses after the walk.
		/// </summary>
		private System.Collections.ArrayList expressions = new System.Collections.ArrayList();

		internal ExpressionCollector(SqlDialect dialect)
		{
			// The placeholder check is tested first, so a dialect that passes both checks gets
			// 1049.
			if (SqlStatement.IsPlaceholderDialect(dialect))
				targetKind = 1049;
			else if (SqlStatement.IsQuoteDialect(dialect))
				targetKind = 1050;
			else
				targetKind = 1018;
		} 

		internal ArrayList BuildClauses(SqlToken root)
		{
			try
			{
				// The visitor is handed to the walker before the walk from root, and the loop
				// below reads expressions only after the walk has run.
				ReplacementWalker walker = new ReplacementWalker();
				walker.method_0(this);
				walker.method_2(root);
				ArrayList clauses = new ArrayList();
				int count = expressions.Count;
				bool success = true;
				// Stops at the first failure, so clauses holds one entry per processed expression,
				// at the same index as in expressions.
				for (int index = 0; index < count && success != false; index++)
				{
					ArrayList entry = new ArrayList();
					// The entry is added before it is filled, so an expression that yields no text
					// still leaves an empty entry.
					clauses.Add((object)entry);
					SqlToken expression = (SqlToken)expressions[index];
					SqlToken current = expression;
					// The starting value only gives the loop condition a value, and it is replaced
					// as soon as an ancestor exists.
					int kind = 1016;
					// Climbs through method_11 until it reaches a node of kind 1042; if it runs
					// out of ancestors first, the whole call returns null.
					do
					{
						current = current.method_11();
						if(current != null)
							kind = current.method_0();
					}
					while(current != null && kind != 1042);
					if (current == null)
					{
						success = false;
					}
					else
					{
						current = current.method_16();
                  
						string text;
						bool includeOperand;
						bool includeLower;
						bool includeUpper;
						SqlToken saved;
						SqlToken inCondition;
						bool useOperand;
						bool useValues;
						string valueText;
						// Kinds other than the four handled below leave the entry empty.
						switch (current.method_0())
						{
							case 1043:
								current = expression;
								// Assumes a 1047 ancestor exists; without one the null dereference
								// is caught and the call returns null.
								do
								{
									current = current.method_11();
								}
								while (current.method_0() != 1047);
								if (current.method_17() == null)
								{
									current = current.method_11().method_16();
								}
								else
								{
									current = current.method_17().method_17();
								}
								text = this.BuildSelectText(current);
								if (text == null)
								{
									// Only this case treats a missing text as a failure of the
									// whole call.
									success = false;
								}
								else
								{
									entry.Add((object)text);
								}
								continue;

							case 1044:
								current = expression;
								do
								{
									current = current.method_11();
								}
								while (current.method_0() != 1047);
								includeOperand = false;
								includeLower = false;
								includeUpper = false;
								// Picks two of three texts by position: with no method_17, operand
								// and lower; when the node is its parent's method_8, lower and
								// upper; otherwise operand and upper.
								if (current.method_17() == null)
								{
									includeOperand = true;
									includeLower = true;
								}
								else if (current == current.method_4().method_8())
								{
									includeLower = true;
									includeUpper = true;
								}
								else
								{
									includeOperand = true;
									includeUpper = true;
								}
								current = current.method_4();
								if (includeOperand)
								{
									text = this.BuildSelectText(current.method_8());
									if (text != null)
									{
										entry.Add((object)text);
									}
								}
								if (includeLower)
								{
									saved = current;
									text = null;
									// The lower bound is two siblings past the operand, or three
									// if the second is not of kind 1047, and it is used only when
									// it is kind 1047.
									current = current.method_8().method_6().method_6();
									if (current.method_0() != 1047)
									{
										current = current.method_6();
									}
									if (current.method_0() == 1047)
									{
										text = this.BuildSelectText(current);
									}
									if (text != null)
									{
										entry.Add((object)text);
									}
									current = saved;
								}
								if (!includeUpper)
								{
									continue;
								}
								text = null;
								current = current.method_8().method_6().method_6().method_6();
								// Skips one extra sibling unless this node has a method_2 and
								// matches "and", then steps once more.
								if (current.method_2() == null || !current.method_12("and"))
								{
									current = current.method_6();
								}
								current = current.method_6();
								if (current.method_0() == 1047)
								{
									text = this.BuildSelectText(current);
								}
								if (text == null)
								{
									continue;
								}
								entry.Add((object)text);
								continue;

							case 1045:
								inCondition = current; // the in-condition
								useOperand = false;
								useValues = false;
								current = expression;
								do
								{
									current = current.method_11();
								}
								while (current.method_0() != 1047);
								// Both branches set useValues, so the value list is always
								// searched, and the operand is tried first only when no "in" or
								// "not" follows.
								if (current.method_6() != null && (current.method_6().method_12("in") || current.method_6().method_12("not")))
									useValues = true;
								else
								{
									useValues = true;
									useOperand = true;
								}
                        
								valueText = "";
								if (useOperand)
								{
									valueText = this.BuildSelectText(inCondition.method_8());
									// Operand text containing '?' is not added.
									if (valueText != null && valueText.IndexOf('?') == -1)
										entry.Add((object)valueText);
									else
										useValues = true;
								}
								if (!useValues)
								{
									continue;
								}
								
								current = inCondition.method_8();
                        
								// Steps over the extra "not" sibling so that both forms land on
								// the same node.
								if (current.method_6().method_12("not"))
									current = current.method_6().method_6().method_6();
								else
									current = current.method_6().method_6();
                        
								current = current.method_8().method_6();	// first value
								// Adds only the first value text without '?', skipping nodes of
								// kind 1019; the last sibling is never examined because the loop
								// needs a following sibling.
								while (useValues && current.method_6() != null)
								{
									if (current.method_0() != 1019)
									{
										valueText = this.BuildSelectText(current);
										
										if (valueText != null && valueText.IndexOf('?') == -1)
										{
											useValues = false;
											entry.Add((object)valueText);
										}
									}
									current = current.method_6();
								}
								continue;

							case 1046:
								// The literal "charish" always comes first in this entry, ahead of
								// the pattern text.
								entry.Add((object)"charish");
								current = expression;
								do
								{
									current = current.method_11();
								}
								while (current.method_0() != 1047);
								string likeText = null;
								// Takes the node after "like" or after "not like"; otherwise it
								// takes the parent's method_8.
								if (current.method_6() != null && (current.method_6().method_12("like") || current.method_6().method_12("not")))
								{
									if (current.method_6().method_12("not"))
									{
										current = current.method_6().method_6().method_6();
									}
									else
									{
										current = current.method_6().method_6();
									}
								}
								else
								{
									current = current.method_4().method_8();
								}
								likeText = this.BuildSelectText(current);
								if (likeText != null)
								{
									entry.Add((object)likeText);
								}
								continue;

							default:
								continue;
						}
					}
				}
				// Any failure or exception discards the partial clauses and returns null.
				if (success)
				{
					return clauses;
				}
			}
			catch (Exception)
			{
			}
			return null;
		} 

		/// <summary>
		/// Gives the method_2 text when the child is kind 1007 and two method_16 steps further is
		/// kind 1022. Otherwise it gives "select &lt;node&gt; &lt;other&gt;", where &lt;other&gt;
		/// comes from the 1003 ancestor by two method_16 and two method_17 steps. Any exception
		/// gives null.
		/// </summary>
		private string BuildSelectText(SqlToken node)
		{
			try
			{
				TokenTextReader reader;
				SqlToken child = node.method_16();
				if (child.method_0() == 1007)
				{
					child = child.method_16().method_16();
					if (child != null && child.method_0() == 1022)
					{
						reader = new TokenTextReader();
						return reader.method_2(child);
					}
				}
				StringBuilder builder = new StringBuilder("select ");
				TokenTextReader formatter = new TokenTextReader();
				builder.Append(formatter.method_0(node, false));
				builder.Append(' ');
				do
				{
					node = node.method_11();
				}
				while (node.method_0() != 1003);
				node = node.method_16().method_16().method_17().method_17();
				builder.Append(formatter.method_0(node, false));
				return builder.ToString();
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal override bool Visit(SqlToken node, int level)
		{
			// Adds the node only when its kind equals targetKind, and always returns true, so the
			// walk goes on.
			if (
				node != null
				&& (
				(
				node.method_0() == 1018
				&& targetKind == 1018
				)
				||
				(
				node.method_0() == 1049
				&& targetKind == 1049
				)
				||
				(
				node.method_0() == 1050
				&& targetKind == 1050
				)
				)
				)				
				expressions.Add(node);

			return true;
		} 
	} 
}
