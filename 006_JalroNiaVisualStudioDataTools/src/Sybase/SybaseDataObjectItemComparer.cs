/*
 * Compares one part of an object identifier with a value using a case-sensitive string comparison
 * in the current culture, ignoring the type name except to require it to be non-null.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.Sybase

{
	/// <summary>
	/// SybaseDataObjectItemComparer
	/// </summary>
    internal class SybaseDataObjectItemComparer : DataObjectItemComparer
	{
        private const int E_INVALIDARG = unchecked((int) 0x80070057);

        private DataConnection m_connection;

		public SybaseDataObjectItemComparer(DataConnection connection)
		{
			
			m_connection = connection;
		}

        public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
        {
            if (typeName == null) { throw new ArgumentNullException("typeName"); }
            // An out-of-range part index is reported as the COM E_INVALIDARG HRESULT through
            // Marshal.ThrowExceptionForHR.
            if (identifier.Length <= identifierPart || identifierPart < 0) { Marshal.ThrowExceptionForHR(E_INVALIDARG); }

            // Non-string operands become null. String.Compare ranks null below any string and
            // treats two nulls as equal, so 0 means a match.
            int res = String.Compare(identifier[identifierPart] as string, value as string, false, CultureInfo.CurrentCulture);

            if (CommonTrace.Level > 3) CommonTrace.TraceInformation("{0} = Compare(type:{1}, identifier: " +
                "{2}, identifierPart: {3} value: {4})", res, typeName, CommonTrace.GetList(identifier), identifierPart, value);

            return res;

        }

    }
}
