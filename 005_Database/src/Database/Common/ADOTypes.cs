/*
 * Two internal helpers live here. WindowsUserId wraps a Windows account name so that it can serve
 * as a Hashtable key, with equality and hashing based on that name. ParsedValueReader fixes a
 * starting node of a parse tree in its constructor. Its Read methods pass a node to
 * NodeTextReader.a and return the string it gives back. They return null instead of letting an
 * exception from that call escape.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Timers;
using MiviTra.Parser;



namespace Database.Common
{
    /// <summary>
    /// Identify windows user uniquely for key of Hashtable
    /// </summary>
    internal class WindowsUserId {

      private string windowsUser;

      /// <summary>
      /// Shared instance whose name is null, so GetHashCode takes its null branch and returns 0.
      /// </summary>
      internal static readonly WindowsUserId Anonymous =
        new WindowsUserId(null);


      internal WindowsUserId(string name) {

        windowsUser = name;
      }



      /// <summary>
      /// An identical reference matches at once. Otherwise the names are compared with string ==,
      /// which is ordinal and case-sensitive, and treats two null names as equal.
      /// </summary>
      public override bool Equals(object value) {

        bool result = (this == Anonymous || this == value);
        if (!result && value != null) {

          WindowsUserId other = (WindowsUserId)value;
          result = ( windowsUser == other.Name);
        }
        return result;
      }



      public override int GetHashCode() {

        // A null name, as in Anonymous, hashes to 0 so hashing never dereferences null.
        if (windowsUser == null) return 0;
        return windowsUser.GetHashCode();
      }


      /// <summary>
      /// Obtain a WindowsUserId which represents the identity of the current 
      /// windows user.
      /// </summary>
      /// <returns></returns>
      internal static WindowsUserId Current() {

        string name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        WindowsUserId key = new WindowsUserId(name);
        return key;
      }

      internal string Name 
      {
        get { return windowsUser; }
      }
    }


    /// <summary>
    /// Reads the text of values from parsed nodes.
    /// </summary>
    internal class ParsedValueReader : TokenReaderBase
    {
          internal const string RevisionTag = "$Revision:   1.2.4.0  $";
          internal const int ItemKindFirst = 1036;
          internal const int ItemKindSecond = 1037;
          internal const int ItemKindThird = 1035;

          private ParseContext startNode;
          private ParseContext secondNode;
          private ParseContext thirdNode;
          private int position;
          private ParseContext valueNode;
          private ParseContext sourceNode;
          private bool firstFlag = true;
          private bool secondFlag = true;

          /// <summary>
          /// The start node comes from calling b on the given context and then aef twice. Each call
          /// works on the previous result, so the order of the three steps cannot be changed.
          /// </summary>
          internal ParsedValueReader (ParseContext s) : base (s)
          {
              startNode = s.b();
              startNode = startNode.aef();
              startNode = startNode.aef();
          }

          /// <summary>
          /// True for exactly the three ItemKind constants; any other kind value gives false.
          /// </summary>
          private bool IsItemKind (int kind)
          {
              return kind == ItemKindThird || kind == ItemKindFirst || kind == ItemKindSecond;
          }

          /// <summary>
          /// Null comes back both when there is no value node and when reading its text throws, so
          /// a caller cannot tell the two cases apart.
          /// </summary>
          internal string ReadValue ()
          {
              if (valueNode == null)
              {
                  return null;
              }
              try
              {
                  return NodeTextReader.a(valueNode, false);
              }
              catch (Exception)
              {
                  return null;
              }
          }

          internal int GetPosition ()
          {
              return position;
          }

          internal string ReadSourceText ()
          {
              ParseContext node = sourceNode.b();
              try
              {
                  return NodeTextReader.a(node, false);
              }
              catch (Exception)
              {
                  return null;
              }
          }

          /// <summary>
          /// Goes one step further than ReadSourceText, through an extra aef, and returns null when
          /// that step yields no node.
          /// </summary>
          internal string ReadFinalText ()
          {
              ParseContext node = sourceNode.b();
              node = node.aef();
              if (node == null)
              {
                  return null;
              }
              try
              {
                  return NodeTextReader.a(node, false);
              }
              catch (Exception)
              {
                  return null;
              }
          }

    }
}
