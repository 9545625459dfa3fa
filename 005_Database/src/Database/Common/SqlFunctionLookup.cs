/*
 * Maps SQL scalar function names, such as ABS or TIMESTAMPDIFF, to fixed integer codes, and
 * provides a token reader built on a ParseContext. The named constants give each code.
 * FunctionNames lists the names in the same order, so a name's position in the array is its code.
 * FindFunctionIndex searches that array by name. Initialize sets the inherited Current node by
 * stepping from Input through a fixed chain of calls.
 */
using System;
using System.Text;
using MiviTra.Parser;
using Database.Common;



namespace Database.Common
{
    /// <summary>
    /// Maps the names of scalar functions to their index.
    /// </summary>
    internal class SqlFunctionLookup : TokenReader
    {

        internal const string RevisionTag = "$Revision:   1.5.4.0  $";

        //----------------------------------------------------------------
        //				 functions
        //----------------------------------------------------------------
        internal const int Invalid          = -1;
        /// <summary>
        /// Codes 0 through 75 are positions in FunctionNames and must follow the array's order
        /// exactly. If a name is inserted into the array without shifting these values,
        /// FindFunctionIndex returns a code that names a different function for every later entry.
        /// </summary>
        internal const int Abs              = 0;
        internal const int Acos             = 1;
        internal const int Ascii            = 2;
        internal const int Asin             = 3;
        internal const int Atan             = 4;
        internal const int Atan2            = 5;
        internal const int BitLength        = 6;
        internal const int Ceiling          = 7;
        internal const int Char             = 8;
        internal const int CharLength       = 9;
        internal const int CharacterLength  = 10;
        internal const int Concat           = 11;
        internal const int Convert          = 12;
        internal const int Cos              = 13;
        internal const int Cot              = 14;
        internal const int CurDate          = 15;
        internal const int CurrentDate      = 16;
        internal const int CurrentTime      = 17;
        internal const int CurrentTimestamp = 18;
        internal const int CurTime          = 19;
        internal const int Database         = 20;
        internal const int DayName          = 21;
        internal const int DayOfMonth       = 22;
        internal const int DayOfWeek        = 23;
        internal const int DayOfYear        = 24;
        internal const int Degrees          = 25;
        internal const int Difference       = 26;
        internal const int Exp              = 27;
        internal const int Extract          = 28;
        internal const int Floor            = 29;
        internal const int Hour             = 30;
        internal const int IfNull           = 31;
        internal const int Insert           = 32;
        internal const int LCase            = 33;
        internal const int Left             = 34;
        internal const int Length           = 35;
        internal const int Locate           = 36;
        internal const int Log              = 37;
        internal const int Log10            = 38;
        internal const int LTrim            = 39;
        internal const int Minute           = 40;
        internal const int Mod              = 41;
        internal const int Month            = 42;
        internal const int MonthName        = 43;
        internal const int Now              = 44;
        internal const int OctetLength      = 45;
        internal const int Pi               = 46;
        internal const int Position         = 47;
        internal const int Power            = 48;
        internal const int Quarter          = 49;
        internal const int Radians          = 50;
        internal const int Rand             = 51;
        internal const int Repeat           = 52;
        internal const int Replace          = 53;
        internal const int Right            = 54;
        internal const int Round            = 55;
        internal const int RTrim            = 56;
        internal const int Second           = 57;
        internal const int Sign             = 58;
        internal const int Sin              = 59;
        internal const int Soundex          = 60;
        internal const int Space            = 61;
        internal const int Sqrt             = 62;
        internal const int Substring        = 63;
        internal const int Tan              = 64;
        internal const int TimestampAdd     = 65;
        internal const int TimestampDiff    = 66;
        internal const int Truncate         = 67;
        internal const int UCase            = 68;
        internal const int User             = 69;
        internal const int Week             = 70;
        internal const int Year             = 71;
        /// <summary>
        /// The hyperbolic functions sit after Year, not in alphabetical order, because they also
        /// come last in FunctionNames; codes 72 to 75 depend on that placement.
        /// </summary>
        internal const int Atanh            = 72;
        internal const int Cosh             = 73;
        internal const int Sinh             = 74;
        internal const int Tanh             = 75;
        /// <summary>
        /// FindFunctionIndex returns this when no name matches. It lies outside the 0 to 75 range,
        /// and it differs from Invalid, which FindFunctionIndex never returns.
        /// </summary>
        internal const int NotFound         = 99;


        /// <summary>
        /// Scans FunctionNames from index 0 with a case-insensitive String.Compare under the
        /// current culture, and stops at the first match. For example, "TimestampDiff" equals
        /// "TIMESTAMPDIFF" at index 66, which is the TimestampDiff code. Only whole names match, so
        /// "CEIL" does not match "CEILING" and gives 99. String.Compare orders null before any
        /// string, so a null argument matches nothing and gives NotFound. The names are all
        /// distinct, so the first match is the only one.
        /// </summary>
        internal static int FindFunctionIndex (string s)
        {
            int k = NotFound;
            for (int i = 0; i < FunctionNames.Length; i++)
            {
                if (String.Compare(s, FunctionNames[i], true) == 0)
                {
                    k = i;
                    break;
                }
            }
            return k;
        }

        /// <summary>
        /// Passes the context straight to the base reader; all setup of Current happens in
        /// Initialize.
        /// </summary>
        internal SqlFunctionLookup (ParseContext s) : base (s) {}



        /// <summary>
        /// Current is reached by calling b on Input, then aef three times, then b once more. Each
        /// call starts from the previous result, so reordering or dropping a step leaves Current on
        /// a different node.
        /// </summary>
        internal override void Initialize()
        {
            Current = Input.b();
            Current = Current.aef();
            Current = Current.aef();
            Current = Current.aef();
            Current = Current.b();
        }

        /// <summary>
        /// Holds 76 entries, from ABS at index 0 to TANH at index 75, and each index equals the
        /// matching constant above. The uneven layout per line does not matter; only the order
        /// does.
        /// </summary>
        protected static string[] FunctionNames= {
                              "ABS",        "ACOS",       "ASCII",
                              "ASIN",       "ATAN",       "ATAN2",
                              "BIT_LENGTH", "CEILING",    "CHAR",
                              "CHAR_LENGTH",        "CHARACTER_LENGTH",
                              "CONCAT",     "CONVERT",    "COS",
                              "COT",        "CURDATE",    "CURRENT_DATE",
                              "CURRENT_TIME",
                              "CURRENT_TIMESTAMP",        "CURTIME",
                              "DATABASE",   "DAYNAME",    "DAYOFMONTH",
                              "DAYOFWEEK",  "DAYOFYEAR",  "DEGREES",
                              "DIFFERENCE", "EXP",        "EXTRACT",
                              "FLOOR",      "HOUR",       "IFNULL",
                              "INSERT",     "LCASE",      "LEFT",
                              "LENGTH",     "LOCATE",     "LOG",
                              "LOG10",      "LTRIM",      "MINUTE",
                              "MOD",        "MONTH",      "MONTHNAME",
                              "NOW",        "OCTET_LENGTH",
                              "PI",         "POSITION",   "POWER",
                              "QUARTER",    "RADIANS",    "RAND",
                              "REPEAT",     "REPLACE",    "RIGHT",
                              "ROUND",      "RTRIM",      "SECOND",
                              "SIGN",       "SIN",        "SOUNDEX",
                              "SPACE",      "SQRT",       "SUBSTRING",
                              "TAN",        "TIMESTAMPADD",
                              "TIMESTAMPDIFF",
                              "TRUNCATE",   "UCASE",      "USER",
                              "WEEK",       "YEAR",       "ATANH",
                              "COSH",       "SINH",       "TANH"
                          };
    }
}
