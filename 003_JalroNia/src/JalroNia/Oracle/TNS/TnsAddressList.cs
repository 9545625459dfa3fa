/*
 * Represents a parsed ADDRESS_LIST, which may nest further lists. It keeps addresses and sublists
 * in their written order, together with the FAILOVER, LOAD_BALANCE and SOURCE_ROUTE settings. Two
 * walks use that order: one finds the first TCP address depth-first, and the other turns TCP
 * addresses into connect descriptors in the order they should be tried.
 */
using System;
using System.Resources;
using System.Collections ;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// Connection address_list part
    /// </summary>
    internal class TnsAddressList {
		internal const string footprint = "$Revision:   1.3  $";
		private bool m_loadBalance=false;
	    private bool m_sourceRoute=false;
        /// <summary>
        /// Failover is on unless the list says otherwise, so every entry is tried by default.
        /// </summary>
        private bool m_failover=true;
        /// <summary>
        /// Holds TnsAddress and TnsAddressList objects mixed; both walks test each element's type.
        /// </summary>
        private ArrayList m_addressList=new ArrayList();
    
        internal TnsAddressList(TnsValueInfo addressList) {
            foreach (string s in addressList.Values) {
                TnsValueInfo vi=new TnsValueInfo(s);
                if (vi.Equals("ADDRESS")) {
                    TnsAddress address=new TnsAddress(vi);
                    m_addressList.Add(address);
                } else if (vi.Equals("ADDRESS_LIST")) {
                    TnsAddressList address=new TnsAddressList(vi);
                    m_addressList.Add(address);
                } else if (vi.Equals("FAILOVER")) {
                    m_failover=vi.GetBoolValue();
                } else if (vi.Equals("LOAD_BALANCE")) {
                    m_loadBalance=vi.GetBoolValue();
                } else if (vi.Equals("SOURCE_ROUTE")) {
                    m_sourceRoute=vi.GetBoolValue();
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
    
        /// <summary>
        /// Searches depth-first in written order. A sublist with no TCP address is skipped, not
        /// treated as the end; null means no TCP address exists at any depth.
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
        /// Appends one descriptor per TCP address, in try order, to descriptors; every descriptor
        /// shares the connectData passed in. A source-routed or empty list adds nothing.
        /// </summary>
        internal void CollectConnectDescriptors(int seed, TnsConnectData connectData, ArrayList descriptors) {
            if (m_sourceRoute || m_addressList.Count==0) {
                return;
            }
            int start=0;
            int count=0;
            if (m_loadBalance) {
                // Load balancing rotates the starting entry: seed 7 with 3 entries starts at 1 and
                // visits 1, 2, 0. The seed must not be negative, because C# % keeps the sign and
                // -1 % 3 is -1.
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
                    addressList.CollectConnectDescriptors(seed, connectData, descriptors);
                } else {
                    address=((TnsAddress)o);
                    if (address.Protocol==TnsProtocol.TCP) {
                        descriptors.Add(new TnsConnectDescriptor(address, connectData));
                    }
                }
                // Without failover the walk stops after the first entry that added any descriptor;
                // entries that added none, such as non-TCP addresses, are passed over.
                if (!m_failover && desCountBefore!=descriptors.Count) {
                    return;
                }
                // Wraps to the first entry, and count ensures each entry is visited exactly once
                // whatever the start.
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
