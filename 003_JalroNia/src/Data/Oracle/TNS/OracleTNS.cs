/*
 * Models a parsed connect description as objects and writes it back out as nested (KEY=value)
 * text. Address, AddressList and ConnectData are built from DescriptionNode children, and each
 * child's keyword picks the field its value fills; a repeated keyword overwrites the earlier
 * value. AddressList flattens a possibly nested address tree into ConnectDescriptor objects. It
 * keeps only the two protocols Address can print and honours the load-balance and failover flags.
 * ConnectDescriptor.BuildDescription then joins address, connect data and client identity, and
 * relies on ClientIdentity to close the CONNECT_DATA group that ConnectData leaves open.
 */
namespace JalroNia.Oracle.TNS
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using MiviTra.Common;

    internal sealed class Address
    {
        internal const string RevisionMarker = "$Revision:   1.4.6.0  $";
        /// <summary>
        /// Stays const_4 when a node gives no PROTOCOL child, or one matching none of the four
        /// keywords below; ToString rejects that value.
        /// </summary>
        private ProtocolKind protocol = ProtocolKind.const_4;
        private int port = 0x5f1;
        private string host = string.Empty;

        internal Address(string hostName, string portText, ProtocolKind protocolKind)
        {
            // A null host becomes "localhost" and a null port text gives the same 0x5f1 default as
            // the field; a non-numeric port text makes int.Parse throw FormatException.
            this.host = (hostName == null) ? "localhost" : hostName;
            this.port = (portText == null) ? 0x5f1 : int.Parse(portText, CultureInfo.InvariantCulture);
            this.protocol = protocolKind;
        }

        internal Address(DescriptionNode node)
        {
            // Each child text is wrapped in its own DescriptionNode and matched against keywords
            // through method_0; unmatched children are ignored.
            foreach (string str in node.method_1())
            {
                DescriptionNode child = new DescriptionNode(str);
                if (child.method_0("PROTOCOL"))
                {
                    // Maps TCP to const_0, TCPS to const_1, IPC to const_2 and NMP to const_3; any
                    // other value leaves the protocol unchanged.
                    if (child.method_4("TCP"))
                    {
                        this.protocol = ProtocolKind.const_0;
                        continue;
                    }
                    if (child.method_4("TCPS"))
                    {
                        this.protocol = ProtocolKind.const_1;
                        continue;
                    }
                    if (child.method_4("IPC"))
                    {
                        this.protocol = ProtocolKind.const_2;
                        continue;
                    }
                    if (child.method_4("NMP"))
                    {
                        this.protocol = ProtocolKind.const_3;
                    }
                    continue;
                }
                if (child.method_0("PORT"))
                {
                    // Parsed with the invariant culture, so a non-numeric PORT value throws during
                    // construction.
                    this.port = int.Parse(child.method_2(), CultureInfo.InvariantCulture);
                    continue;
                }
                if (child.method_0("HOST"))
                {
                    this.host = child.method_2();
                }
            }
        }

        internal int GetPort()
        {
            return this.port;
        }

        internal void SetPort(int value)
        {
            this.port = value;
        }

        internal string GetHost()
        {
            return this.host;
        }

        internal void SetHost(string value)
        {
            this.host = value;
        }

        internal ProtocolKind GetProtocol()
        {
            return this.protocol;
        }

        internal void SetProtocol(ProtocolKind value)
        {
            this.protocol = value;
        }

        /// <summary>
        /// Only const_0 and const_1 can be printed; every other protocol throws, which is why
        /// AddressList filters on the same two values. For example TCP, port 2000 and host db1
        /// yield (ADDRESS=(PROTOCOL=tcp)(PORT=2000)(HOST=db1)).
        /// </summary>
        public override string ToString()
        {
            string str;
            switch (this.protocol)
            {
                case ProtocolKind.const_0:
                    str = "tcp";
                    break;

                case ProtocolKind.const_1:
                    str = "tcps";
                    break;

                default:
                    throw ExceptionFactory.CreateNotSupported();
            }
            return string.Concat(new object[] { "(ADDRESS=(PROTOCOL=", str, ")(PORT=", this.port.ToString(CultureInfo.InvariantCulture), ")(HOST=", this.host, "))" });
        }
    }

    internal sealed class AddressList
    {
        internal const string RevisionMarker = "$Revision:   1.5.5.0  $";
        /// <summary>
        /// Failover starts enabled while load balancing and source routing start disabled;
        /// CollectDescriptors reads all three.
        /// </summary>
        private bool failover = true;
        private bool loadBalance;
        private bool sourceRoute;
        /// <summary>
        /// Holds Address and nested AddressList objects in document order, so callers of
        /// GetAddresses must handle both types.
        /// </summary>
        private ArrayList addresses = new ArrayList();

        internal AddressList(DescriptionNode node)
        {
            // Nested ADDRESS_LIST children recurse into a new AddressList, so the tree mirrors the
            // nesting of the text; the three flags take method_3's result, and the last occurrence
            // wins.
            foreach (string str in node.method_1())
            {
                DescriptionNode child = new DescriptionNode(str);
                if (child.method_0("ADDRESS"))
                {
                    Address address = new Address(child);
                    this.addresses.Add(address);
                    continue;
                }
                if (child.method_0("ADDRESS_LIST"))
                {
                    AddressList list = new AddressList(child);
                    this.addresses.Add(list);
                    continue;
                }
                if (child.method_0("FAILOVER"))
                {
                    this.failover = child.method_3();
                    continue;
                }
                if (child.method_0("LOAD_BALANCE"))
                {
                    this.loadBalance = child.method_3();
                    continue;
                }
                if (child.method_0("SOURCE_ROUTE"))
                {
                    this.sourceRoute = child.method_3();
                }
            }
        }

        internal bool GetFailover()
        {
            return this.failover;
        }

        internal bool GetLoadBalance()
        {
            return this.loadBalance;
        }

        internal ArrayList GetAddresses()
        {
            return this.addresses;
        }

        internal bool GetSourceRoute()
        {
            return this.sourceRoute;
        }

        /// <summary>
        /// Depth-first search returning the first const_0 or const_1 address, descending into
        /// nested lists in order; for example entries [list containing an IPC address, TCPS, TCP]
        /// yield the TCPS address. Returns null when nothing qualifies, including for an empty
        /// list, and ignores the load-balance, failover and source-route flags.
        /// </summary>
        internal Address SelectAddress()
        {
            foreach (object obj2 in this.addresses)
            {
                AddressList list = obj2 as AddressList;
                if (list != null)
                {
                    Address found;
                    if ((found = list.SelectAddress()) != null)
                    {
                        return found;
                    }
                    continue;
                }
                Address address = (Address) obj2;
                if ((address.GetProtocol() == ProtocolKind.const_0) || (address.GetProtocol() == ProtocolKind.const_1))
                {
                    return address;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends one ConnectDescriptor per usable address to descriptors, and all of them share
        /// the same connectData object and index. Adds nothing when source routing is on or the
        /// list is empty.
        /// </summary>
        internal void CollectDescriptors(int offset, ConnectData connectData, int index, ArrayList descriptors)
        {
            if (!this.sourceRoute && (this.addresses.Count != 0))
            {
                int visited = 0;
                int start = 0;
                // With load balancing the walk starts at offset modulo the count and wraps around;
                // for example 3 entries and offset 4 visit positions 1, 2, 0. Without it the walk
                // starts at 0.
                if (this.loadBalance)
                {
                    start = offset % this.addresses.Count;
                }
                int position = start;
                do
                {
                    object obj3 = this.addresses[position];
                    // Recording the count before each step lets the failover check tell whether
                    // this entry, including a whole nested list, added anything.
                    int count = descriptors.Count;
                    AddressList list = obj3 as AddressList;
                    if (list != null)
                    {
                        list.CollectDescriptors(offset, connectData, index, descriptors);
                    }
                    else
                    {
                        Address address = (Address) obj3;
                        if ((address.GetProtocol() == ProtocolKind.const_0) || (address.GetProtocol() == ProtocolKind.const_1))
                        {
                            descriptors.Add(new ConnectDescriptor(address, connectData, index));
                        }
                    }
                    // With failover off the walk stops after the first entry that produced at
                    // least one descriptor; entries producing none, such as unsupported protocols,
                    // are passed over and the next one is tried.
                    if (!this.failover && (count != descriptors.Count))
                    {
                        return;
                    }
                    // Wrapping to 0 lets a load-balanced start still visit every entry once within
                    // count steps.
                    if ((position + 1) == this.addresses.Count)
                    {
                        position = 0;
                    }
                    else
                    {
                        position++;
                    }
                    visited++;
                }
                while (visited < this.addresses.Count);
            }
        }
    }

    /// <summary>
    /// Identifies the client process by program, machine and user name for the CID group of a
    /// description.
    /// </summary>
    internal sealed class ClientIdentity
    {
        internal const string RevisionMarker = "$Revision:   1.6.5.0  $";
        private string program;
        private string host;
        private string user;
        /// <summary>
        /// Shared instance built from the current process user through the private constructor.
        /// </summary>
        internal static ClientIdentity Default = new ClientIdentity();

        internal ClientIdentity(string userName)
        {
            string str = null;
            // GetEntryAssembly can return null, so the program name falls back to a fixed string
            // when it is missing or empty.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                str = entryAssembly.GetName().Name;
            }
            if ((str == null) || (str.Length == 0))
            {
                str = "JalroNia.Oracle.dll";
            }
            this.program = str;
            this.host = Environment.MachineName;
            this.user = userName;
        }

        private ClientIdentity() : this(Environment.UserName)
        {
        }

        /// <summary>
        /// Ends with one more closing parenthesis than the CID group needs. BuildDescription uses
        /// it to close the (CONNECT_DATA= group that ConnectData.ToString leaves open, so the
        /// identity must come right after the connect data.
        /// </summary>
        public override string ToString()
        {
            return ("(CID=(PROGRAM=" + this.program + ")(HOST=" + this.host + ")(USER=" + this.user + ")))");
        }

        internal string GetProgram()
        {
            return this.program;
        }
    }

    internal sealed class ConnectData
    {
        internal const string RevisionMarker = "$Revision:   1.7.6.0  $";
        private bool heterogeneousServices;
        private FailoverSettings failoverSettings;
        /// <summary>
        /// const_2 is the unset mode: ParseServerMode returns it for a null or empty mode, and
        /// ToString then omits the SERVER entry.
        /// </summary>
        private ServerMode serverMode = ServerMode.const_2;
        private string serviceName = string.Empty;
        private string sid = string.Empty;
        private string globalName = string.Empty;
        private string instanceName = string.Empty;
        private string rdbDatabase = string.Empty;

        internal ConnectData(string service, string sidName, string mode)
        {
            // The mode is parsed first, so an unknown mode throws before any name is stored. A
            // service name wins over a SID when both are given; only when both are null does the
            // SID default to "ORCL".
            this.serverMode = ParseServerMode(mode);
            if ((sidName == null) && (service == null))
            {
                this.sid = "ORCL";
            }
            else if (service != null)
            {
                this.serviceName = service;
            }
            else
            {
                this.sid = sidName;
            }
        }

        internal ConnectData(DescriptionNode node)
        {
            foreach (string str in node.method_1())
            {
                DescriptionNode child = new DescriptionNode(str);
                if (child.method_0("SID"))
                {
                    this.sid = child.method_2();
                    continue;
                }
                if (child.method_0("SERVICE_NAME"))
                {
                    this.serviceName = child.method_2();
                    continue;
                }
                // A SERVER value other than SHARED or DEDICATED leaves the mode at const_2, so it
                // is not written back out.
                if (child.method_0("SERVER"))
                {
                    if (child.method_4("SHARED"))
                    {
                        this.serverMode = ServerMode.const_0;
                        continue;
                    }
                    if (child.method_4("DEDICATED"))
                    {
                        this.serverMode = ServerMode.const_1;
                    }
                    continue;
                }
                if (child.method_0("FAILOVER_MODE"))
                {
                    // failoverSettings stays null unless a FAILOVER_MODE child appears, so
                    // GetFailoverMode can return null.
                    this.failoverSettings = new FailoverSettings(child);
                    continue;
                }
                if (child.method_0("GLOBAL_NAME"))
                {
                    this.globalName = child.method_2();
                    continue;
                }
                if (child.method_0("RDB_DATABASE"))
                {
                    this.rdbDatabase = child.method_2();
                    continue;
                }
                if (child.method_0("INSTANCE_NAME"))
                {
                    this.instanceName = child.method_2();
                    continue;
                }
                if (child.method_0("HS"))
                {
                    // Set from method_4 with "OK"; a later HS child overwrites an earlier one.
                    this.heterogeneousServices = child.method_4("OK");
                }
            }
        }

        internal static ServerMode ParseServerMode(string mode)
        {
            // Comparison ignores case under the invariant culture, so "dedicated" maps to const_1;
            // any other non-empty text throws the bad server type error.
            if ((mode != null) && (mode.Length != 0))
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals("DEDICATED", mode))
                {
                    return ServerMode.const_1;
                }
                if (StringComparer.InvariantCultureIgnoreCase.Equals("SHARED", mode))
                {
                    return ServerMode.const_0;
                }
                throw OracleExceptionFactory.BadServerTypeError();
            }
            return ServerMode.const_2;
        }

        internal string GetServiceName()
        {
            return this.serviceName;
        }

        internal void SetServiceName(string value)
        {
            this.serviceName = value;
        }

        internal string GetSid()
        {
            return this.sid;
        }

        internal void SetSid(string value)
        {
            this.sid = value;
        }

        internal ServerMode GetServerMode()
        {
            return this.serverMode;
        }

        internal void SetServerMode(ServerMode value)
        {
            this.serverMode = value;
        }

        internal FailoverSettings GetFailoverMode()
        {
            return this.failoverSettings;
        }

        internal string GetGlobalName()
        {
            return this.globalName;
        }

        internal bool GetHeterogeneousServices()
        {
            return this.heterogeneousServices;
        }

        internal string GetInstanceName()
        {
            return this.instanceName;
        }

        internal string GetRdbDatabase()
        {
            return this.rdbDatabase;
        }

        /// <summary>
        /// Writes only non-empty fields, in a fixed order, and never closes (CONNECT_DATA=. For
        /// example service sales in dedicated mode gives
        /// (CONNECT_DATA=(SERVICE_NAME=sales)(SERVER=DEDICATED), and ClientIdentity supplies the
        /// closing parenthesis.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("(CONNECT_DATA=");
            if (this.serviceName.Length != 0)
            {
                builder.AppendFormat("(SERVICE_NAME={0})", this.serviceName);
            }
            if (this.sid.Length != 0)
            {
                builder.AppendFormat("(SID={0})", this.sid);
            }
            if (this.globalName.Length != 0)
            {
                builder.AppendFormat("(GLOBAL_NAME={0})", this.globalName);
            }
            if (this.instanceName.Length != 0)
            {
                builder.AppendFormat("(INSTANCE_NAME={0})", this.instanceName);
            }
            if (this.rdbDatabase.Length != 0)
            {
                builder.AppendFormat("(RDB_DATABASE={0})", this.rdbDatabase);
            }
            if (this.heterogeneousServices)
            {
                builder.Append("(HS=ok)");
            }
            if (this.serverMode != ServerMode.const_2)
            {
                builder.AppendFormat("(SERVER={0})", (this.serverMode == ServerMode.const_1) ? "DEDICATED" : "SHARED");
            }
            return builder.ToString();
        }
    }
    /// <summary>
    /// Pairs one address with the connect data and index of the entry it came from; descriptors
    /// made by one CollectDescriptors call share one ConnectData object.
    /// </summary>
    internal sealed class ConnectDescriptor
    {
        internal const string RevisionMarker = "$Revision:   1.7.2.0  $";
        private Address address;
        private ConnectData connectData;
        private int index;

        internal ConnectDescriptor(ConnectDescriptor source, string text)
        {
            // Keeps the source's connect data object and index and replaces only the address. The
            // text may be a bare ADDRESS, read directly, or a DESCRIPTION, whose first entry from
            // DescriptionParser.method_2 is taken as the address. Any other form throws TNS error
            // 12235.
            this.connectData = source.GetConnectData();
            this.index = source.GetIndex();
            DescriptionNode node = new DescriptionNode(DescriptionNode.smethod_0(text));
            if (node.method_0("ADDRESS"))
            {
                this.address = new Address(node);
            }
            else
            {
                if (!node.method_0("DESCRIPTION"))
                {
                    throw OracleExceptionFactory.CreateTnsError(12235, null);
                }
                DescriptionParser parser = new DescriptionParser(node);
                ArrayList list = parser.method_2();
                this.address = (Address) list[0];
            }
        }

        internal ConnectDescriptor(Address address, ConnectData connectData, int index)
        {
            this.address = address;
            this.connectData = connectData;
            this.index = index;
        }

        internal Address GetAddress()
        {
            return this.address;
        }

        internal ConnectData GetConnectData()
        {
            return this.connectData;
        }

        internal int GetIndex()
        {
            return this.index;
        }

        /// <summary>
        /// Concatenation calls each object's ToString, so an address with an unprintable protocol
        /// throws here. Example result:
        /// (DESCRIPTION=(ADDRESS=...)(CONNECT_DATA=(SID=ORCL)(CID=(PROGRAM=p)(HOST=h)(USER=u)))),
        /// where the identity closes CONNECT_DATA and the final parenthesis closes DESCRIPTION.
        /// </summary>
        internal string BuildDescription(ClientIdentity identity)
        {
            return ("(DESCRIPTION=" + this.address + this.connectData + identity + ")");
        }
    }
}
