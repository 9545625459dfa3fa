/*
 * Describes one connection attempt as an address plus connect data. GetConnectString combines them
 * with a CID into a DESCRIPTION clause. A descriptor is built from defaults, from explicit parts,
 * or from a server redirect that keeps the previous attempt's connect data and swaps in a new
 * address.
 */
using System;
using System.Resources;

namespace JalroNia.Oracle.TNS {
    /// <summary>
    /// A connect descriptor for a connect attempt.
    /// </summary>
    internal class TnsConnectDescriptor {
		internal const string footprint = "$Revision:   1.4  $";
		private TnsAddress m_address=null;
        private TnsConnectData m_connectData=null;
    
        internal TnsConnectDescriptor() {
            m_address=new TnsAddress(null, null);
            m_connectData=new TnsConnectData(null, null, null);
        }
    
        internal TnsConnectDescriptor(TnsConnectDescriptor previous, string redirect) {
            m_connectData=previous.ConnectData;
            // The redirect text has its outer parentheses stripped and is then parsed. If it is
            // not an ADDRESS entry the address stays null, and String.Format writes a null address
            // as nothing.
            TnsValueInfo ad1=new TnsValueInfo(TnsValueInfo.StripParens(redirect));
            if (ad1.Equals("ADDRESS")) {
                m_address=new TnsAddress(ad1);
            }
        }
    
        internal TnsConnectDescriptor(TnsAddress address, TnsConnectData connectData) {
            m_address=address;
            m_connectData=connectData;
        }
    
        internal TnsAddress Address {
            get {
                return m_address;
            }
        }
    
        internal TnsConnectData ConnectData {
            get {
                return m_connectData;
            }
        }
    
        /// <summary>
        /// The parts appear in order address, connect data, CID, for example
        /// "(DESCRIPTION=(ADDRESS=...)(CONNECT_DATA=...)(CID=...))".
        /// </summary>
        internal string GetConnectString(TnsCID cid) {
            return String.Format("(DESCRIPTION={0}{1}{2})", m_address, m_connectData, cid);
        }
    }
}
