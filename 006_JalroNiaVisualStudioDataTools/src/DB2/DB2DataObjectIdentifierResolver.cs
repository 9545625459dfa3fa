/*
 * Expands partial DB2 object identifiers to the full part count for a type, and contracts full
 * ones back, using the connection's default catalog and schema. Both directions get the part count
 * from GetIdentifierLength, which the identifier converter also uses when splitting strings. A
 * type name it does not know gives -1, which leads to NotSupportedException. Shorter arrays are
 * right-aligned, so the missing parts are always the leading ones. Expansion fills empty leading
 * slots with the defaults, and contraction clears leading slots that match them.
 */
using System;
using Microsoft.VisualStudio.Data;

using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2DataObjectIdentifierResolver : DataObjectIdentifierResolver
    {
        /// <summary>
        /// Supplies DefaultCatalog, DefaultSchema and the comparer used in contraction; these
        /// values are read on every call, not cached.
        /// </summary>
        DataConnection m_connection;

        public DB2DataObjectIdentifierResolver(DataConnection connection)
        {
            m_connection = connection;
        }        

        protected override object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            object[] return_value = null;

            int length = GetIdentifierLength(typeName);
            if (length == -1)
                throw new NotSupportedException(); 

            return_value = new object[length];

            if (partialIdentifier != null)
            {
                // A partial identifier with more parts than the type allows cannot be aligned, so
                // it is rejected.
                if (partialIdentifier.Length > length)
                    throw new InvalidOperationException();
                // Right-aligns the parts: a Column (length 3) with ["T1","C1"] is copied from
                // index 1, giving [null,"T1","C1"].
                partialIdentifier.CopyTo(return_value,
                    length - partialIdentifier.Length);
            }

            // Any non-string value in slot 0, null included, becomes the default catalog; in the
            // example this gives [DefaultCatalog,"T1","C1"].
            if (length > 0 && !(return_value[0] is String))
            {
                return_value[0] = m_connection.SourceInformation["DefaultCatalog"] as String;
            }
            // Slot 1 is replaced only when it is not a string, so "T1" in the example is kept.
            if (length > 1 && !(return_value[1] is String))
            {
                return_value[1] = m_connection.SourceInformation["DefaultSchema"] as String;
            }

            if (CommonTrace.Level > 0)
            {

                CommonTrace.TraceInformation(
                    "{0} = QuickExpandIdentifier(type:{1}, partialIdentifier: {2})", 
                    CommonTrace.GetList(return_value), typeName,
                    CommonTrace.GetList(partialIdentifier));
            }

            return return_value;
        } 

        protected override object[] QuickContractIdentifier(string typeName, object[] fullIdentifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            // Empty and User identifiers have no catalog or schema slots to clear, so the base
            // class handles them.
            if (typeName == "" || typeName == "User")
                return base.QuickContractIdentifier(typeName, fullIdentifier);

            object[] return_value = null;

            // get qualified name length
            int length = GetIdentifierLength(typeName);
            if (length == -1)
                throw new NotSupportedException();

            return_value = new object[length];
            if (fullIdentifier != null)
            {
                fullIdentifier.CopyTo(return_value, length - fullIdentifier.Length);
            }

            // clean up catalog name for the object
            if (return_value.Length > 0 && return_value[0] != null)
            {
                String default_catalog = m_connection.SourceInformation["DefaultCatalog"] as String;
                // The connection's comparer decides whether the catalog matches the default, so
                // its own comparison rules apply; a match is dropped from the contracted
                // identifier.
                if (m_connection.ObjectItemComparer.Compare("", return_value, 0, default_catalog) == 0)
                    return_value[0] = null;
            }

            // clean up schema name for the object
            if (return_value.Length > 1 && return_value[1] != null)
            {
                String default_schema = m_connection.SourceInformation["DefaultSchema"] as String;
                // The schema is cleared the same way, leaving only the parts that differ from the
                // connection defaults.
                if (m_connection.ObjectItemComparer.Compare("", return_value, 1, default_schema) == 0)
                    return_value[1] = null;
            }

            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation(
                    "{0} = QuickContractIdentifier(type:{1},  fullIdentifier: {2})",
                    CommonTrace.GetList(return_value), typeName, 
                    CommonTrace.GetList(fullIdentifier));
            }

            return return_value;
        }

        internal static int GetIdentifierLength(string typeName)
        {
            // get qualified name length
            switch (typeName)
            {
                case (""):
                    return 0;
                case ("User"):
                    return 1;                
                case ("Table"):
                case ("View"):
                case ("Procedure"):
                case ("Function"):
                    return 2; 
                case ("Column"):
                case ("Index"):
                case ("ForeignKey"):
                case ("ViewColumn"):
                case ("ProcedureParameter"):
                case ("FunctionParameter"):
                case ("Trigger"):
                    return 3;
                case ("IndexColumn"):
                case ("ForeignKeyColumn"):
                    return 4;
                // -1 marks an unsupported type; each caller in these files throws
                // NotSupportedException when it sees it.
                default:
                    return -1;
            }

        }
    }
}
