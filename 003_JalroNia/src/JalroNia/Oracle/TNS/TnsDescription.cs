/*
 * Represents a whole DESCRIPTION, either built from a host, port and service values or parsed from
 * text. It holds the top-level addresses and address lists, the CONNECT_DATA and the settings
 * FAILOVER, LOAD_BALANCE, SOURCE_ROUTE, SDU and TYPE_OF_SERVICE. Its two walks follow
 * TnsAddressList, but this class supplies its own connect data to nested lists, so every
 * descriptor produced shares the description's CONNECT_DATA.
 */
using System;
using System.Resources;
using System.Collections ;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// A connect descriptor
    /// </summary>
    internal class TnsDescription {
		internal const string footprint = "$Revision:   1.5  $";
		private bool m_loadBalance=false;
        private bool m_sourceRoute=false;
        private bool m_failover=true;
        /// <summary>
        /// SDU is 2048 unless the descriptor gives one; a value that is not numeric makes
        /// Int32.Parse throw during parsing.
        /// </summary>
        private int m_sdu=2048;
        private TnsConnectData m_connectData;
        private ArrayList m_addressList=new ArrayList();
        private string m_typeOfService;

        /// <summary>
        /// Always yields exactly one TCP address, with the defaults of TnsAddress and
        /// TnsConnectData filling in null arguments.
        /// </summary>
        internal TnsDescription(string host, string port, string serviceName, string sid, string serverType) {
            TnsAddress address=new TnsAddress(host, port);
            m_addressList.Add(address);
            m_connectData=new TnsConnectData(serviceName, sid, serverType);
        }
    
        /// <summary>
        /// Without a CONNECT_DATA entry m_connectData stays null, and every descriptor collected
        /// later carries null connect data.
        /// </summary>
        internal TnsDescription(TnsValueInfo descriptor) {
            foreach (string s in descriptor.Values) {
                TnsValueInfo vi=new TnsValueInfo(s);
                if (vi.Equals("ADDRESS")) {
                    TnsAddress address=new TnsAddress(vi);
                    m_addressList.Add(address);
                } else if (vi.Equals("CONNECT_DATA")) {
                    m_connectData=new TnsConnectData(vi);
                } else if (vi.Equals("ADDRESS_LIST")) {
                    TnsAddressList address=new TnsAddressList(vi);
                    m_addressList.Add(address);
                } else if (vi.Equals("FAILOVER")) {
                    m_failover=vi.GetBoolValue();
                } else if (vi.Equals("LOAD_BALANCE")) {
                    m_loadBalance=vi.GetBoolValue();
                } else if (vi.Equals("SOURCE_ROUTE")) {
                    m_sourceRoute=vi.GetBoolValue();
                } else if (vi.Equals("SDU")) {
                    m_sdu=System.Int32.Parse(vi.Value);
                } else if (vi.Equals("TYPE_OF_SERVICE")) {
                    m_typeOfService=vi.Value;
                }
            }
        }
    
        internal bool Failover {
            get {
                return m_failover;
            }
        }
    
        internal bool LoadBalance {
            get {
                return m_loadBalance;
            }
        }
    
        internal ArrayList AddressList {
            get {
                return m_addressList;
            }
        }        

        internal bool SourceRoute {
            get {
                return m_sourceRoute;
            }
        }
    
        internal TnsConnectData ConnectData {
            get {
                return m_connectData;
            }
        }
    
        internal int SDU {
            get {
                return m_sdu;
            }
        }
    
        internal string TypeOfService {
            get {
                return m_typeOfService;
            }
        }
    
        /// <summary>
        /// Uses the same depth-first, skip-empty-sublist search as TnsAddressList; null means no
        /// TCP address at any depth.
        /// </summary>
        internal TnsAddress GetFirstTCPAddress() {
            foreach (object o in m_addressList) {
                TnsAddress address;
                if (o is TnsAddressList) {
                    TnsAddressList list=(TnsAddressList)o;
                    address=list.GetFirstTCPAddress();
                    if (address==null) continue;
                    return address;
                }
        
                address=(TnsAddress)o;
                if (address.Protocol==TnsProtocol.TCP) {
                    return address;
                }
            }
		
            // Failed to find TCP address.
            return null;
        }
    
        /// <summary>
        /// Follows the same rotation and failover rules as TnsAddressList. For example, seed 5 with
        /// 2 entries starts at 1, and with failover off it stops after the first entry that yields
        /// a descriptor.
        /// </summary>
        internal void CollectConnectDescriptors(int seed, ArrayList descriptors) {
            if (m_sourceRoute || m_addressList.Count==0) {
                return;
            }
            int start=0;
            int count=0;
            if (m_loadBalance) {
                start=seed % m_addressList.Count;
            }
            int index=start;
            do {
                TnsAddress address;
                Object o=m_addressList[index];
                int desCountBefore=descriptors.Count;
                if (o is TnsAddressList) {
                    TnsAddressList addressList;
                    addressList=((TnsAddressList)o);
                    // Nested lists receive this description's connect data, because a list has
                    // none of its own.
                    addressList.CollectConnectDescriptors(seed, m_connectData, descriptors);
                } else {
                    address=((TnsAddress)o);
                    if (address.Protocol==TnsProtocol.TCP) {
                        descriptors.Add(new TnsConnectDescriptor(address, m_connectData));
                    }
                }
                if (!m_failover && desCountBefore!=descriptors.Count) {
                    return;
                }
                if (index+1==m_addressList.Count) {
                    index=0;
                } else {
                    index++;
                }
                count++;
            } while(count<m_addressList.Count);
        }
    }
}
