using System;
using JalroNia.VisualStudio.DataTools.Common;
using JalroNia.VisualStudio.DataTools.SQLServer;
using Microsoft.VisualStudio.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// Class that implements the ability to compare an object name with a value at a given part.
	// Used for operations like case sensitive comparison.
	internal class OracleDataObjectItemComparer : DataObjectItemComparer
    {
        private DataConnection m_connection;

        // @doc INTERNAL
        // @mfunc constructor
        // @ rvalue | OracleDataObjectItemComparer | OracleDataObjectItemComparer | |
        public OracleDataObjectItemComparer(DataConnection connection)
        {
            m_connection = connection;
        }

        // @doc EXTERNAL
        // @mfunc int | OracleDataObjectItemComparer | Compare | Compare an object item | 
        // Compares an object item, which represents an identifier part of an object item, contained within the 
        // specified identifier, at the specified index, to the specified value to determine how they are ordered 
        // in the sort. The parameters are: The <c>typeName</c> parameter specifies the type of item to compare. 
        // The <c>identifier</c> parameter specifies the identifier containing the object item to compare. 
        // The <c>identifierPart</c> parameter specifies the object item to compare, by index. The <c>value</c> 
        // parameter specifies the value with which to compare the object item. The @rvalue is the result of the 
        // comparison.
        public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");
            // An out-of-range part index raises the E_INVALIDARG HRESULT instead of an index
            // exception.
            if (identifier.Length <= identifierPart || identifierPart < 0)
                Marshal.ThrowExceptionForHR(unchecked((int)0x80070057));

            // The comparison is case-sensitive, because Oracle names already hold their stored
            // case once they are unformatted. A non-string value compares as null.
            int result = string.Compare(identifier[identifierPart] as string, value as string, 
                false, // case-sensitive
                CultureInfo.CurrentCulture);

            // This per-comparison trace runs only above level 3, because comparisons are frequent.
            if (CommonTrace.Level > 3)
            { 
                CommonTrace.TraceInformation("{0} = Compare(type:{1}, identifier: {2}, identifierPart: {3} value: {4})",
                    result, typeName, CommonTrace.GetList(identifier), identifierPart, value);
            }
            return result;
        }
    }
}
