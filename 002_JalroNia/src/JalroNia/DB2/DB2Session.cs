using System;
using System.Data.Common;
using MiviTra.Common;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2
{
    /// <summary>
    /// This class helps to maintain and store DRDACommunication object over the lifetime of a connection.  
    /// This is only used during CommitOnClose condition for Connection Pooling when a connection object is closed
    /// but underneath physical connection is retained in the pooling so that a future application thread can re-use it.      
    /// </summary>
    internal class DB2Session : CommonSession
    {
        /// <summary>
        /// Revision marker string; nothing in the shown code reads it.
        /// </summary>
        internal const string footprint = "$Revision:   1.7  $";

        private DRDACommunication m_comm;
        private DRDASectionState[] m_section_A;
        private DRDASectionState[] m_section_B;
        private DRDASectionState[] m_section_C;
        private int m_top_section_A;
        private int m_top_section_B;
        private int m_top_section_C;
        private bool m_autoCommit;
        private bool m_redoCommand;
        private String m_currentHost;
        private int m_currentPort;
        private byte[] m_intrToken;
        private String m_intrHost;
        private int m_intrPort;

        internal DB2Session() { }
        internal DB2Session(DRDATcpClient socket):base((System.Net.Sockets.TcpClient)socket)
        {
        }

        // !!! Do not remove must be used by driver for automatic client rerouting support !!!
        /// <summary>
        /// This method is used to backup the connection object.
        /// </summary>
        /// <param name="conn">DB2ConnectionImpl object from which backup should be taken</param>
        internal void backup(DB2ConnectionImpl conn)
        {
            // So we don't have to detach it from the top level object and attach it
            // to another
            this.m_comm = conn.Communication;
            // The pool keeps the socket reference. The communication object is detached from the
            // connection so it does not point back at a closed connection.
            this.socket = this.m_comm.Socket;
            this.m_comm.ConnectionImpl = null;

            // Section arrays are shared by reference; the top indexes are copied with them so each
            // array and its index stay in step.
            this.m_section_A = conn.section_A;
            this.m_section_B = conn.section_B;
            this.m_section_C = conn.section_C;

            this.m_top_section_A = conn.top_section_A;
            this.m_top_section_B = conn.top_section_B;
            this.m_top_section_C = conn.top_section_C;

            this.m_autoCommit = conn.AutoCommit;
            this.m_redoCommand = conn.RedoCommand;

            this.m_currentHost = conn.currentHost;
            this.m_currentPort = conn.currentPort;

            // The interrupt token and endpoint go with the physical connection so a cancel on the
            // reused connection still reaches the right server.
            this.m_intrToken = conn.InterruptToken;
            this.m_intrHost = conn.InterruptHost;
            this.m_intrPort = conn.InterruptPort;
        }
        // !!! Do not remove must be used by driver for automatic client rerouting support !!!
        /// <summary>
        /// This method is used to restore the backed up connection object.
        /// </summary>
        /// <param name="conn">DB2ConnectionImpl on which the backed up object should be restored</param>
        internal void restore(DB2ConnectionImpl conn)
        {
            // Point to the backup version
            conn.Communication = this.m_comm;
            // Reattaches the communication object to the new connection, reversing the detach done
            // in backup. Restoring from a session that was never backed up fails here on a null
            // m_comm.
            this.m_comm.ConnectionImpl = conn;

            conn.section_A = this.m_section_A;
            conn.section_B = this.m_section_B;
            conn.section_C = this.m_section_C;

            conn.top_section_A = this.m_top_section_A;
            conn.top_section_B = this.m_top_section_B;
            conn.top_section_C = this.m_top_section_C;

            conn.AutoCommit = this.m_autoCommit;
            conn.RedoCommand = this.m_redoCommand;

            conn.currentHost = this.m_currentHost;
            conn.currentPort = this.m_currentPort;

            conn.InterruptToken = this.m_intrToken;
            conn.InterruptHost = this.m_intrHost;
            conn.InterruptPort = this.m_intrPort;
        }
    }
}
