/*
 * Gives the shared literal parser its DB2-specific pieces through IParserHost: a width for a given
 * code, and the SQL text for a date, time or timestamp literal.
 */
using Database.Common;

namespace JalroNia.DB2
{
    internal class LiteralFormatter : IParserHost
    {
        internal const string SourceRevision = "$Revision:   1.12.6.0  $";

        private ConnectionSession session;

        internal ConnectionSession Session
        {
            get { return session; }
            set { session = value; }
        }

        internal override int GetCodeWidth(int code)
        {
            int width;
            // Codes 8208 and 8212 get width 1, and every other code gets 2.
            if (code == 8208 || code == 8212)
            {
                width = 1;
            }
            else
            {
                width = 2;
            }
            return width;
        }

        internal override string FormatDateTimeLiteral(DateTimeLiteral literal)
        {
            string result;
            string fraction;
            // Kind 8194 yields DATE and 8193 yields TIME. Kind 8196, or any unrecognised kind,
            // yields TIMESTAMP.
            switch (literal.Kind)
            {
                case 8194:
                    result = "DATE('" + literal.GetYear() + "-" + literal.GetMonth() + "-" + literal.GetDay() + "')";
                    break;
                case 8193:
                    result = "TIME('" + literal.GetHour() + "." + literal.GetMinute() + "." + literal.GetSecond() + "')";
                    break;
                case 8196:
                default:
                    // The parts are joined exactly as the literal returns them; no padding is
                    // added here.
                    result = "TIMESTAMP('" + literal.GetYear() + "-" + literal.GetMonth() + "-" + literal.GetDay()
                        + "-" + literal.GetHour() + "." + literal.GetMinute() + "." + literal.GetSecond();
                    fraction = literal.GetFraction();
                    // A missing or empty fraction becomes six zeros, so every timestamp has a
                    // fractional part. A non-empty fraction is appended unchanged, with no
                    // separator added.
                    if (fraction == null || fraction == string.Empty)
                    {
                        fraction = ".000000";
                    }
                    result = result + fraction + "')";
                    break;
            }
            return result;
        }
    }
}
