/*
 * Builds the CID clause that names the client program, machine and user in a connect string. All
 * three values are read once when the object is constructed.
 */
using System;
using System.Resources;
using System.Net.Sockets;
using System.Reflection ;

using MiviTra.Common;
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// TNS Connection Identifier
    /// </summary>
    internal class TnsCID {
		internal const string footprint = "$Revision:   1.3  $";
        private string m_program=null;
        private string m_host=null;
        private string m_user=null;

        internal TnsCID() {
            string program=null;
            Assembly asm=Assembly.GetEntryAssembly();
            if (asm != null) {
                program=asm.GetName().Name;
            }
            // If program is null or empty, use Connector name. We need something
            // for Program.
            if (program==null || program==String.Empty) {
                program="JalroNia.Oracle.dll";
            }
            m_program=program;
            m_host=Environment.MachineName;
            m_user=Environment.UserName;
        }
    
        public override string ToString() {
            // Program 'App', host 'PC1' and user 'bob' give
            // "(CID=(PROGRAM=App)(HOST=PC1)(USER=bob))".
            return String.Format("(CID=(PROGRAM={0})(HOST={1})(USER={2}))", m_program, m_host, m_user);
        }
    }
}
