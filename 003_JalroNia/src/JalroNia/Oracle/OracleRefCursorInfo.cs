/*
 * Pairs a 16-bit cursor handle with an OracleColumnCollection; both are plain read/write
 * properties with no checks.
 */
using System;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal class OracleRefCursorInfo
    {
        private Int16 m_cid;
        private OracleColumnCollection m_columns;

        internal Int16 CursorHandle
        {
            set
            {
                m_cid = value;
            }

            get
            {
                return m_cid;
            }
        }

        internal OracleColumnCollection Columns
        {
            set
            {
                m_columns = value;
            }

            get
            {
                return m_columns;
            }
        }
    }
}
