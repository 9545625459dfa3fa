/*
 * Turns parsed SQL pieces into Oracle syntax: operator precedence, outer-join markers, date and
 * time literals, and scalar function calls. Each override gets a node from the shared SQL renderer
 * and returns text. Precedence and timestamp rendering check the server's major version through
 * the owning connection context. The outer-join pass edits the clause builder in place by
 * character offset.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Data.Common;
using System.Security.Permissions;
using MiviTra.Common;
using MiviTra.Sql.DOM;
using System.Text;
using Formula.Parser;

namespace JalroNia.Oracle
{
    /// <summary>
    /// Oracle rendering for SqlClauseRenderer, tied to one connection context, which must be
    /// present before any version-dependent method is called.
    /// </summary>
    class OracleSqlDialect : MiviTra.Common.SqlClauseRenderer
    {
        private ConnectionContext connection;

        public const string RevisionMarker = "$Revision:   1.10.6.0  $";

        internal OracleSqlDialect(ConnectionContext owner)
        {
            this.connection = owner;
        }

        /// <summary>
        /// Kind 8212 returns 1, and so does kind 8208 unless the server's major version is 8; every
        /// other kind, listed or not, returns 2.
        /// </summary>
        internal override Int32 GetDefaultPrecedence(Int32 kind)
        {
            switch (kind)
            {
                case 8212:
                    return 1;

                case 8194:
                case 8200:
                    return 2;

                case 8208:
                    if (connection.ServerMajorVersion() == 8)
                        return 2;
                    return 1;
                case 8209:
                    return 2;
                case 8210:
                    return 2;
                case 8193:
                case 8195:
                case 8196:
                case 8211:
                    return 2;
                default:
                    return 2;                    
            }
        }

        /// <summary>
        /// Kind 1037 leaves the clause untouched; 1036 puts " (+) " in front of each '=' up to the
        /// stop point, and 1035 appends " (+)" at the stop point.
        /// </summary>
        internal override void DecorateClause(StringBuilder clause, Int32 joinKind)
        {
            if (joinKind == 1037)
                return;
            CharClassifier tokenizer = new CharClassifier();
            int counter = 0;
            // The tokenizer reads a snapshot of the clause with ' and " as quote characters, so
            // later inserts into the builder don't disturb the token stream.
            tokenizer.Initialize(clause.ToString(), '\'', '\"', this.connection.TokenizerOption());
            while (true)
            {
                Token c = tokenizer.NextToken();
                // Scanning stops at token kind 6 or at the first token starting with ')', and that
                // token's length is not added to counter.
                if (c.Kind() == 6 || c.Text()[0] == ')')
                {
                    break;
                }
                else
                {
                    // counter is the running end offset of consumed token text, used as the insert
                    // position in the builder.
                    counter += c.Text().Length;
                    if (c.Text()[0] == '=')
                        if (joinKind == 1036)
                        {
                            // With '=' just counted, counter - 1 is its offset, so the marker
                            // lands before it; tokens "a", "=", "b" give "a (+) =b", and counter
                            // then gains 5 to step past the inserted text.
                            clause.Insert(counter - 1, " (+) ");
                            counter += 5;
                        }
                }
            }
            if(joinKind == 1035)
                clause.Insert(counter, " (+)");
        }

        internal override string RenderSortSpec(ParseNodeItem item)
        {
            // The item's description, one space, then its joined text.
            return item.Description() + " " + item.GetJoinedText();
        }

        /// <summary>
        /// Date literals go through to_date with a date mask; time literals are glued onto today's
        /// date taken from sysdate; any other type is treated as a timestamp.
        /// </summary>
        internal override string RenderSimple(DateTimeLiteral literal)
        {
            switch (literal.LiteralType())
            {
                case 8194:
                    return "to_date(\'" + literal.DateText() + "\',\'YYYY-MM-DD\')"; 
                   
                case 8193:
                    return "to_date(to_char(sysdate,\'YYYY-MM-DD\') || \' \' || \'" + literal.TimeText() + "\',\'YYYY-MM-DD HH24:MI:SS\')";                    
                    
                case 8196:
                case 8195:
                default:
                    // A fractional-seconds part needs to_timestamp with FF; servers at major
                    // version 8 or lower instead drop everything from the last '.' and fall back
                    // to to_date.
                    if (literal.FractionText() != null && literal.FractionText().Length > 0)
                        if (connection.ServerMajorVersion() <= 8)
                        {
                            String datetime = literal.TimestampText();
                            return "to_date(\'" + datetime.Substring(0, datetime.LastIndexOf(".")) + "\',\'YYYY-MM-DD HH24:MI:SS\')";
                        }
                        else
                            return "to_timestamp(\'" + literal.TimestampText() + "\',\'YYYY-MM-DD HH24:MI:SS.FF\')";
                    
                    return "to_date(\'" + literal.TimestampText() + "\',\'YYYY-MM-DD HH24:MI:SS\')";
            }
        }
        /// <summary>
        /// Maps a scalar function token, chosen by its numeric type, to an equivalent Oracle
        /// expression; items are read 1-based, and unknown types fall through to the token's
        /// display text unchanged.
        /// </summary>
        internal override string RenderGrouping(FunctionToken function)
        {
            String type;
            switch (function.TokenType())
            {
                case 8:
                    return "chr(" + function.GetJoinedText() + ")";

                case 7:
                    return "ceil(" + function.GetJoinedText() + ")";                    

                case 11:
                    return function.GetItemText(1) + " || " + function.GetItemText(2);

                case 14:
                    return "(1/tan(" + function.GetJoinedText() + "))";

                case 32:
                    // Splices text: keeps item 1 before position item 2, inserts item 4, then
                    // resumes after item 3 characters; "abcdef", 2, 3, "X" gives "a" || "X" ||
                    // "ef" = "aXef".
                    return "substr(" + function.GetItemText(1) + ",1,(" + function.GetItemText(2) + ")-1) || " + function.GetItemText(4) + " || " + "substr(" + function.GetItemText(1) + ", (" + function.GetItemText(2) + ")+(" + function.GetItemText(3) + "))";

                case 33:
                    return "lower(" + function.GetJoinedText() + ")";
                  

                case 34:
                    return "substr(" + function.GetItemText(1) + ",1," + function.GetItemText(2) + ")";
                    
                case 35:
                    return "length(rtrim(" + function.GetJoinedText() + "))";
                    
                case 36:
                    String number;
                    // The search start defaults to 1 when fewer than three items are given.
                    if (function.CountItems() < 3)
                        number = "1";
                    else
                        number = function.GetItemText(3).ToString();

                    // Items 1 and 2 are swapped so item 2 is the string searched and item 1 the
                    // text sought, matching instr's argument order.
                    return "instr(" + function.GetItemText(2) + "," + function.GetItemText(1) + "," + number + ")";


                case 37:
                    return "ln(" + function.GetJoinedText() + ")";
                    

                case 38:
                    return "log(10," + function.GetJoinedText() + ")";

                case 46:
                    // A fixed numeric literal for pi is returned in place of a call.
                    return "3.14159265358979";


                case 52:
                    // Repeats item 1 item 2 times by padding to that multiple of its trimmed
                    // length with itself; "ab", 3 gives rpad('ab',6,'ab') = 'ababab'.
                    return "rpad(" + function.GetItemText(1) + ",(" + function.GetItemText(2) + "*length(rtrim(" + function.GetItemText(1) + ")))," + function.GetItemText(1) + ")";


                case 53:
                    return "replace(" + function.GetJoinedText() + ")";
                    

                case 54:
                    // A negative substr start takes the last item-2 characters.
                    return "substr(" + function.GetItemText(1) + ", -(" + function.GetItemText(2) + "))";
                    

                case 61:
                    // Padding a single space out to the given length yields that many spaces.
                    return "rpad(\' \'," + function.GetJoinedText() + ")";

                case 63:
                    return "substr(" + function.GetJoinedText() + ")";
                    
                case 67:
                    return "trunc(" + function.GetJoinedText() + ")";

                case 68:
                    return "upper(" + function.GetJoinedText() + ")";
                    
                case 0:
                case 2:
                case 13:
                case 27:
                case 29:
                case 39:
                case 41:
                case 48:
                case 55:
                case 56:
                case 58:
                case 59:
                case 60:
                case 62:
                case 64:
                    // These types keep their own name, lower-cased, and simply wrap the joined
                    // arguments.
                    return function.TokenText().ToLower() + "(" + function.GetJoinedText() + ")";

                case 22:
                    // Each date-part type formats with a to_char mask and, where a number is
                    // expected, wraps it in to_number.
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'DD\'))";

                case 21:
                    return "to_char(" + function.GetJoinedText() + ",\'fmDay\')";

                case 23:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'D\'))";

                case 24:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'DDD\'))";                    

                case 43:
                    return "to_char(" + function.GetJoinedText() + ",\'fmMonth\')";
                    

                case 30:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'HH24\'))";                    

                case 40:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'MI\'))";
                    
                case 42:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'MM\'))";
                    

                case 49:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'Q\'))";
                    

                case 57:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'SS\'))";

                case 70:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'WW\'))";                    

                case 71:
                    return "to_number(to_char(" + function.GetJoinedText() + ",\'SYYYY\'))";
                    

                case 44:
                    return "sysdate";

                case 15:
                    return "trunc(sysdate,\'J\')";
                    

                case 31:
                    return "nvl(" + function.GetJoinedText() + ")";
                    
                case 69:
                    return "user";       

                case 12:
                    // Type names are compared case-sensitively; DECIMAL, DOUBLE, LONGVARCHAR and
                    // LONGVARBINARY get Oracle equivalents, and any other name passes through
                    // lower-cased.
                    type = function.GetItemText(2).ToString();
                    if (type.Equals("DECIMAL"))
                        type = "decimal(8,4)";
                    else if (type.Equals("DOUBLE"))
                        type = "float";
                    else if (type.Equals("LONGVARCHAR"))
                        type = "clob";
                    else if (type.Equals("LONGVARBINARY"))
                        type = "blob";
                    return "cast(" + function.GetItemText(1) + " as " + type.ToLower() + ")";
                    
                default:
                    return function.DisplayText();
            } 
        }
    }
}
