/*
 * Holds the literal of a date, time or timestamp escape and slices it into fields. The constructor
 * takes the text of the node two siblings after escapeRoot's leftmost child and strips its outer
 * characters. After that, each getter cuts fixed offsets chosen by the base class's EscapeType. An
 * escape type that a getter does not handle gives null.
 */
namespace MiviTra.Common
{
   using System;
   using MiviTra.Parser;

   /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/CommonTimestampEscape/*'/>
   ///<exclude/>
   ///<internalonly/>
   internal class CommonTimestampEscape : CommonEscape
   {
      internal const string footprint = "$Revision:   1.2  $";

      private string m_value;
   
      internal CommonTimestampEscape(BaseSQLTreeNode escapeRoot) : base(escapeRoot)
      {
         m_value = "";
         BaseSQLTreeNode node = escapeRoot;
          
         node = escapeRoot.leftMostChild();   // now the escape node
         node = node.getRightSibling();        // move to next sibling 
         node = node.getRightSibling();        // move to next sibling
      
         m_value = node.Value;
         // Must run exactly once, because each call drops another leading and trailing character.
         validateValue();
      }  

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/validateValue/*'/>
      internal void validateValue() 
      {
         // Keeps everything between the first and last characters, so a quoted '2001-02-03'
         // becomes 2001-02-03; text shorter than two characters makes Substring throw.
         m_value = m_value.Substring(1, m_value.Length-2);
      }  

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getYear/*'/>
      internal string getYear() 
      { 
         string val;
         // DATE and TIMESTAMP share the leading yyyy-mm-dd layout, so both use the same offsets:
         // in 2001-02-03 04:05:06.789 the year is characters 0 to 3, the month 5 to 6 and the day
         // 8 to 9.
         if (DATE == EscapeType)
            val = m_value.Substring(0,4);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(0,4);
         else
            val = null;
          
         return val;
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getMonth/*'/>
      internal string getMonth() { 
         string val;
         if (DATE == EscapeType)
            val = m_value.Substring(5,2);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(5,2);
         else
            val = null;
          
         return val; 
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getDay/*'/>
      internal string getDay() { 
         string val;
         if (DATE == EscapeType)
            val = m_value.Substring(8,2);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(8,2);
         else
            val = null;
          
         return val; 
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getHour/*'/>
      internal string getHour() { 
         string val;
         // A TIME value starts with the hour, so in 04:05:06 the hour, minutes and seconds start
         // at 0, 3 and 6. In a TIMESTAMP the time follows the date and a separator, which shifts
         // them to 11, 14 and 17. No length is checked, so a shorter literal makes Substring
         // throw.
         if (TIME == EscapeType)
            val = m_value.Substring(0,2);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(11,2);
         else
            val = null;
          
         return val; 
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getMinutes/*'/>
      internal string getMinutes() { 
         string val;
         if (TIME == EscapeType)
            val = m_value.Substring(3,2);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(14,2);
         else
            val = null;
          
         return val; 
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getSeconds/*'/>
      internal string getSeconds() { 
         string val;
         if (TIME == EscapeType)
            val = m_value.Substring(6,2);
         else if (TIMESTAMP == EscapeType)
            val = m_value.Substring(17,2);
         else
            val = null;
          
         return val; 
      }

      // .n
      internal string getSecondsFraction()
      { 
         string val;

         // Does not look at EscapeType, and the fraction keeps its dot: 04:05:06.789 gives .789,
         // while a dot at index 0 or no dot gives null.
         int i = m_value.IndexOf('.');
         if (i > 0)
            val = m_value.Substring(i, m_value.Length-i);
         else
            val = null;
         return val;
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getTimestamp/*'/>
      internal string getTimestamp() { return m_value; }
      
      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getTime/*'/>
      internal string getTime() { return m_value; }
      
      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonTimestampEscape/getDate/*'/>
      internal string getDate() { return m_value; }
   }
}
