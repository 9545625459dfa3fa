/*
 * Wraps a logon name so that identities compare by value. GetCurrentIdentity builds one from the
 * Windows account of the running thread. The shared NoIdentity instance holds a null name and
 * equals any object passed to its Equals.
 */
using System;
using System.Security.Principal;

namespace MiviTra.Common {
	internal class CommonIdentity {

//{{{ Constants & members
		internal const string footprint = "$Revision:   1.1  $";
		internal static readonly CommonIdentity NoIdentity = new CommonIdentity(null);

		private string m_logonName;
//}}}

//{{{ Constructors
		internal CommonIdentity(string logonName) {
			m_logonName = logonName;
		}
//}}}

//{{{ String instance
		public override bool Equals(object value) {
			// NoIdentity, or the same reference, gives true at once; otherwise two identities are
			// equal when their logon names match, including two null names.
			bool fEquals = (this == NoIdentity) || (this == value);
			if (fEquals != true && value != null) {
				CommonIdentity commonIdentity = (CommonIdentity) value;
				fEquals = m_logonName == commonIdentity.LogonName;
			}
			return fEquals;
		}

		public override int GetHashCode() {
			// A null name hashes to zero, so two null-named identities, which Equals treats as
			// equal, also share a hash.
			return m_logonName == null ? 0 : m_logonName.GetHashCode();
		}
//}}}

//{{{ Static methods

		internal static CommonIdentity GetCurrentIdentity() {
			string logonName = WindowsIdentity.GetCurrent().Name;
			return new CommonIdentity(logonName);
		}

//}}}
			
//{{{ Accessors

		internal string LogonName{ get { return m_logonName; }}

//}}}

	}

}
