/*
 * Wraps the token strings of one select-list element, as produced by
 * BaseSQLListManipulator.getElement, and classifies the element by the first character of each
 * token. The tests tell a plain column apart from a bare '*', a qualified star or an expression. A
 * token starting with '(' rules out every one of these shapes.
 */
using System;

namespace MiviTra.Parser
{
    internal sealed class BaseSQLColumnSpecification
    {
        internal const string footprint = "$Revision:   1.1  $";

        /// <summary>
        /// The ordered token strings of the element. Whitespace tokens are kept.
        /// </summary>
        private System.Collections.ArrayList columnSpec;

        internal BaseSQLColumnSpecification(System.Collections.ArrayList columnSpec)
        {
            this.columnSpec = columnSpec;
        }

        internal string getFullSpecification()
        {
            int size = this.columnSpec.Count;
            // The token count is only the builder's initial capacity. The result is the tokens
            // concatenated in order.
            System.Text.StringBuilder builder = new System.Text.StringBuilder(size);

            for (int i = 0; i < size; i++)
            {
                builder.Append((string) this.columnSpec[i]);
            }

            return builder.ToString();
        }
        /// <summary>Examines content of select list item to see if represents a
        /// single column (vs multiple items in list or a function of multiple
        /// columns.</summary>
        internal bool isTableColumn()
        {
            // for the case of SELECT * FROM (and everything in between) we return
            // false
            for (int i = 0; i < this.columnSpec.Count; i++)
            {
                String oneItem = (String) this.columnSpec[i];
                // Whitespace tokens are ignored. A first token that cannot start an identifier or
                // keyword, or any token starting with '(' or '*', gives false. Example: "a", ".",
                // "b" gives true and "count", "(" gives false.
                char ch0OneItem = oneItem[0];

                if (!BaseSQLScanner.isWhiteSpace(ch0OneItem))
                {
                    if (i == 0 && !BaseSQLScanner.isValidFirstCharForIdentifierOrKeyword(ch0OneItem))
                    {
                        return false;
                    }

                    if (ch0OneItem == '(')
                    {
                        return false;
                    }

                    if (ch0OneItem == '*')
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        internal bool isUnqualifiedStar()
        {
            bool bUnqualifiedStar = false;

            for (int i = 0; i < this.columnSpec.Count; i++)
            {
                string oneItem = (string) this.columnSpec[i];
                char ch0oneItem = oneItem[0];

                // True only when every token is '*' or whitespace and at least one '*' appears.
                // Example: "*" gives true, while "t", ".", "*" gives false at "t".
                if (ch0oneItem == '*')
                {
                    bUnqualifiedStar = true;
                }
                else
                {
                    if (ch0oneItem == '(')
                    {
                        return false;
                    }
                    if (!BaseSQLScanner.isWhiteSpace(ch0oneItem))
                    {
                        return false;
                    }
                }
            }

            return bUnqualifiedStar;
        }

        internal bool isQualifiedStar()
        {
            bool bStar = false;
            bool bNonStarNonWhitespace = false;

            for (int i = 0; i < this.columnSpec.Count; i++)
            {
                String oneItem = (String) this.columnSpec[i];
                char ch0oneItem = oneItem[0];

                // True when a '*' token and at least one other non-whitespace token appear and no
                // token starts with '('. Example: "t", ".", "*" gives true, while a lone "*" gives
                // false.
                if (ch0oneItem == '*')
                {
                    bStar = true;
                }
                else
                {
                    if (ch0oneItem == '(')
                    {
                        return false;
                    }
                    if (!BaseSQLScanner.isWhiteSpace(ch0oneItem))
                    {
                        bNonStarNonWhitespace = true;
                    }
                }
            }

            if (bStar)
            {
                return bNonStarNonWhitespace;
            }

            return false;
        }
    }
}
