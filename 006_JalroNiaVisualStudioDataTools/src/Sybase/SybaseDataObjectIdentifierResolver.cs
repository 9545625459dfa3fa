/*
 * Converts object identifiers between partial and full forms for the object types known to
 * GetIdentifierLength, with the held connection supplying the default catalog and schema.
 * QuickExpandIdentifier right-aligns the given parts in an array of the type's full length and
 * fills empty catalog and schema slots from the connection's source information.
 * QuickContractIdentifier does the reverse, nulling those slots when they match the defaults
 * according to the connection's ObjectItemComparer.
 */
using System;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.Sybase

{
    internal class SybaseDataObjectIdentifierResolver : DataObjectIdentifierResolver
	{
        private DataConnection m_connection;

		public SybaseDataObjectIdentifierResolver(DataConnection connection)
		{
			
			m_connection = connection;
		}

        /// <summary>
        /// Example: for "Column" (length 4) and partial {"T","C"}, the parts land at indexes 2 and
        /// 3, and indexes 0 and 1 get the default catalog and schema, giving {cat, schema, "T",
        /// "C"}.
        /// </summary>
        protected override object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier)
        {
            if (typeName == null) { throw new ArgumentNullException("typeName"); }

            object[] fullIdentifier = null;

            // get expected length of this type's identifier
            int identifierLength = GetIdentifierLength(typeName);
            // Unknown type names get -1 from GetIdentifierLength and are rejected here rather than
            // producing an array of invalid size.
            if (identifierLength == -1) { throw new NotSupportedException(); }

            // create the new id
            fullIdentifier = new object[identifierLength];

            // copy the partial identifier into the rightmost positions
            if (partialIdentifier != null)
            {
                // A partial identifier longer than the type's full length cannot be right-aligned,
                // so it is refused.
                if (partialIdentifier.Length > identifierLength) { throw new InvalidOperationException(); }
                partialIdentifier.CopyTo(fullIdentifier, identifierLength - partialIdentifier.Length);
            }

            // patch missing identifier parts, starting from the root type
            if (identifierLength > 0 && !(fullIdentifier[0] is string))
            {
                // catalog
                fullIdentifier[0] = m_connection.SourceInformation["DefaultCatalog"] as string;
            }

            // A non-string slot, null included, is overwritten, and the catalog slot above is
            // handled the same way. A default that is missing or not a string leaves the slot null
            // because of the "as string" cast.
            if (identifierLength > 1 && !(fullIdentifier[1] is string))
            {
                // schema
                fullIdentifier[1] = m_connection.SourceInformation["DefaultSchema"] as string;
            }

            if (CommonTrace.Level > 0) CommonTrace.TraceInformation("{0} = QuickExpandIdentifier(type:{1}, " +
                "partialIdentifier: {2})", CommonTrace.GetList(fullIdentifier), typeName, CommonTrace.GetList
                (partialIdentifier));
            return fullIdentifier;

        }

        protected override object[] QuickContractIdentifier(string typeName, object[] fullIdentifier)
        {
            if (typeName == null) { throw new ArgumentNullException("typeName"); }
            // The root ("") and "User" identifiers have no catalog or schema slot to contract, so
            // the base behaviour is used.
            if (typeName == "" || typeName == "User") { return base.QuickContractIdentifier(typeName, fullIdentifier); }

            object[] partialIdentifier = null;

            // get expected length of this type's identifier
            int identifierLength = GetIdentifierLength(typeName);
            if (identifierLength == -1) { throw new NotSupportedException(); }

            // create the new id
            partialIdentifier = new object[identifierLength];

            // copy in the array contents
            if (fullIdentifier != null) { fullIdentifier.CopyTo(partialIdentifier, identifierLength - fullIdentifier.Length); }

            // apply contractions as needed
            // e.g. null default catalog
            if (partialIdentifier.Length > 0 && partialIdentifier[0] != null)
            {
                string cat = m_connection.SourceInformation["DefaultCatalog"] as string;
                // Comparison goes through the connection's comparer, so its casing and culture
                // rules decide what counts as the default. A match is dropped to null so the
                // caller sees the shorter, default-relative form.
                if (m_connection.ObjectItemComparer.Compare("", partialIdentifier, 0, cat) == 0)
                {
                    partialIdentifier[0] = null;
                }
            }

            if (partialIdentifier.Length > 1 && partialIdentifier[1] != null)
            {
                // e.g. null default schema

                string schema = m_connection.SourceInformation["DefaultSchema"] as string;
                if (m_connection.ObjectItemComparer.Compare("", partialIdentifier, 1, schema) == 0)
                {
                    partialIdentifier[1] = null;
                }
            }

            if (CommonTrace.Level > 0) CommonTrace.TraceInformation("{0} = QuickContractIdentifier(type:{1}, " +
                " fullIdentifier: {2})", CommonTrace.GetList(partialIdentifier), typeName, CommonTrace.GetList(fullIdentifier));
            return partialIdentifier;

        }

        /// <summary>
        /// Number of parts in each type's identifier, with catalog first and schema second. "Table"
        /// has 3 and "IndexColumn" has 5, and -1 marks an unknown type, which both quick methods
        /// turn into NotSupportedException.
        /// </summary>
        internal static int GetIdentifierLength(string typeName)
        {
            switch (typeName)
            {
                case "":
                    return 0;

                case "User":
                    return 1;

                case "Table":
                case "View":
                case "Procedure":
                case "Function":
                    return 3;

                case "Column":
                case "Index":
                case "ForeignKey":
                case "ViewColumn":
                case "ProcedureParameter":
                case "FunctionParameter":
                case "Trigger":
                    return 4;

                case "IndexColumn":
                case "ForeignKeyColumn":
                    return 5;

                default:
                    return -1;
            }

        }

    }
}
