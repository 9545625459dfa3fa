/*
 * Represents one ADDRESS entry of a TNS descriptor as a protocol, host and port. It is built
 * either from plain host and port strings, which always gives TCP with defaults of localhost and
 * 1521, or by scanning a parsed ADDRESS entry. ToString writes only TCP addresses back out; for
 * any other protocol it returns an empty string, so such addresses vanish from descriptor text.
 */
using System;
using System.Resources;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// Connection address part. Only TCP addresses are currently supported.
    /// </summary>
    internal class TnsAddress {
		internal const string footprint = "$Revision:   1.3  $";
		private TnsProtocol m_protocol=TnsProtocol.None;
        private int m_port=1521;
	    private string m_host=String.Empty;

        internal TnsAddress(string host, string port) {
            m_host = (host == null) ? "localhost" : host;
            // Int32.Parse throws on a port that is not numeric or does not fit in an int, and the
            // parsed-entry constructor does the same.
            m_port = (port == null) ? 1521 : System.Int32.Parse(port);
            m_protocol = TnsProtocol.TCP;
        }
    
        internal TnsAddress(TnsValueInfo address) {
            // Unknown keys are ignored and a later duplicate key overrides an earlier one. An
            // unlisted protocol value leaves the protocol at None, which excludes the address from
            // TCP lookups.
            foreach (string s in address.Values) {
                TnsValueInfo vi=new TnsValueInfo(s);
                if (vi.Equals("PROTOCOL")) {
                    if (vi.ValueEquals("TCP")) {
                        m_protocol=TnsProtocol.TCP;
                    } else if (vi.ValueEquals("TCPS")) {
                        m_protocol=TnsProtocol.TCPS;
                    } else if (vi.ValueEquals("IPC")) {
                        m_protocol=TnsProtocol.IPC;
                    } else if (vi.ValueEquals("NMP")) {
                        m_protocol=TnsProtocol.NMP;
                    }
                } else if (vi.Equals("PORT")) {
                    m_port=System.Int32.Parse(vi.Value);
                } else if (vi.Equals("HOST")) {
                    m_host=vi.Value;
                }
            }
        }
    
        internal int Port {
            get {
                return m_port;
            }
            set {
                m_port=value;
            }
        }
    
        internal string Host {
            get {
                return m_host;
            }
            set {
                m_host=value;
            }
        }
    
        internal TnsProtocol Protocol {
            get {
                return m_protocol;
            }
        }
    
        /// <summary>
        /// Host 'db1' on port 1521 gives "(ADDRESS=(PROTOCOL=tcp)(PORT=1521)(HOST=db1))"; a TCPS
        /// address gives "".
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder sb=new System.Text.StringBuilder();
            if (m_protocol==TnsProtocol.TCP) {
                sb.AppendFormat("(ADDRESS=(PROTOCOL=tcp)(PORT={0})(HOST={1}))", m_port, m_host);
            }
            return sb.ToString();
        }
    }
}
