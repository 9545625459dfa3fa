/*
 * Holds the description of one bound host variable (name, DB2 type, length, and either precision
 * and scale or a CCSID) that DRDABindRequest writes out as a parameter descriptor. Each
 * constructor sets only the fields its overload takes and zeroes the rest, so a new parameter
 * carries precision and scale or a CCSID, never both, though every property setter can change any
 * field afterwards.
 */
using System;
using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
    internal class DRDABindParameter
    {
        protected DB2Type m_dataType;
        /// <summary>
        /// DRDABindRequest writes this as 8 bytes at SQLAM level 6 or higher or on AS400 servers,
        /// and otherwise casts it to int and writes 4 bytes.
        /// </summary>
        protected long m_dataLength;
        protected Int16 m_scale;
        protected Int16 m_precision;
        protected Int16 m_ccsid;
        protected string m_varName;

        internal DRDABindParameter(string name, DB2Type type, long length)
        {
            m_dataType = type;
            m_dataLength = length;
            m_varName = name;

            m_scale = 0;
            m_precision = 0;
            m_ccsid = 0;      
        }

        internal DRDABindParameter(string name, DB2Type type, long length, Int16 precision, Int16 scale)
        {
            m_dataType = type;
            m_dataLength = length;
            m_varName = name;

            m_scale = scale;
            m_precision = precision;
            m_ccsid = 0;
        }

        internal DRDABindParameter(string name, DB2Type type, long length, Int16 ccsid)
        {
            m_dataType = type;
            m_dataLength = length;
            m_varName = name;
            
            m_scale = 0;
            m_precision = 0;
            m_ccsid = ccsid;            
        }

        internal string Name
        {
            get { return m_varName; }
            set { m_varName = value; }
        }

        internal DB2Type DB2Type
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        internal long Length
        {
            get { return m_dataLength; }
            set { m_dataLength = value; }
        }

        internal Int16 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        internal Int16 Precision
        {
            get { return m_precision; }
            set { m_precision = value; }
        }

        internal Int16 CCSID
        {
            get { return m_ccsid; }
            set { m_ccsid = value; }
        }
    }
}
