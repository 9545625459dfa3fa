/*
 * Reads a scalar function escape out of a parsed SQL tree and maps function names to integer
 * codes. The static lookup turns a name into its position in scalarFunctionNames, and the integer
 * constants are set to those same positions, so a lookup result can be compared with a constant
 * directly. The instance members walk fixed sibling positions under escapeRoot: the name node sits
 * two siblings after the leftmost child, and the parameter list hangs under the node one further
 * along. FunctionText joins the name text with the parameter text that the base class builds,
 * starting from the node that setLeftmostparameter picks.
 */
namespace MiviTra.Common
{
   using System;
   using MiviTra.Parser;

   /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonFunctionEscape/CommonFunctionEscape/*'/>
   ///<exclude/>
   ///<internalonly/>
   internal class CommonFunctionEscape : CommonEscapeParameterList
   {
      internal const string footprint = "$Revision:   1.5  $";

      /// <summary>
      /// Set to -1, so it differs from every array index and from UNKNOWN.
      /// </summary>
      internal const int NONE = -1;

      /// <summary>
      /// Each value equals the index of the same name in scalarFunctionNames, which is what lets
      /// validateScalarFunctionName return these codes; adding or reordering a name means changing
      /// both lists together.
      /// </summary>
      internal const int ABS = 0;
      internal const int ACOS = 1;
      internal const int ASCII = 2;
      internal const int ASIN = 3;
      internal const int ATAN = 4;
      internal const int ATAN2 = 5;
      internal const int BIT_LENGTH = 6;
      internal const int CEILING = 7;
      internal const int CHAR = 8;
      internal const int CHAR_LENGTH = 9;
      internal const int CHARACTER_LENGTH = 10;
      internal const int CONCAT = 11;
      internal const int CONVERT = 12;
      internal const int COS = 13;
      internal const int COT = 14;
      internal const int CURDATE = 15;
      internal const int CURRENT_DATE = 16;
      internal const int CURRENT_TIME = 17;
      internal const int CURRENT_TIMESTAMP = 18;
      internal const int CURTIME = 19;
      internal const int DATABASE = 20;
      internal const int DAYNAME = 21;
      internal const int DAYOFMONTH = 22;
      internal const int DAYOFWEEK = 23;
      internal const int DAYOFYEAR = 24;
      internal const int DEGREES = 25;
      internal const int DIFFERENCE = 26;
      internal const int EXP = 27;
      internal const int EXTRACT = 28;
      internal const int FLOOR = 29;
      internal const int HOUR = 30;
      internal const int IFNULL = 31;
      internal const int INSERT = 32;
      internal const int LCASE = 33;
      internal const int LEFT = 34;
      internal const int LENGTH = 35;
      internal const int LOCATE = 36;
      internal const int LOG = 37;
      internal const int LOG10 = 38;
      internal const int LTRIM = 39;
      internal const int MINUTE = 40;
      internal const int MOD = 41;
      internal const int MONTH = 42;
      internal const int MONTHNAME = 43;
      internal const int NOW = 44;
      internal const int OCTET_LENGTH = 45;
      internal const int PI = 46;
      internal const int POSITION = 47;
      internal const int POWER = 48;
      internal const int QUARTER = 49;
      internal const int RADIANS = 50;
      internal const int RAND = 51;
      internal const int REPEAT = 52;
      internal const int REPLACE = 53;
      internal const int RIGHT = 54;
      internal const int ROUND = 55;
      internal const int RTRIM = 56;
      internal const int SECOND = 57;
      internal const int SIGN = 58;
      internal const int SIN = 59;
      internal const int SOUNDEX = 60;
      internal const int SPACE = 61;
      internal const int SQRT = 62;
      internal const int SUBSTRING = 63;
      internal const int TAN = 64;
      internal const int TIMESTAMPADD = 65;
      internal const int TIMESTAMPDIFF = 66;
      internal const int TRUNCATE = 67;
      internal const int UCASE = 68;
      internal const int USER = 69;
      internal const int WEEK = 70;
      internal const int YEAR = 71;
      /// <summary>
      /// The hyperbolic names come after YEAR rather than in alphabetical order, taking indices 72
      /// to 75, the last four slots of the array.
      /// </summary>
      internal const int ATANH = 72;
      internal const int COSH = 73;
      internal const int SINH = 74;
      internal const int TANH = 75;
      /// <summary>
      /// Returned by the lookup when no name matches; 99 lies above the highest index, 75.
      /// </summary>
      internal const int UNKNOWN = 99;

      internal CommonFunctionEscape(BaseSQLTreeNode escapeRoot) : base(escapeRoot)
      {

      }

      /// <summary>
      /// Does a linear, case-insensitive search and returns the first matching index, so "atan2"
      /// and "ATAN2" both give 5 (ATAN2), while a name not in the table gives UNKNOWN. Because
      /// String.Compare orders null below any string, a null name also gives UNKNOWN.
      /// </summary>
      internal static int validateScalarFunctionName(string value)
      {
         int t = UNKNOWN;

         for (int i = 0; i < scalarFunctionNames.Length; i++)
            if (0 == String.Compare(value, scalarFunctionNames[i],true))
            {
               t = i;
               break;
            }

         return t;
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonFunctionEscape/getFunctionType/*'/>
      internal int FunctionType
      {
         // Takes the same path as FunctionTypeText to the name node, but returns that node's Type
         // instead of its text.
         get 
         {
              BaseSQLTreeNode qpr = escapeRoot;
          
              qpr = escapeRoot.leftMostChild();   // now the FUNCTION node
              qpr = qpr.getRightSibling();        // move to next sibling 
              qpr = qpr.getRightSibling();        // move to next sibling 
                                                  // the FUNCTION NAME        
              return qpr.Type;
         }           
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonFunctionEscape/getFunctionTypeText/*'/>
      internal string FunctionTypeText
      {
         get 
         {
            BaseSQLTreeNode qpr = escapeRoot;
          
            qpr = escapeRoot.leftMostChild();   // now the FUNCTION node
            qpr = qpr.getRightSibling();        // move to next sibling 
            qpr = qpr.getRightSibling();        // move to next sibling 
                                                // the FUNCTION NAME        
            return qpr.Value;
         }           
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonFunctionEscape/getFunctionText/*'/>
      internal string FunctionText
      {
         get 
         {
            // Puts a space before the opening parenthesis: with the name text CONCAT and a
            // parameter text of a,b the result is CONCAT (a,b).
            return FunctionTypeText + " (" + base.getAllParameters() + ")";
         }           
      }
      
      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonFunctionEscape/setLeftmostparameter/*'/>
      internal override void setLeftmostparameter()
      {
         // Overrides the base hook that positions leftmostParameter. It walks three siblings past
         // the FUNCTION node, which is one further than the name node, and then steps down to that
         // node's first child, the first PARAMETERS node.
         leftmostParameter = escapeRoot.leftMostChild();       // move to FUNCTION node
         leftmostParameter = leftmostParameter.getRightSibling();        // move to next sibling 
         leftmostParameter = leftmostParameter.getRightSibling();        // move to next sibling 
         leftmostParameter = leftmostParameter.getRightSibling();        // move to next sibling 
         leftmostParameter = leftmostParameter.leftMostChild();          // move to first   PARAMETERS node
      }
                        
      /// <summary>
      /// Position in this array is the function code, so the order must stay in step with the
      /// constants above.
      /// </summary>
      protected static string[] scalarFunctionNames 
         = { "ABS",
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
             "TANH"};
   }
}
