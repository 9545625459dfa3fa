using System;
using System.Text;
using MiviTra.Parser;
using MiviTra.Common;


namespace JalroNia.Oracle {
	/// <summary>
	/// OracleEscapeTranslator.cs: translate native escapes into Oracle SQL
	/// </summary>

	class OracleEscapeTranslator : CommonEscapeTranslator {
		internal const string footprint = "$Revision:   1.7  $";
		
		// implement the abstract methods
		internal override int getTranslationNeeded(int escapeType){			
			int transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
			
			switch (escapeType) {
				case(BaseSQLTreeNode.NODE_DATE_ESCAPE):
				case(BaseSQLTreeNode.NODE_TIME_ESCAPE):
				case(BaseSQLTreeNode.NODE_TIMESTAMP_ESCAPE):
					transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					break;

				case(BaseSQLTreeNode.NODE_CALL_PROCEDURE_ESCAPE):
					transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					break;

				case(BaseSQLTreeNode.NODE_FUNCTION_ESCAPE):
					if (Session.ServerMajorVersionNumber == 8) {
						transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					} else {
						transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					}
					break;

				case(BaseSQLTreeNode.NODE_OUTER_JOIN_ESCAPE):
					transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					break;

				default:
					transNeeded = SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
					break;
			}
			
			return transNeeded;
		}
		
		/// <summary>
		/// Rewrites the join condition in place using the native "(+)" marker. A right outer join
		/// puts it before each equals sign, and a left outer join puts it once after the last token
		/// read. A full outer join returns before scanning, so its condition is left unchanged.
		/// </summary>
		internal override void insertOuterJoinOperator(StringBuilder joinCondition, int outerJoinType) {
			// do nothing for full outer join
			if (outerJoinType == CommonJoinEscape.NODE_FULL_OUTER_JOIN_OP){
				return;
			}

			// use an inner token scanner here
			BaseSQLScanner scanner = new BaseSQLScanner();
			// Single and double quotes are passed as the quote characters, so a quoted literal or
			// identifier arrives as one token, and an equals sign or parenthesis inside it is not
			// treated as an operator.
			scanner.setup(joinCondition.ToString(),'\'','"');
			BaseSQLToken token;
			//insertionPointer stores the total length of the literals we've read so far
			int insertionPointer=0; 
			


			// The scan stops at end of input or at the first token beginning with a closing
			// parenthesis, so only the text before that point is examined.
			while(true)
			{
				token = scanner.getNextToken();

				// some conditions when we stop reading
				if (token.Type == BaseSQLToken.EOF || token.Value[0]==')'){
					break;
				}

				// insertionPointer is the running sum of token lengths and is used as an offset
				// into joinCondition. This holds only while the scanner's tokens, joined together,
				// reproduce the scanned text exactly.
				insertionPointer+= token.Value.Length;

				// if an equals was read
				if (token.Value[0]=='='){
					// if right outer join, insert operator before the equals sign
					if (outerJoinType == CommonJoinEscape.NODE_RIGHT_OUTER_JOIN_OP){
						// At this point the pointer sits just past the equals sign, so
						// insertionPointer - 1 lands on the sign itself and the marker goes in
						// front of it.
						joinCondition.Insert(insertionPointer - 1, " (+) ");
						// The builder has grown by five characters, so the pointer is moved the
						// same amount to stay aligned with tokens read later from the unmodified
						// scanner input.
						insertionPointer += " (+) ".Length;
					}
				}
			}

			// if the left outer join, insert operator at the end of insertion
			if (outerJoinType == CommonJoinEscape.NODE_LEFT_OUTER_JOIN_OP)
			{
				// For "a.x = b.y" the result is "a.x = b.y (+)". The marker follows the last
				// operand read before a closing parenthesis or the end of the text.
				joinCondition.Insert(insertionPointer, " (+)");
			}
		}
		
		// Overload the abstract methods
		
		internal override String translateCallEscape(CommonCallEscape callEscape) {
			// The procedure name and its parameter text are joined with a single space, and no
			// call keyword or parentheses are added.
			return callEscape.ProcedureName + " " + callEscape.getAllParameters();
		}
		
		/// <summary>
		/// Builds a native date or timestamp literal from the escape's text fields, choosing the
		/// format mask by escape type. Any unrecognised type is treated as a timestamp.
		/// </summary>
		internal override String translateTimestampEscape(CommonTimestampEscape timestampEscape) {
			string timestampExpression;
			switch (timestampEscape.EscapeType) {
				case BaseSQLTreeNode.NODE_DATE_ESCAPE:
					timestampExpression = "to_date('" + timestampEscape.getDate() + "','YYYY-MM-DD')"; 
					break;
				
				case BaseSQLTreeNode.NODE_TIME_ESCAPE:
					// A time literal has no date part, so the current server date is prefixed
					// before conversion. "10:30:00" becomes today's date at 10:30:00.
					timestampExpression = "to_date(to_char(sysdate,'YYYY-MM-DD') || ' ' || '"+timestampEscape.getTime()+ "','YYYY-MM-DD HH24:MI:SS')"; 
					break;
				
				case BaseSQLTreeNode.NODE_TIMESTAMP_ESCAPE:
				default: {
					String secondsFraction = timestampEscape.getSecondsFraction();
					if (secondsFraction != null && secondsFraction.Length > 0) {
						// to_timestamp with an FF mask is used only when the server major version
						// is above 8. Version 8 and lower get to_date, which drops the fraction.
						if (Session.ServerMajorVersionNumber > 8) {
							timestampExpression = "to_timestamp('"+timestampEscape.getTimestamp()+"','YYYY-MM-DD HH24:MI:SS.FF')";
						} else {
							// Truncate the micro seconds portion
							string timestamp = timestampEscape.getTimestamp();
							// Cuts the text at its last dot. "2001-02-03 04:05:06.789" becomes
							// "2001-02-03 04:05:06". Reaching this branch requires a non-empty
							// fraction.
							timestampExpression = "to_date('" + timestamp.Substring(0, timestamp.LastIndexOf(".")) + "','YYYY-MM-DD HH24:MI:SS')";
						}
					} else {
						timestampExpression = "to_date('"+timestampEscape.getTimestamp()+"','YYYY-MM-DD HH24:MI:SS')";
					}
					break;
					}
			}

			return timestampExpression;
		}
		
		/// <summary>
		/// Maps a scalar function escape to native SQL text. getParameter is 1-based here, so
		/// getParameter(1) is arg0 in the pattern comments. Function types without a case pass
		/// through as their original escape text.
		/// </summary>
		internal override String translateFunctionEscape(CommonFunctionEscape esc) {
			
			String sqlFunction;

			switch (esc.FunctionType) {
				// {fn CHAR(arg0)} ==> chr(arg0)
				case (CommonFunctionEscape.CHAR) :
					sqlFunction = "chr(" + esc.getAllParameters() + ")";
					break;

				// {fn CEILING(arg0)} ==> ceil(arg0)
				case (CommonFunctionEscape.CEILING) :
					sqlFunction = "ceil(" + esc.getAllParameters() + ")";
					break;

				// {fn CONCAT(arg0,arg1)} ==> arg0 || arg1
				case (CommonFunctionEscape.CONCAT) :
					// Only the first two parameters are used, so any extra arguments are dropped.
					sqlFunction = esc.getParameter(1) + " || " + esc.getParameter(2);
					break;

				// {fn COT(arg0)} ==> 1/tan(arg0)
				case (CommonFunctionEscape.COT):         
					sqlFunction = "(1/tan(" + esc.getAllParameters() + "))";
					break;

				// {fn INSERT(arg0,arg1,arg2,arg3)} ==> substr(arg0,1,(arg1)-1) || arg3 || substr(arg0, (arg1)+(arg2))
				case (CommonFunctionEscape.INSERT) :
					// For INSERT('abcdef',2,3,'X') this produces substr('abcdef',1,1) || 'X' ||
					// substr('abcdef',5), which is "aXef". The parameters are wrapped in
					// parentheses so that expressions keep their precedence in the arithmetic.
					sqlFunction = "substr(" + esc.getParameter(1) + ",1,(" + esc.getParameter(2) + ")-1) || " + esc.getParameter(4)
						+ " || substr(" + esc.getParameter(1) + ", (" + esc.getParameter(2) + ")+(" + esc.getParameter(3) + "))";
					break;

				//{fn LCASE(cadr)} ==> lower(cadr)
				case (CommonFunctionEscape.LCASE) :
					sqlFunction = "lower(" + esc.getAllParameters() + ")";
					break;

				// {fn LEFT(arg0,arg1)} ==> substr(arg0,1,arg1)
				case (CommonFunctionEscape.LEFT) :
					sqlFunction = "substr(" + esc.getParameter(1) + ",1," + esc.getParameter(2) + ")";
					break;
				
				// {fin LENGTH(arg0)}
				case (CommonFunctionEscape.LENGTH) : 
					// Trailing blanks are trimmed before counting, so 'ab  ' has length 2.
					sqlFunction = "length(rtrim(" + esc.getAllParameters() + "))";
					break;

				// {fn LOCATE(arg1,arg0[,arg2])}
				case (CommonFunctionEscape.LOCATE):
					String startPos;
					// The start position defaults to 1 when there are fewer than three parameters.
					// Note that the escape's first and second arguments are swapped in the instr
					// call, because instr takes the searched string first.
					if (esc.ParameterCount < 3) {
						startPos = "1";
					} else {
						startPos = esc.getParameter(3).ToString();
					}

					sqlFunction = "instr(" + esc.getParameter(2) + "," + esc.getParameter(1) + "," + startPos + ")";
					break;
				
				// {fn LOG(arg0)} ==> ln(arg0)
				case (CommonFunctionEscape.LOG):
					sqlFunction = "ln(" + esc.getAllParameters() + ")";
					break;

				// {fn LOG10(arg0)} ==> log(10,arg0)
				case (CommonFunctionEscape.LOG10):
					sqlFunction = "log(10," + esc.getAllParameters() + ")";
					break;

				// {fn PI()} ==> literal value
				case (CommonFunctionEscape.PI):
					sqlFunction = "3.14159265358979";
					break;

				// {fn REPEAT(arg0, arg1)} ==> rpad(arg0, (arg1*length(rtrim(arg0))), arg0)
				case CommonFunctionEscape.REPEAT:
					// The pad length is the count times the trimmed length of arg0. REPEAT('ab',3)
					// pads to 6 characters and gives 'ababab'.
					sqlFunction = "rpad("+ esc.getParameter(1) + ",(" + esc.getParameter(2) + "*length(rtrim(" + esc.getParameter(1) + "))),"+ esc.getParameter(1) + ")";
					break;

				// {fn REPLACE(arg0,arg1,arg2)}
				case (CommonFunctionEscape.REPLACE) :
					sqlFunction = "replace(" + esc.getAllParameters() + ")";
					break;

				//{fin RIGHT(arg0,arg1)}
				case (CommonFunctionEscape.RIGHT) :
					// A negative start position counts from the end of the string, so
					// RIGHT('abcdef',2) gives 'ef'.
					sqlFunction = "substr(" + esc.getParameter(1) + ", -(" + esc.getParameter(2) + "))";
					break;

				// {fn SPACE(arg0)}
				case (CommonFunctionEscape.SPACE) :
					sqlFunction = "rpad(' '," + esc.getAllParameters()  + ")";
					break;

				// {fn SUBSTRING(arg0,arg1)}
				case (CommonFunctionEscape.SUBSTRING) :
					sqlFunction = "substr(" + esc.getAllParameters() + ")"; 
					break;

				// {fn TRUNCATE(arg0,arg1)} trunc(arg0, arg1)
				case (CommonFunctionEscape.TRUNCATE) :
					sqlFunction = "trunc(" + esc.getAllParameters() + ")";
					break;

				// {fn UCASE(arg0)} ==> upper(arg0)
				case (CommonFunctionEscape.UCASE) :
					sqlFunction = "upper(" + esc.getAllParameters() + ")";		
					break;

				// same syntax as native
				case (CommonFunctionEscape.ABS) :
				case (CommonFunctionEscape.ASCII) :
				case (CommonFunctionEscape.COS) :
				case (CommonFunctionEscape.EXP) :
				case (CommonFunctionEscape.FLOOR) :
				case (CommonFunctionEscape.LTRIM) :
				case (CommonFunctionEscape.MOD) :
				case (CommonFunctionEscape.POWER) :
				case (CommonFunctionEscape.ROUND) :
				case (CommonFunctionEscape.RTRIM) :
				case (CommonFunctionEscape.SIGN) :
				case (CommonFunctionEscape.SIN) :
				case (CommonFunctionEscape.SOUNDEX) :
				case (CommonFunctionEscape.SQRT) :
				case (CommonFunctionEscape.TAN) :
					// These names already match native functions, so only the letter case of the
					// escape's type text changes.
					sqlFunction = esc.FunctionTypeText.ToLower() + "(" + esc.getAllParameters() + ")"; 
					break;

				// ADDITIONAL HANDLING STARTS HERE:
				// Trap cases needing different Oracle syntax

				// {fn DAYOFMONTH(arg0)} ==> to_number(to_char(arg0,'DD'))
				case (CommonFunctionEscape.DAYOFMONTH) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'DD'))"; 
					break;

				// {fn DAYNAME(arg0)} ==> to_char(arg0,'fmDay'), 'fm' stands for 'fill mode'. 
				// This flag suppresses any padding that this format specifies, and effectively
				// strips spaces.
				case (CommonFunctionEscape.DAYNAME) :
					sqlFunction = "to_char(" + esc.getAllParameters() + ",'fmDay')"; 
					break;

				// {fn DAYOFWEEK(arg0)} ==> to_number(to_char(arg0,'D'))
				case (CommonFunctionEscape.DAYOFWEEK) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'D'))"; 
					break;

				// {fn DAYOFYEAR(arg0)} ==> to_number(to_char(arg0,'DDD'))
				case (CommonFunctionEscape.DAYOFYEAR) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'DDD'))"; 
					break;

				// {fn MONTHNAME(arg0)} ==> to_char(arg0,'fmMonth')
				case (CommonFunctionEscape.MONTHNAME):
					sqlFunction = "to_char(" + esc.getAllParameters() + ",'fmMonth')"; 
					break;

				// {fn HOUR (arg0)} ==> to_number(to_char(arg0,'HH24'))
				case (CommonFunctionEscape.HOUR) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'HH24'))"; 
					break;

				// {fn MINUTE (arg0)} ==> to_number(to_char(arg0,'MI'))
				case (CommonFunctionEscape.MINUTE) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'MI'))"; 
					break;

				// {fn MONTH (arg0)} ==> to_number(to_char(arg0,'MM'))
				case (CommonFunctionEscape.MONTH) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'MM'))"; 
					break;

				// {fn QUARTER (arg0)} ==> to_number(to_char(arg0,'Q'))
				case (CommonFunctionEscape.QUARTER) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'Q'))"; 
					break;

				// {fn SECOND (arg0)} ==> to_number(to_char(arg0,'SS'))
				case (CommonFunctionEscape.SECOND) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'SS'))"; 
					break;

				// {fn WEEK (arg0)} ==> to_number(to_char(arg0,'WW'))
				case (CommonFunctionEscape.WEEK) :
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'WW'))"; 
					break;

				// {fn YEAR (arg0)} ==> to_number(to_char(arg0,'SYYYY'))
				case (CommonFunctionEscape.YEAR) :
					// The SYYYY mask keeps the sign, so years before the common era convert to
					// negative numbers.
					sqlFunction = "to_number(to_char(" + esc.getAllParameters() + ",'SYYYY'))";	
					break;

				// {fn NOW()} ==> sysdate
				case (CommonFunctionEscape.NOW) :
					sqlFunction = "sysdate"; 
					break;

				// {fn CURDATE()} ==> trunc(sysdate,'J')
				case (CommonFunctionEscape.CURDATE) :
					// Truncating to the Julian day removes the time of day from sysdate.
					sqlFunction = "trunc(sysdate,'J')"; 
					break;

				// {fn IFNULL(arg0, arg1)} ==> nvl(arg0, arg1)
				case (CommonFunctionEscape.IFNULL) :
					sqlFunction = "nvl(" + esc.getAllParameters() + ")"; 
					break;

				// {fn USER()} ==> user
				// Oracle doesn't like user() after things like SELECT Statements
				case (CommonFunctionEscape.USER) :
					sqlFunction = "user"; 
					break;

				// {fn CONVERT (arg0, "SQL_TYPE")} ==> cast (arg0 as lower(SQL_TYPE))
				case (CommonFunctionEscape.CONVERT) :
					
					// The target type name is compared case-sensitively against the upper-case
					// names below. Any other name passes through, lower-cased.
					String sqlType = esc.getParameter(2).ToString();

					// DECIMAL always becomes decimal(8,4), with that fixed precision and scale.
					if (sqlType.Equals("DECIMAL")) {		//oracle SQL doesn't have typeName for DECIMAL or DOUBLE
						sqlType = "decimal(8,4)";
					} else if (sqlType.Equals("DOUBLE")) {
						sqlType = "float";
					} else if (sqlType.Equals("LONGVARCHAR")) { //oracle SQL doesn't have typeName for LONGVARCHAR and LONGVARBINARY
						sqlType = "clob";
					} else if (sqlType.Equals("LONGVARBINARY")) {
						sqlType = "blob";
					}

					// The value goes first and the type second, matching the escape's argument
					// order.
					sqlFunction = "cast(" + esc.getParameter(1) + " as " + sqlType.ToLower() + ")"; 
					break;

				default:
					sqlFunction = esc.FunctionText;
					break;
			}
			return sqlFunction;
		}

		/// <summary>
		/// The Session is present in the Command which is present in the parent EscapeTranslator class
		/// </summary>
		OracleSession Session {
			get {
				// This cast throws if the Command is not an OracleCommand.
				return ((OracleCommand)Command).Session;
			}
		}
	}
}
