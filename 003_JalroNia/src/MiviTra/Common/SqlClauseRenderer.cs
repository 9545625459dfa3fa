/*
 * Turns one parsed statement token into clause text. ParseClause switches on the token's node
 * type, wraps the token in the matching reader, and stores the result of a virtual render hook in
 * mainClause; select statements also get a WHERE text. GetMainClause and GetWhereText read these
 * back. Most base hooks return null, so real text comes from overrides, while RenderRestrictions,
 * BuildWhereClause and ApplyPropertyAssignment do work here. Reset clears both texts and sets
 * RowSetSize back to -1.
 */
using System;
using System.Text;
using Formula.Parser;

namespace MiviTra.Common
{
    internal class SqlClauseRenderer // SQLCommon
    {
        internal const string Revision = "$Revision:   1.10.6.0  $";

        internal const int ModeZero = 0;

        internal const int ModeOne = 1;

        internal const int ModeTwo = 2;

        /// <summary>
        /// Node-type codes that ParseClause compares against SqlToken.GetNodeType.
        /// </summary>
        private const int ST_DEREF_PROC_RETVAL = 8193;

        private const int ST_DEREF_PROC_RETRS = 8194;

        private const int ST_DEREF_PROC_RETURN = 8196;

        private const int ST_EXEC_PROC = 8200;

        private const int ST_SELECT_STMT = 8208;

        private const int ST_INSERT_STMT = 8209;

        private const int ST_UPDATE_STMT = 8210;

        private const int ST_TCL_STMT = 8212;

        private const int ST_SET_STMT = 8214;

        private string mainClause;

        private string whereText;

        /// <summary>
        /// Call between statements. ParseClause has no default case, so an unmatched node type
        /// leaves the previous mainClause and whereText in place unless Reset ran.
        /// </summary>
        internal virtual void Reset()
        {
            mainClause = null;
            whereText = null;
            RowSetSize = -1;
        }

        internal virtual string RenderSortSpec(ParseNodeItem item)
        {
            return null;
        }

        internal virtual string RenderGrouping(FunctionToken function)
        {
            return null;
        }

        internal virtual string RenderSimple(SimpleClause clause)
        {
            return null;
        }

        internal virtual string RenderCharValue(CharValueReader reader)
        {
            return null;
        }

        /// <summary>
        /// Returns 2 whatever clauseType is.
        /// </summary>
        internal virtual int GetDefaultPrecedence(int clauseType)
        {
            return 2;
        }

        /// <summary>
        /// Joins each value with ", " and appends its next text after a space when there is one.
        /// For example, value v1 with next n1 and value v2 with none give "v1 n1, v2". An empty
        /// reader gives "".
        /// </summary>
        internal virtual string RenderRestrictions(KeyValueListReader reader)
        {
            string valueText;
            string nextText;
            bool first = true;
            StringBuilder builder = new StringBuilder("");

            while (true)
            {
                if (!reader.MoveNextValue()) break;
                valueText = reader.GetValueText();
                nextText = reader.GetNextValueText();
                if (first)
                    first = false;
                else
                    builder.Append(", ");
                builder.Append(valueText);
                if (null != nextText)
                {
                    builder.Append(" ");
                    builder.Append(nextText);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Empty hook that BuildWhereClause calls once per key with that key's type, so overrides
        /// can edit the key text in place.
        /// </summary>
        internal virtual void DecorateClause(StringBuilder clause, int clauseType)
        {
        }

        /// <summary>
        /// Joins keys with " ) AND " and then inserts one " (" at index 6 per join so the
        /// parentheses balance. For keys a, b, c and no existing text, "WHERE a ) AND b ) AND c"
        /// becomes "WHERE  ( (a ) AND b ) AND c". With existingWhere, the first key is joined too,
        /// so existingWhere needs at least six characters with its condition starting at index 6.
        /// </summary>
        private string BuildWhereClause(KeyValueListReader reader, string existingWhere)
        {
            int clauseType;
            bool first = true;
            int openCount = 0;
            StringBuilder item;
            StringBuilder builder;

            if (null == existingWhere)
            {
                builder = new StringBuilder("WHERE ");
                first = true;
            }
            else
            {
                builder = new StringBuilder(existingWhere);
                first = false;
            }
            while (true)
            {
                if (!reader.MoveNextKey()) break;
                item = new StringBuilder(reader.GetKeyText());
                clauseType = reader.CurrentType();
                DecorateClause(item, clauseType);
                if (first)
                    first = false;
                else
                {
                    builder.Append(" ) AND ");
                    openCount++;
                }
                builder.Append(item);
            }
            // The insert index is fixed, so each new " (" lands in front of the earlier ones. With
            // no keys and no existing text, the result is just "WHERE ".
            for (; 0 < openCount; openCount--)
                builder.Insert(6, " (");
            return builder.ToString();
        }

        internal void ParseClause(SqlToken token, string existingWhere)
        {
            int nodeType = token.GetNodeType();

            switch (nodeType)
            {
                case ST_DEREF_PROC_RETVAL:
                case ST_DEREF_PROC_RETRS:
                case ST_DEREF_PROC_RETURN:
                    {
                        var simpleClause = new SimpleClause(token);
                        mainClause = RenderSimple(simpleClause);
                        whereText = null;
                        break;
                    }
                case ST_EXEC_PROC:
                    {
                        var function = new FunctionToken(token);
                        mainClause = RenderGrouping(function);
                        whereText = null;
                        break;
                    }
                case ST_SELECT_STMT:
                    {
                        // The same reader serves RenderRestrictions and then BuildWhereClause, so
                        // the restrictions are rendered before the WHERE text is built.
                        var reader = new KeyValueListReader(token);
                        mainClause = RenderRestrictions(reader);
                        whereText = BuildWhereClause(reader, existingWhere);
                        break;
                    }
                case ST_INSERT_STMT:
                case ST_UPDATE_STMT:
                    {
                        var item = new ParseNodeItem(token);
                        mainClause = RenderSortSpec(item);
                        whereText = null;
                        break;
                    }
                case ST_TCL_STMT:
                    {
                        var charReader = new CharValueReader(token);
                        mainClause = RenderCharValue(charReader);
                        whereText = null;
                        break;
                    }
                case ST_SET_STMT:
                    {
                        var assignment = new PropertyAssignment(token);
                        mainClause = ApplyPropertyAssignment(assignment);
                        whereText = null;
                        break;
                    }
            }
        }

        internal string GetMainClause()
        {
            return mainClause;
        }

        internal string GetWhereText()
        {
            return whereText;
        }

        /// <summary>
        /// Only the name "ROWSETSIZE", compared without regard to case, has any effect; other names
        /// are ignored. Any Int32.Parse failure, such as "abc" or a value above Int32.MaxValue,
        /// becomes an ArgumentException and the parse error is dropped. The return is always "", so
        /// a SET statement leaves mainClause empty rather than null.
        /// </summary>
        internal virtual string ApplyPropertyAssignment(PropertyAssignment assignment)
        {
            string name = assignment.GetName();
            string value = assignment.GetValue();

            if (0 == String.Compare(name, "ROWSETSIZE", true))
            {
                try
                {
                    RowSetSize = Int32.Parse(value);
                }
                catch (Exception)
                {
                    throw ExceptionFactory.CreateArgument();
                }
                if (0 > RowSetSize)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("ROWSETSIZE");
            }
            return "";
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal int get_RowSetSize()
        {
            return RowSetSize;
        }
        /// <summary>
        /// -1 means no ROWSETSIZE has been applied since construction or the last Reset.
        /// </summary>
        internal int RowSetSize = -1;
    }
}
