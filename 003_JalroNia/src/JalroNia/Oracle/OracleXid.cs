/*
 * Holds an XA transaction id: a format id, a global transaction id and a branch qualifier. It is
 * built from the DTC helper's fields during enlistment or from rows read by Recover, and every
 * branch command takes it. The arrays are kept by reference, so later changes to the caller's
 * arrays show through.
 */
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle
{
    sealed internal class OracleXid {
        private readonly int m_l_formatID;
        private readonly byte[] m_ba_globalTransactionID;
        private readonly byte[] m_ba_branchQualifier;

        internal OracleXid(int i32_formatID, byte[] ba_globalTransactionID, byte[] ba_branchQualifier) {
            m_l_formatID=i32_formatID;
            m_ba_globalTransactionID=ba_globalTransactionID;
            m_ba_branchQualifier=ba_branchQualifier;
        }
        
        internal int l_formatID {
            get {
                return m_l_formatID;
            }
        }

        internal byte[] ba_globalTransactionID {
            get {
                return m_ba_globalTransactionID;
            }
        }

        internal byte[] ba_branchQualifier {
            get {
                return m_ba_branchQualifier;
            }
        }
    }
}
