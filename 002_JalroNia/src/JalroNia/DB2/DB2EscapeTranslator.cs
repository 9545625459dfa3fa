/*
 * Rewrites generic escape clauses in command text into DB2 SQL. getTranslationNeeded classifies
 * escape types. translateCallEscape builds procedure call text. translateTimestampEscape turns
 * date, time and timestamp escapes into DATE, TIME or TIMESTAMP literals, and
 * translateFunctionEscape maps scalar function escapes by FunctionType. Several function cases
 * read the server platform through the command's connection, so Command must be a DB2CommandImpl
 * whose communication is available when those cases run. Function types that are not listed pass
 * through as their original FunctionText.
 */
using System;
using MiviTra.Utility;
using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
    internal class DB2EscapeTranslator : CommonEscapeTranslator
    {
        internal const string footprint = "$Revision:   1.9  $";
        #region Private properties
        /// <summary>
        /// Casts the inherited Command to DB2CommandImpl. This runs only in the function cases that
        /// check ServerType.
        /// </summary>
        private DB2ConnectionImpl ConnectionImpl
        {
            get
            {
                return ((DB2CommandImpl)(this.Command)).ConnectionImpl;
            }
        }
        #endregion
        internal override int getTranslationNeeded(int escapeType)
        {
            int translationNeeded;
            // Escape types 8208 and 8212 return 1; every other escape type returns 2.
            switch (escapeType)
            {
                case 8208:
                case 8212:
                        translationNeeded = 1;
                        break;
                default:
                        translationNeeded = 2;
                        break;
            }
            return translationNeeded;

        }

        internal override string translateCallEscape(CommonCallEscape callEscape)
        {
            // Joins the name and the parameter text with one space. Whatever getAllParameters
            // returns is appended unchanged, and no CALL keyword or parentheses are added here.
            return callEscape.ProcedureName + " " + callEscape.getAllParameters();
        }

        /* Translations
         * ============
         * {d 'yy-mm-dd'} -> DATE('yy-mm-dd')
         * {t 'hh:mm:ss'} -> TIME('hh.mm.ss')
         * {ts 'yy-mm-dd-hh.mm.ss.nnnnnnnnn'} -> TIMESTAMP('yy-mm-dd-hh.mm.ss.nnnnnnnnn')
        */
        internal override string translateTimestampEscape(CommonTimestampEscape timestampEscape)
        {
            string escapeProcessedText;
            // Date and time parts are inserted exactly as the escape's getters return them, with
            // no reformatting or range check.
            switch (timestampEscape.EscapeType)
            {
                case 8194:
                    string[] dateStrings = 
                        { "DATE('", timestampEscape.getYear(), "-", timestampEscape.getMonth(),
                              "-", timestampEscape.getDay(), "')" };
                    escapeProcessedText = String.Concat( dateStrings);
                    break;
                // Time parts are joined with periods, not colons, so getters returning 13, 05 and
                // 30 give TIME('13.05.30').
                case 8193:
                    string[] timeStrings = 
                        { "TIME('", timestampEscape.getHour(), ".", timestampEscape.getMinutes(),
                              ".", timestampEscape.getSeconds(), "')" };
                    escapeProcessedText = String.Concat( timeStrings);
                    break;
                // Type 8196 and any unrecognized type both build a TIMESTAMP literal.
                case 8196:
                default:
                    string[] datetimeStrings = 
                        { "TIMESTAMP('", timestampEscape.getYear(), "-", timestampEscape.getMonth(), 
                              "-", timestampEscape.getDay(), "-", timestampEscape.getHour(), ".", 
                              timestampEscape.getMinutes(), ".", timestampEscape.getSeconds()};
                    escapeProcessedText = String.Concat( datetimeStrings);

                    string secomdsFraction = timestampEscape.getSecondsFraction();
                    // An absent or empty fraction is replaced by .000000, which carries its own
                    // leading period. A non-empty fraction from the getter is appended as it is,
                    // followed by the closing quote and parenthesis.
                    if ((secomdsFraction == null) || (secomdsFraction == String.Empty))
                        secomdsFraction = ".000000";

                    escapeProcessedText = escapeProcessedText + secomdsFraction + "')";
                    break;
            }
            return escapeProcessedText;
        }

        internal override string translateFunctionEscape(CommonFunctionEscape esc)
        {
            string escapeProcessedText;
            switch (esc.FunctionType)
            {
                case 8:
                    escapeProcessedText = "CHR(" + esc.getAllParameters() + ")";
                    break;
                case 9:
                case 10:
                    escapeProcessedText = "LENGTH(" + esc.getAllParameters() + ")";
                    break;
                // Parameter 1 is the value and parameter 2 the target type, and only the type is
                // upper-cased. For example, parameters x and varchar(10) give CAST(x AS
                // VARCHAR(10)).
                case 12:
                    string param2 = esc.getParameter(2).ToString();
                    object[] paramStrings = 
                        { "CAST(", esc.getParameter(1), " AS ", 
                              param2.ToUpper(), ")"};
                    escapeProcessedText = String.Concat( paramStrings);
                    break;
                case 14:
                    // On MVS servers, type 14 becomes the reciprocal of TAN over the same
                    // arguments; other servers receive the original text.
                    if (this.ConnectionImpl.Communication.ServerType == DRDAPlatform.MVS)
                    {
                        escapeProcessedText = "(1/TAN(" + esc.getAllParameters() + "))";
                    }
                    else
                    {
                        escapeProcessedText = esc.FunctionText;
                    }
                    break;
                case 15:
                case 16:
                    escapeProcessedText = "CURRENT DATE";
                    break;
                case 17:
                case 19:
                    escapeProcessedText = "CURRENT TIME";
                    break;
                case 18:
                    escapeProcessedText = "CURRENT TIMESTAMP";
                    break;
                case 20:
                    escapeProcessedText = "CURRENT SERVER";
                    break;
                case 21:
                    // On MVS and AS400, type 21 becomes a CASE over DAYOFWEEK that maps 1 to
                    // Sunday through 7 to Saturday and any other value to NULL. Other platforms
                    // keep the original text.
                    if (this.ConnectionImpl.Communication.ServerType == DRDAPlatform.MVS ||
                        this.ConnectionImpl.Communication.ServerType == DRDAPlatform.AS400)
                        escapeProcessedText = "CASE DAYOFWEEK(" + esc.getAllParameters() + ") "
                            + "WHEN 1 THEN 'Sunday' WHEN 2 THEN 'Monday' WHEN 3 THEN 'Tuesday' "
                            + "WHEN 4 THEN 'Wednesday' WHEN 5 THEN 'Thursday' WHEN 6 THEN 'Friday' "
                            + "WHEN 7 THEN 'Saturday' ELSE NULL END";
                    else
                        escapeProcessedText = esc.FunctionText;
                    break;
                case 22:
                    // This is the reverse split of type 21: MVS and AS400 keep the original text,
                    // and other platforms get DAY(...).
                    if (this.ConnectionImpl.Communication.ServerType == DRDAPlatform.MVS ||
                        this.ConnectionImpl.Communication.ServerType == DRDAPlatform.AS400)
                        escapeProcessedText = esc.FunctionText;
                    else
                        escapeProcessedText = "DAY(" + esc.getAllParameters() + ")";
                    break;
                case 31:
                    // Type 31 becomes COALESCE on every platform except MVS.
                    if (this.ConnectionImpl.Communication.ServerType == DRDAPlatform.MVS)
                        escapeProcessedText = esc.FunctionText;
                    else
                        escapeProcessedText = "COALESCE(" + esc.getAllParameters() + ")";
                    break;
                case 35:
                    // Trailing blanks are trimmed before measuring, so 'ab  ' yields 2.
                    escapeProcessedText = "LENGTH(RTRIM(" + esc.getAllParameters() + "))";
                    break;
                case 37:
                    escapeProcessedText = "LN(" + esc.getAllParameters() + ")";
                    break;
                case 43:
                    // On MVS and AS400, MONTH values 1 to 12 map to English month names and any
                    // other value maps to NULL.
                    if (this.ConnectionImpl.Communication.ServerType == DRDAPlatform.MVS ||
                        this.ConnectionImpl.Communication.ServerType == DRDAPlatform.AS400)
                        escapeProcessedText = "CASE MONTH(" + esc.getAllParameters() + ") "
                            + "WHEN 1 THEN 'January' WHEN 2 THEN 'February' WHEN 3 THEN 'March' "
                            + "WHEN 4 THEN 'April' WHEN 5 THEN 'May' WHEN 6 THEN 'June' "
                            + "WHEN 7 THEN 'July' WHEN 8 THEN 'August' WHEN 9 THEN 'September' "
                            + "WHEN 10 THEN 'October' WHEN 11 THEN 'November' WHEN 12 THEN 'December' "
                            + "ELSE NULL END";
                    else
                        escapeProcessedText = esc.FunctionText;
                    break;
                case 44:
                    escapeProcessedText = "CURRENT TIMESTAMP";
                    break;
                case 46:
                    // Type 46 ignores its parameters and always yields RADIANS(180).
                    escapeProcessedText = "RADIANS(180)";
                    break;
                case 47:
                    // This case is rewritten only for the three-parameter 'a IN b' form, and the
                    // order is swapped: x, in, y gives POSSTR(y,x). The IN test ignores case
                    // through ToUpper; any other shape keeps FunctionText.
                    if (esc.ParameterCount == 3 && esc.getParameter(2).ToString().ToUpper().Equals("IN"))
                        escapeProcessedText = "POSSTR(" + esc.getParameter(3) + "," + esc.getParameter(1) + ")";
                    else
                        escapeProcessedText = esc.FunctionText;
                    break;
                case 63:
                    escapeProcessedText = "SUBSTR(" + esc.getAllParameters() + ")";
                    break;
                case 69:
                    escapeProcessedText = "USER";
                    break;
                default:
                    escapeProcessedText = esc.FunctionText;
                    break;
            }
            return escapeProcessedText;
        }
    }
}
