/*
 * Maps scalar function names to fixed integer codes and wraps a parse node for a function call.
 * FindFunctionIndex scans FunctionNames ignoring case and returns the position of the match, which
 * equals the constant of the same name, or UnknownFunction when nothing matches. TokenType and
 * TokenText read the type and text of the node reached from the root by method_16 and then
 * method_17 twice. Initialize sets firstNode one method_17 and one method_16 beyond that node.
 * DisplayText puts the base's GetJoinedText in parentheses after the text.
 */
using Formula.Parser;
namespace MiviTra.Common
{
	internal class FunctionToken : ParseNodeListBase
	{
		internal const string SourceRevision = "$Revision:   1.5.6.0  $";
		internal const int NotAFunction = -1;
		/// <summary>
		/// Codes 0 to 75 are positions in FunctionNames, so adding or reordering a name means
		/// moving the constants with it.
		/// </summary>
		internal const int AbsFunction = 0;
		internal const int AcosFunction = 1;
		internal const int AsciiFunction = 2;
		internal const int AsinFunction = 3;
		internal const int AtanFunction = 4;
		internal const int Atan2Function = 5;
		internal const int BitLengthFunction = 6;
		internal const int CeilingFunction = 7;
		internal const int CharFunction = 8;
		internal const int CharLengthFunction = 9;
		internal const int CharacterLengthFunction = 10;
		internal const int ConcatFunction = 11;
		internal const int ConvertFunction = 12;
		internal const int CosFunction = 13;
		internal const int CotFunction = 14;
		internal const int CurDateFunction = 15;
		internal const int CurrentDateFunction = 16;
		internal const int CurrentTimeFunction = 17;
		internal const int CurrentTimestampFunction = 18;
		internal const int CurTimeFunction = 19;
		internal const int DatabaseFunction = 20;
		internal const int DayNameFunction = 21;
		internal const int DayOfMonthFunction = 22;
		internal const int DayOfWeekFunction = 23;
		internal const int DayOfYearFunction = 24;
		internal const int DegreesFunction = 25;
		internal const int DifferenceFunction = 26;
		internal const int ExpFunction = 27;
		internal const int ExtractFunction = 28;
		internal const int FloorFunction = 29;
		internal const int HourFunction = 30;
		internal const int IfNullFunction = 31;
		internal const int InsertFunction = 32;
		internal const int LCaseFunction = 33;
		internal const int LeftFunction = 34;
		internal const int LengthFunction = 35;
		internal const int LocateFunction = 36;
		internal const int LogFunction = 37;
		internal const int Log10Function = 38;
		internal const int LTrimFunction = 39;
		internal const int MinuteFunction = 40;
		internal const int ModFunction = 41;
		internal const int MonthFunction = 42;
		internal const int MonthNameFunction = 43;
		internal const int NowFunction = 44;
		internal const int OctetLengthFunction = 45;
		internal const int PiFunction = 46;
		internal const int PositionFunction = 47;
		internal const int PowerFunction = 48;
		internal const int QuarterFunction = 49;
		internal const int RadiansFunction = 50;
		internal const int RandFunction = 51;
		internal const int RepeatFunction = 52;
		internal const int ReplaceFunction = 53;
		internal const int RightFunction = 54;
		internal const int RoundFunction = 55;
		internal const int RTrimFunction = 56;
		internal const int SecondFunction = 57;
		internal const int SignFunction = 58;
		internal const int SinFunction = 59;
		internal const int SoundexFunction = 60;
		internal const int SpaceFunction = 61;
		internal const int SqrtFunction = 62;
		internal const int SubstringFunction = 63;
		internal const int TanFunction = 64;
		internal const int TimestampAddFunction = 65;
		internal const int TimestampDiffFunction = 66;
		internal const int TruncateFunction = 67;
		internal const int UCaseFunction = 68;
		internal const int UserFunction = 69;
		internal const int WeekFunction = 70;
		internal const int YearFunction = 71;
		internal const int ATanhFunction = 72;
		internal const int CoshFunction = 73;
		internal const int SinhFunction = 74;
		internal const int TanhFunction = 75;
		/// <summary>
		/// Set apart from the 0–75 range so it can never equal a real position in FunctionNames.
		/// </summary>
		internal const int UnknownFunction = 99;
		/// <summary>
		/// A linear scan in which the first match wins, so names must stay unique. Example: "sqrt"
		/// matches "SQRT" at position 62, which is SqrtFunction, and "FOO" returns 99. The
		/// comparison uses the current culture with case ignored, and a null name matches nothing,
		/// which also gives 99.
		/// </summary>
		internal static int FindFunctionIndex(string name)
		{
			int result = FunctionToken.UnknownFunction;
			for (int i = 0; i < FunctionToken.FunctionNames.Length; i++)
			{
				if (string.Compare(name, FunctionToken.FunctionNames[i], true) == 0)
				{
					result = i;
					break;
				}
			}
			return result;
		}
		internal FunctionToken(SqlToken token) : base(token)
		{
		}
		internal int TokenType
		{
			get
			{
				SqlToken token = base.rootNode;
				// This walk must stay in step with TokenText and Initialize, which start from the
				// same node.
				token = base.rootNode.method_16();
				token = token.method_17();
				token = token.method_17();
				return token.method_0();
			}
		}
		internal string TokenText
		{
			get
			{
				SqlToken token = base.rootNode;
				token = base.rootNode.method_16();
				token = token.method_17();
				token = token.method_17();
				return token.method_2();
			}
		}
		internal string DisplayText
		{
			get
			{
				// For example, a TokenText of "SQRT" with joined text "x" gives "SQRT (x)".
				return this.TokenText + " (" + this.GetJoinedText() + ")";
			}
		}
		internal override void Initialize()
		{
			// These five steps must match the shape the parser gives a function call; a different
			// tree shape leaves firstNode on the wrong node.
			this.firstNode = this.rootNode.method_16();
			this.firstNode = this.firstNode.method_17();
			this.firstNode = this.firstNode.method_17();
			this.firstNode = this.firstNode.method_17();
			this.firstNode = this.firstNode.method_16();
		}
		/// <summary>
		/// The index in this array is the function code; FindFunctionIndex relies on this order
		/// matching the constants above, ending with TANH at 75.
		/// </summary>
		protected static string[] FunctionNames = new string[]
		{
			"ABS",
			"ACOS",
			"ASCII",
			"ASIN",
			"ATAN",
			"ATAN2",
			"BIT_LENGTH",
			"CEILING",
			"CHAR",
			"CHAR_LENGTH",
			"CHARACTER_LENGTH",
			"CONCAT",
			"CONVERT",
			"COS",
			"COT",
			"CURDATE",
			"CURRENT_DATE",
			"CURRENT_TIME",
			"CURRENT_TIMESTAMP",
			"CURTIME",
			"DATABASE",
			"DAYNAME",
			"DAYOFMONTH",
			"DAYOFWEEK",
			"DAYOFYEAR",
			"DEGREES",
			"DIFFERENCE",
			"EXP",
			"EXTRACT",
			"FLOOR",
			"HOUR",
			"IFNULL",
			"INSERT",
			"LCASE",
			"LEFT",
			"LENGTH",
			"LOCATE",
			"LOG",
			"LOG10",
			"LTRIM",
			"MINUTE",
			"MOD",
			"MONTH",
			"MONTHNAME",
			"NOW",
			"OCTET_LENGTH",
			"PI",
			"POSITION",
			"POWER",
			"QUARTER",
			"RADIANS",
			"RAND",
			"REPEAT",
			"REPLACE",
			"RIGHT",
			"ROUND",
			"RTRIM",
			"SECOND",
			"SIGN",
			"SIN",
			"SOUNDEX",
			"SPACE",
			"SQRT",
			"SUBSTRING",
			"TAN",
			"TIMESTAMPADD",
			"TIMESTAMPDIFF",
			"TRUNCATE",
			"UCASE",
			"USER",
			"WEEK",
			"YEAR",
			"ATANH",
			"COSH",
			"SINH",
			"TANH"
		};
	}
}
