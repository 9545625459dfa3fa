using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;
using JalroNia.VisualStudio.DataTools.SQLServer;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// Class that implements translations to 'canonicalize' object identifiers from identifiers that may not 
	// be fully qualified into as complete an identifier as possible.
	// For example: expanding a table name like "mytable" to  "mysch".mytable, when the database
	// diagrams feature is saving canonical table names to the .vsd file.
    internal class OracleDataObjectIdentifierResolver : DataObjectIdentifierResolver
   {
        private DataConnection m_connection;

        // @doc INTERNAL
        // @mfunc constructor
        // @ rvalue | OracleDataObjectIdentifierResolver | OracleDataObjectIdentifierResolver | |
        public OracleDataObjectIdentifierResolver(DataConnection connection)
        {
            m_connection = connection;
        }

        // @doc EXTERNAL
        // @mfunc object[] | OracleDataObjectIdentifierResolver | QuickContractIdentifier | Contract the identifier for the | 
        // Takes a fully qualified identifier and removes unnecessary parts from it, such as the default schema and 
        // database parts, if possible. The parameters are: The <c>typeName</c> parameter specifies the type of 
        // item to contract the identifier for. The <c>fullIdentifier</c> parameter specifies the identifier to 
        // contract if possible. The @rvalue is the contracted identifier.
        protected override object[] QuickContractIdentifier(string typeName, object[] fullIdentifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            // The root and "User" already have no schema to drop, so the base class handles them.
            if (typeName == "" || typeName == "User")
            {
                // a typeName of "" is a root item, cannot contract any further.
                return base.QuickContractIdentifier(typeName, fullIdentifier);
            }

            // The result always has exactly the type's depth. A shorter input is right-aligned, so
            // the missing leading parts stay null.
            int identifierLength = GetIdentifierLength(typeName);
            if (identifierLength == -1)
                throw new NotSupportedException();
               
            // An input longer than the depth makes CopyTo throw, because the start index becomes
            // negative.
            object[] result = new object[identifierLength];

            if (fullIdentifier != null)
                fullIdentifier.CopyTo(result, result.Length - fullIdentifier.Length);

            // The leading part is the schema. It is dropped when it equals the connection's
            // default schema, compared case-sensitively.
            if (result.Length > 0 && result[0] != null)
            {
                string defaultSchema = m_connection.SourceInformation["DefaultSchema"] as string;
                if (m_connection.ObjectItemComparer.Compare("", result, 0, defaultSchema) == 0)
                    result[0] = null;
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = QuickContractIdentifier(type:{1},  fullIdentifier: {2})",
                    CommonTrace.GetList(result), typeName, CommonTrace.GetList(fullIdentifier));
            return result;
        }

        // @doc EXTERNAL
        // @mfunc object[] | OracleDataObjectIdentifierResolver | QuickExpandIdentifier | Expand the identifier for the | 
        // Takes an identifier for an object of the specified type and completes any parts that are unspecified or 
        // missing, returning the complete identifier. Usually, the parts that are supplied default to the current 
        // values. For example, if a UDT has parts: user, schema and type name and none are supplied, the complete 
        // identifier would be the UDT in the current connection user and current schema. The parameters are: 
        // The <c>typeName</c> parameter specifies the type of item to expand the identifier for. The 
        // <c>partialIdentifier</c> parameter specifies the identifier to expand if necessary. The @rvalue is 
        // the expanded identifier.
        protected override object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            int identifierLength = GetIdentifierLength(typeName);
            if (identifierLength == -1)
                throw new NotSupportedException();

            object[] result = new object[identifierLength];
            if (partialIdentifier != null)
            {
                // Expanding never truncates, so an identifier longer than the type's depth is an
                // error.
                if (partialIdentifier.Length > identifierLength)
                    throw new InvalidOperationException();
                partialIdentifier.CopyTo(result, identifierLength - partialIdentifier.Length);
            }

            // make sure element 0 is a schema name, could be a catalog. 
            if (identifierLength > 0 && !(result[0] is string))
                    result[0] = m_connection.SourceInformation["DefaultSchema"] as string;

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = QuickExpandIdentifier(type:{1}, partialIdentifier: {2})",
                    CommonTrace.GetList(result), typeName, CommonTrace.GetList(partialIdentifier));
			return result;
        }

        // Returns the "depth" of the specified database resource in the catalog hierarchy. 0 = top-level.
        internal static int GetIdentifierLength(string typeName)
        {
            // The depth is the number of identifier parts: schema, object, sub-object and
            // sub-sub-object. It returns -1 for unknown types, and callers turn that into
            // NotSupportedException.
            switch (typeName)
            {
            // Root object.
            case "":
                return 0;
                
            // First-level catalog objects.
            case "User":
                 return 1;
            
            // Second-level catalog objects.
            case "Table":
            case "View":
			case "Procedure":
			case "Function":
			case "PackageProcedure":
			case "PackageFunction":
			case "Synonym":
            case "Sequence":
                return 2;
            
            // Third-level catalog objects.
            case "Column":
            case "Index":
            case "Trigger":
            case "ForeignKey":
            case "ViewColumn":
		    case "ProcedureParameter":
		    case "FunctionParameter":
            case "PackageProcedureParameter" :
            case "PackageFunctionParameter"  :
            case "UniqueKey":
                return 3;
            
            // Fourth-level catalog objects.
            case "IndexColumn":
            case "ForeignKeyColumn":
                return 4;
            }

            return -1;
        }
    }
}
