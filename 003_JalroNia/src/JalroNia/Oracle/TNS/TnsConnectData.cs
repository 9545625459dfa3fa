/*
 * Represents the CONNECT_DATA part of a descriptor: service name or SID, server type, failover
 * mode and other database names. It is built from explicit values or from a parsed CONNECT_DATA
 * entry, and ToString writes it back in a fixed key order. String fields use String.Empty and the
 * server type uses Default to mean absent, and ToString leaves absent values out.
 */
using System;
using System.Resources;
using System.Net.Sockets;

using System.Text;

using MiviTra.Common;
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// Connection_data part
    /// </summary>
    internal class TnsConnectData {
		internal const string footprint = "$Revision:   1.5  $";
		private TnsFailoverMode m_failoverMode = null;
	    private bool m_hs = false;
        private string m_serviceName=String.Empty;
        private string m_sid=String.Empty;
        private TnsServerType m_serverType=TnsServerType.Default;
        private string m_globalName=String.Empty;
        private string m_instanceName=String.Empty;
        private string m_rdbDatabase=String.Empty;

        /// <summary>
        /// A service name wins over a SID when both are given, and if neither is given the SID
        /// defaults to "ORCL". An unknown server type throws before any name is stored.
        /// </summary>
        internal TnsConnectData(string serviceName, string sid, string serverType) {
            m_serverType=ParseServerType(serverType);
        
            if (sid==null && serviceName==null) {
                // A default.
                m_sid="ORCL";
            } else if (serviceName!=null) {
                m_serviceName=serviceName;
            } else {
                m_sid=sid;
            }
        }

        internal TnsConnectData(TnsValueInfo connectData) {
            // Unknown keys are ignored and later duplicates override earlier ones. A SERVER value
            // other than SHARED or DEDICATED leaves the type at Default, and HS is true only for
            // the value OK.
            foreach (string s in connectData.Values) {
                TnsValueInfo vi=new TnsValueInfo(s);
                if (vi.Equals("SID")) {
                    m_sid=vi.Value;
                } else if (vi.Equals("SERVICE_NAME")) {
                    m_serviceName=vi.Value;
                } else if (vi.Equals("SERVER")) {
                    if (vi.ValueEquals("SHARED")) {
                        m_serverType=TnsServerType.Shared;
                    } else if (vi.ValueEquals("DEDICATED")) {
                        m_serverType=TnsServerType.Dedicated;
                    }
                } else if (vi.Equals("FAILOVER_MODE")) {
                    m_failoverMode=new TnsFailoverMode(vi);
                } else if (vi.Equals("GLOBAL_NAME")) {
                    m_globalName=vi.Value;
                } else if (vi.Equals("RDB_DATABASE")) {
                    m_rdbDatabase=vi.Value;
                } else if (vi.Equals("INSTANCE_NAME")) {
                    m_instanceName=vi.Value;
                } else if (vi.Equals("HS")) {
                    m_hs=vi.ValueEquals("OK");
                }
            }
        }
    
        /// <summary>
        /// The comparison ignores case, so "dedicated" is accepted. Null or empty gives Default,
        /// and any other text throws.
        /// </summary>
        internal static TnsServerType ParseServerType(string serverType) {
            if (serverType==null || serverType==String.Empty) {
                return TnsServerType.Default;
            }
            if (String.Compare("DEDICATED", serverType, true)==0) {
                return TnsServerType.Dedicated;
            }
            if (String.Compare("SHARED", serverType, true)==0) {
                return TnsServerType.Shared;
            }
            throw OEM.BadServerType ();
        }
    
        internal string ServiceName {
            get {
                return m_serviceName;
            }
            set {
                m_serviceName=value;
            }
        } 
    
        internal string SID {
            get {
                return m_sid;
            }
            set {
                m_sid=value;
            }
        }        

        internal TnsServerType ServerType {
            get {
                return m_serverType;
            }
            set {
                m_serverType=value;
            }
        }

        internal TnsFailoverMode FailoverMode {
            get {
                return m_failoverMode;
            }
        }
    
        internal string GlobalName {
            get {
                return m_globalName;
            }
        }
    
        internal bool HS {
            get {
                return m_hs;
            }
        }
    
        internal string InstanceName {
            get {
                return m_instanceName;
            }
        }
    
        internal string RdbDatabase {
            get {
                return m_rdbDatabase;
            }
        }
    
        /// <summary>
        /// Service 'orcl' with a dedicated server gives
        /// "(CONNECT_DATA=(SERVICE_NAME=orcl)(SERVER=DEDICATED))". If both a service name and a SID
        /// are set, both are written.
        /// </summary>
        public override string ToString() {
            StringBuilder sb=new StringBuilder();
            sb.Append("(CONNECT_DATA=");
            if (m_serviceName!=String.Empty) {
                sb.AppendFormat("(SERVICE_NAME={0})", m_serviceName);
            }
            if (m_sid!=String.Empty) {
                sb.AppendFormat("(SID={0})", m_sid);
            }
            if (m_globalName!=String.Empty) {
                sb.AppendFormat("(GLOBAL_NAME={0})", m_globalName);
            }
            if (m_instanceName!=String.Empty) {
                sb.AppendFormat("(INSTANCE_NAME={0})", m_instanceName);
            }
            if (m_rdbDatabase!=String.Empty) {
                sb.AppendFormat("(RDB_DATABASE={0})", m_rdbDatabase);
            }
            if (m_hs) {
                sb.Append("(HS=ok)");
            }
            if (m_serverType!=TnsServerType.Default) {
                sb.AppendFormat("(SERVER={0})", (m_serverType==TnsServerType.Dedicated)?"DEDICATED":"SHARED");
            }
            if (m_failoverMode!=null) {
                sb.Append(m_failoverMode.ToString());
            }
            sb.Append(")");
            return sb.ToString();
        }
    }
}
