/*
 * Finds every question-mark parameter in a parsed SQL tree and, for each one, builds select
 * statements that describe the values it is compared against. A post-order traversal calls visit,
 * which fills the shared paramNodes list, so getDescribeSelectStatements must run the traversal
 * before it reads that list. For each marker it climbs to the enclosing predicate and branches on
 * comparison, BETWEEN, IN or LIKE to pick the other operands. generateSelectStatement then turns
 * each operand into SQL text.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Collections;

namespace MiviTra.Parser
{
	/// <summary>
	/// Builds, for every parameter marker inside a predicate, the select
	/// statements that describe the values the marker is compared against.
	/// </summary>
	internal class BaseSQLPredicateParamProcessor : BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.1  $";	

		/// <summary>
		/// Returns one inner list per marker, in the order the markers were collected. The whole
		/// result is null if a marker has no PREDICATE ancestor, if a comparison operand yields no
		/// SQL, or if any exception is thrown.
		/// </summary>
		internal ArrayList getDescribeSelectStatements(BaseSQLTreeNode root)
		{
			try
			{	
				BaseSQLTreePostOrderTraverser traverser = new BaseSQLTreePostOrderTraverser();
				traverser.setVisitor(this);
				traverser.traverse(root);

				ArrayList result = new ArrayList();

				int size = paramNodes.Count;
				bool valid = true;
				// The loop stops at the first failure, and the partly built result is then
				// discarded.
				for(int i = 0; i < size && valid != false; i++)
				{
					ArrayList current = new ArrayList();
					// The inner list is added before it is filled, so its index matches the marker
					// even when it stays empty.
					result.Add(current);

					BaseSQLTreeNode param = (BaseSQLTreeNode)paramNodes[i];
					BaseSQLTreeNode predicate = param;

					int type;
					while(predicate != null && 
						  (type = predicate.Type) != BaseSQLXLanguage.PREDICATE)
						predicate = predicate.Parent;
					if(predicate == null)
						valid = false;
					else
					{
						predicate = predicate.LeftMostChild;
						switch (predicate.Type)
						{
							case BaseSQLXLanguage.COMPARISON_PREDICATE:
								predicate = param;
								while(predicate.Type != BaseSQLXLanguage.VALUE_EXPRESSION)
									predicate = predicate.Parent;
								// With no right sibling, the marker is the right operand, so the
								// left operand is described. Otherwise the operator sibling is
								// skipped to reach the right operand. For "col = ?", col is
								// described.
								if(predicate.RightSibling == null)
									predicate = predicate.Parent.LeftMostChild;
								else
									predicate = predicate.RightSibling.RightSibling;
								
								string sql = generateSelectStatement(predicate);
								if(sql == null)
									valid = false;
								else
									current.Add(sql);
								break;

							case BaseSQLXLanguage.BETWEEN_PREDICATE:
								predicate = param;
								while(predicate.Type != BaseSQLXLanguage.VALUE_EXPRESSION)
									predicate = predicate.Parent;
								bool left = false;
								bool right = false;
								bool both = false;
								// With no right sibling, the marker is the upper bound, so the
								// tested value and the lower bound are described. As the first
								// child, the marker is the tested value, so both bounds are
								// described. Otherwise the marker is the lower bound, so the
								// tested value and the upper bound are described.
								if(predicate.RightSibling == null)
								{
									left = true;
									right = true;
								}
								else if(predicate == predicate.Parent.LeftMostChild)
								{
									right = true;
									both = true;
								}
								else
								{
									left = true;
									both = true;
								}
								predicate = predicate.Parent;
								if(left)
								{
									sql = generateSelectStatement(predicate.LeftMostChild);
									if(sql != null)
										current.Add(sql);
								}
								if(right)
								{
									BaseSQLTreeNode save = predicate;
									sql = null;
									predicate = predicate.LeftMostChild.RightSibling.RightSibling;
									// A third child that is not a value expression is the BETWEEN
									// keyword after NOT, so the code steps once more.
									if(predicate.Type != BaseSQLXLanguage.VALUE_EXPRESSION)
										predicate = predicate.RightSibling;
									if(predicate.Type == BaseSQLXLanguage.VALUE_EXPRESSION)
										sql = generateSelectStatement(predicate);
									if(sql != null)
										current.Add(sql);
									predicate = save;
								}
								if(both)
								{
									sql = null;
									// Without NOT the fourth child is AND. With NOT it is the
									// lower bound, so the code steps once more and then past AND
									// to the upper bound.
									predicate = predicate.LeftMostChild.RightSibling.RightSibling.RightSibling;
									if(predicate.Value == null ||
									   !predicate.equalsIgnoreCase("and"))
										predicate = predicate.RightSibling;
									predicate = predicate.RightSibling;
									if(predicate.Type == BaseSQLXLanguage.VALUE_EXPRESSION)
										sql = generateSelectStatement(predicate);
									if(sql != null)
										current.Add(sql);
								}
								break;

							case BaseSQLXLanguage.IN_PREDICATE:
								BaseSQLTreeNode save2 = predicate;
								bool checkLeft = false;
								bool skip = false;
								predicate = param;
								while(predicate.Type != BaseSQLXLanguage.VALUE_EXPRESSION)
									predicate = predicate.Parent;
								// Both branches set skip. checkLeft is set only when the marker is
								// not followed by IN or NOT, which means it sits in the value
								// list.
								if(predicate.RightSibling != null &&
								   (predicate.RightSibling.equalsIgnoreCase("in") ||
								    predicate.RightSibling.equalsIgnoreCase("not")))
								{
									skip = true;
								}
								else
								{
									skip = true;
									checkLeft = true;
								}

								string sql2 = "";
								if(checkLeft)
								{
									// The tested expression is used only if its SQL holds no '?'.
									// Otherwise the list is searched.
									sql2 = generateSelectStatement(save2.LeftMostChild.LeftMostChild);
									if(sql2 != null &&
									   sql2.IndexOf('?') == -1)
										current.Add(sql2);
									else
										skip = true;
								}
								if(skip)
								{
									predicate = save2.LeftMostChild; //first val_expr
									if(predicate.RightSibling.equalsIgnoreCase("not"))
										predicate = predicate.RightSibling.RightSibling.RightSibling;
									else
										predicate = predicate.RightSibling.RightSibling;
									// The scan stops before the last child and skips commas. It
									// keeps the first item whose SQL has no '?'.
									predicate = predicate.LeftMostChild.RightSibling;
									while(skip && predicate.RightSibling != null)
									{
										if(predicate.Type != BaseSQLXLanguage.COMMA)
										{
											sql2 = generateSelectStatement(predicate);
											if(sql2 != null &&
											   sql2.IndexOf('?') == -1)
											{
												skip = false;
												current.Add(sql2);
											}
										}
										predicate = predicate.RightSibling;
									}
								}
								break;

							case BaseSQLXLanguage.LIKE_PREDICATE:
								// The literal string is always the first entry for a LIKE marker,
								// even if no operand statement follows.
								current.Add("charish");
								predicate = param;
								// The do-while starts at the parent, so the marker node itself is
								// never tested.
								do
								{
									predicate = predicate.Parent;
								}
								while(predicate.Type != BaseSQLXLanguage.VALUE_EXPRESSION);
								string helper = null;
								// When followed by LIKE or NOT, the marker is the tested value, so
								// the pattern operand is described, with NOT skipped if present.
								// Otherwise the left operand is described.
								if(predicate.RightSibling != null &&
								   (predicate.RightSibling.equalsIgnoreCase("like") || 
								    predicate.RightSibling.equalsIgnoreCase("not")))
								{
									if(predicate.RightSibling.equalsIgnoreCase("not"))
										predicate = predicate.RightSibling.RightSibling.RightSibling;
									else
										predicate = predicate.RightSibling.RightSibling;
								}
								else
									predicate = predicate.Parent.LeftMostChild;
								helper = generateSelectStatement(predicate);
								if(helper != null)
									current.Add(helper);
								break;

							// Other predicate kinds leave the inner list empty without making the
							// result invalid.
							default:
								break;
						}
					}
				}
				if(valid)
					return result;
			}
			catch(Exception)
			{}
			return null;
		}

		/// <summary>
		/// An operand whose value primary leads to a WHERE_CLAUSE is rendered by
		/// generateSQLWhereZeroEqualOne. Otherwise the result is "select &lt;operand&gt; &lt;from
		/// part&gt;". Any exception, such as having no TABLE_EXPRESSION ancestor, yields null.
		/// </summary>
		private string generateSelectStatement(BaseSQLTreeNode node)
		{
			try
			{
				BaseSQLTreeNode helper = node.leftMostChild();
				if(helper.Type == BaseSQLXLanguage.VALUE_PRIMARY)
				{
					helper = helper.leftMostChild().leftMostChild();
					if(helper != null && helper.Type == BaseSQLXLanguage.WHERE_CLAUSE)
					{
						BaseSQLStringGenerator generator2 = new BaseSQLStringGenerator();
						return generator2.generateSQLWhereZeroEqualOne(helper);
					}
				}

				StringBuilder builder = new StringBuilder("select ");
				BaseSQLStringGenerator generator = new BaseSQLStringGenerator();

				// Generate the select list part of the select statement.
				builder.Append(generator.generateSQL(node, false));
				builder.Append(' ');

				// Find the table_expression node that contains the from clause.
				do
				{
					node = node.Parent;
				}
				while(node.Type != BaseSQLXLanguage.TABLE_EXPRESSION);
				// The node two siblings past the table expression's grandchild is rendered as the
				// from part.
				node = node.leftMostChild().leftMostChild().RightSibling.RightSibling;

				// Generated the appropriate from clause.
				builder.Append(generator.generateSQL(node, false));
				return builder.ToString();
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Collects every QUESTION_MARK node. Returning true keeps the traversal going, so all
		/// markers are gathered.
		/// </summary>
		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			if(node != null)
				if(node.Type == BaseSQLXLanguage.QUESTION_MARK)
					paramNodes.Add(node);
			return true;
		}

		/// <summary>
		/// Filled by visit during traversal and read afterwards by getDescribeSelectStatements.
		/// </summary>
		private ArrayList paramNodes = new ArrayList();		
	}
}
