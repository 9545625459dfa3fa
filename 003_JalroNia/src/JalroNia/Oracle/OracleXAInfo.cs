/*
 * Pairs a connection with the XA request object that sends its transaction-branch commands, so
 * both can be passed around as one value; they are set in the constructor and exposed only through
 * getters.
 */
using System.Transactions;
using System.Resources;
using MiviTra.Common;
using System.Security.Permissions ;
using System.EnterpriseServices; 

namespace JalroNia.Oracle {
    internal sealed class OracleXAInfo {
        private OracleConnection m_connection;
        private OracleXARequest m_xaRequest;

        internal OracleXAInfo(OracleConnection connection, OracleXARequest xaRequest) {
            m_connection= connection;
            m_xaRequest= xaRequest;
        }

        internal OracleConnection Connection {
            get {
                return m_connection;
            }
        }

        internal OracleXARequest Request {
            get {
                return m_xaRequest;
            }
        }
    }
}
