/*
 * Expands partial SQL Server identifiers to full length and contracts full ones back, using the
 * connection's default catalog and schema. Both directions get the part count for the object type
 * from GetIdentifierLength, which the converter's SplitIntoParts also uses. Both right-align the
 * given parts, so missing leading parts become null. Expansion fills null leading parts with the
 * defaults, and contraction sets leading parts to null when the connection's item comparer finds
 * them equal to the defaults.
 */
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    class SQLServerDataObjectIdentifierResolver : DataObjectIdentifierResolver
    {
        DataConnection m_connection;

        public SQLServerDataObjectIdentifierResolver(DataConnection connection)
        {
            m_connection = connection;
        }

        protected override object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier)
        {
            if (typeName == null)
                throw new System.ArgumentNullException("typeName");

            object[] fullIdentifier = null;

            // See also:
            //   SQLServerDataObjectSupport.xml

            int len = GetIdentifierLength(typeName);
            if (len == -1) throw new System.NotSupportedException();

            // Parts are right-aligned. For a Table, which has 3 parts, the partial ["Orders"]
            // becomes [null, null, "Orders"], and the defaults then make it [DefaultCatalog,
            // DefaultSchema, "Orders"]. A null partial identifier leaves every part null before
            // the defaults are applied.
            fullIdentifier = new object[len];

            if (partialIdentifier != null)
            {
                // More parts than the type allows cannot be aligned, so this is rejected.
                if (partialIdentifier.Length > len)
                    throw new System.InvalidOperationException();

                partialIdentifier.CopyTo(fullIdentifier, len - partialIdentifier.Length);
            }

            // if identifier's 0th part is null, substitute default DATABASE
            if (len > 0 && !(fullIdentifier[0] is string))
            {
                // Any non-string value here is replaced, not only null. The result is null if the
                // connection's default catalog is not a string.
                fullIdentifier[0] = m_connection.SourceInformation["DefaultCatalog"] as string;
            }

            // if identifier's 1st part is null, substitute default SCHEMA
            if (len > 1 && !(fullIdentifier[1] is string))
            {
                fullIdentifier[1] = m_connection.SourceInformation["DefaultSchema"] as string;
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = QuickExpandIdentifier(type:{1}, partialIdentifier: {2})", CommonTrace.GetList(fullIdentifier), typeName, CommonTrace.GetList(partialIdentifier));

            return fullIdentifier;
        }

        protected override object[] QuickContractIdentifier(string typeName, object[] fullIdentifier)
        {
            if (typeName == null)
                throw new System.ArgumentNullException("typeName");

            // The root type and User are left to the base contraction.
            if (typeName == "" || typeName == "User")
                return base.QuickContractIdentifier(typeName, fullIdentifier);

            object[] partialIdentifier = null;

            // We may need to contract by qualifying one or more identifier parts
            // with null if it is optionally qualified (with default values).
            // This may not be the case for every implementation.


            int len = GetIdentifierLength(typeName);
            if (len == -1)
                throw new System.NotSupportedException();

            partialIdentifier = new object[len];

            // Right-aligns the full identifier the same way as expansion. A null one leaves every
            // part null, and then neither default check below applies.
            if (fullIdentifier != null)
                fullIdentifier.CopyTo(partialIdentifier, len - fullIdentifier.Length);

            // if the first part is the default CATALOG, contract that part to null
            if (partialIdentifier.Length > 0 && partialIdentifier[0] != null)
            {
                string defaultCatalogName = m_connection.SourceInformation["DefaultCatalog"] as string;
                // Uses the connection's item comparer with an empty type name and part index 0, so
                // the match follows that comparer's rules rather than plain string equality. For
                // example ["Sales", "dbo", "Orders"], with defaults Sales and dbo, contracts to
                // [null, null, "Orders"].
                if (m_connection.ObjectItemComparer.Compare("", partialIdentifier, 0, defaultCatalogName) == 0)
                    partialIdentifier[0] = null;
            }

            // if the second part is the default SCHEMA, contract that part to null
            if (partialIdentifier.Length > 1 && partialIdentifier[1] != null)
            {
                string defaultSchemaName = m_connection.SourceInformation["DefaultSchema"] as string;
                // Runs after the catalog step, so partialIdentifier[0] may already be null when
                // the comparer sees it.
                if (m_connection.ObjectItemComparer.Compare("", partialIdentifier, 1, defaultSchemaName) == 0)
                    partialIdentifier[1] = null;
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = QuickContractIdentifier(type:{1},  fullIdentifier: {2})", CommonTrace.GetList(partialIdentifier), typeName, CommonTrace.GetList(fullIdentifier));

            return partialIdentifier;
        }

        /// <summary>
        /// Maps an object type name to its number of identifier parts: 0 for the root type "", 1
        /// for User, 3 for catalog, schema and name, 4 for members such as columns, parameters and
        /// triggers, and 5 for index and foreign key columns. An unknown name gives -1, which the
        /// callers in these files turn into NotSupportedException.
        /// </summary>
        internal static int GetIdentifierLength(string typeName)
        {
            // See also:
            //   SQLServerDataObjectSupport.xml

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
                case "TableTrigger":
                case "ViewTrigger":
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
