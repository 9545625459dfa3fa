namespace MiviTra.Common
{
   using System;
   using MiviTra.Parser;

   /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonExtensionEscape/CommonExtensionEscape/*'/>
   ///<exclude/>
   ///<internalonly/>
   internal class CommonExtensionEscape : CommonEscape
   {
      internal const string footprint = "$Revision:   1.1  $";

      /// <summary>
      /// Reads fixed child positions under escapeRoot; the tree shape must match what the accessors
      /// below walk or getRightSibling may return null.
      /// </summary>
      internal CommonExtensionEscape(BaseSQLTreeNode escapeRoot) : base(escapeRoot)
      {
      }

      /// <summary>
      /// Only ROWSETSIZE is accepted, compared case-insensitively; any other name returns false.
      /// </summary>
      internal static bool validateExtensionName(string name)
      {
         if (0 == String.Compare(name, "ROWSETSIZE", true))
            return true;
         else
            return false;
      }

      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonExtensionEscape/getExtensionName/*'/>
      internal string ExtensionName
      {
         get 
         {
            BaseSQLTreeNode qpr = escapeRoot;
          
            // The name is the third child: the EXTENSION node, one sibling, then the name.
            qpr = escapeRoot.leftMostChild();   // now the EXTENSION node
            qpr = qpr.getRightSibling();        // move to next sibling 
            qpr = qpr.getRightSibling();        // move to next sibling 
                                                // the EXTENSION NAME        
            return qpr.Value;
         }           
      }


      /// <include file='doc/CMXMLReferences.xml' path='OLE/INT/J/CommonExtensionEscape/getExtensionValue/*'/>
      internal string ExtensionValue
      {
         get
         {
            BaseSQLTreeNode qpr = escapeRoot;

            // The value is the fourth child, one sibling past the extension name.
            qpr = escapeRoot.leftMostChild();   // now the EXTENSION node
            qpr = qpr.getRightSibling();        // move to next sibling 
            qpr = qpr.getRightSibling();        // move to next sibling 
            qpr = qpr.getRightSibling();        // move to next sibling 
            // EXTENSION VALUE        
            return qpr.Value;
         }
      }
   }
}
