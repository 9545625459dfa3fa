/*
 * Turns a data source of the form server or server\instance into a host name and TCP port. The
 * two-argument constructor takes both directly. The one-argument constructor defers the work until
 * ServerName or ServerPort is first read, which calls Resolve. Resolve sends a one-byte UDP
 * request to port 1434 and splits the reply into instance entries with GetServers. It takes the
 * tcp value from the first qualifying entry whose instance name matches, or from any qualifying
 * entry when no instance was given. Any failure, including no match, throws and leaves the address
 * unresolved.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MiviTra.Common;
using MiviTra.Parser;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
    // ServerAddress implements access to the SQL Server's UDP listener (known as
    // SQL Browser) on port 1434. This UDP service keeps SQL Server instances
    // information and returns server, instance name and TCP port to connect.
    //
    // http://msdn.microsoft.com/en-us/library/cc219745.aspx

    internal class ServerAddress
    {
        internal const string Revision = "$Revision:   1.6.5.0  $";
        /// <summary>
        /// True until a Resolve succeeds; only the one-argument constructor sets it.
        /// </summary>
        private bool needsResolve;
        private string server = String.Empty;
        /// <summary>
        /// Kept when the two-argument constructor gets a null port.
        /// </summary>
        private int port = 1433;
        /// <summary>
        /// The unparsed data source; the two-argument constructor leaves it empty.
        /// </summary>
        private string original = String.Empty;

        #region CONSTRUCTORS

        internal ServerAddress(string sqlDataSource)
        {
            original = sqlDataSource;
            needsResolve = true;
        }

        internal ServerAddress(string actualServer, string actualPort)
        {
            if (actualServer == null)
                server = "";
            else
                server = actualServer;
            if (actualPort == null)
                port = 1433;
            else
                port = Int32.Parse(actualPort);

            needsResolve = false;
        }

        #endregion

        #region PUBLIC PROPERTIES

        internal string ServerName
        {
            get
            {
                if (needsResolve)
                    Resolve();
                return server;
            }
        }

        internal int ServerPort
        {
            get
            {
                if (needsResolve)
                    Resolve();
                return port;
            }
        }

        /// <summary>
        /// Returns the raw data source without resolving, and an empty string for the two-argument
        /// constructor.
        /// </summary>
        internal string ServerInstance
        {
            get
            {
                return original;
            }
        }

        #endregion

        #region RESOLVING SERVERS AND PORT NUMBERS

        private void Resolve()
        {
            bool found = false;
            string instanceName = String.Empty;
            string serverPart = String.Empty;
            int getPort = 0;

            // Only the part after the first backslash is taken as the instance: "(local)\inst"
            // gives server localhost and instance INST. Uppercasing makes the later match
            // case-insensitive.
            string[] splitter = original.Split('\\');
            if (splitter[0] == "(local)")
                serverPart = "localhost";
            else
                serverPart = splitter[0];

            if (splitter.Length > 1)
                instanceName = splitter[1].ToUpper();

            UdpClient sendReceive = null;
            try
            {
                IPHostEntry hostent = Dns.GetHostEntry(serverPart);
                IPAddress[] ipAddresses = hostent.AddressList;
                // The socket is created for the address family of the host's first address.
                if (ipAddresses.Length > 0)
                    sendReceive = new UdpClient(ipAddresses[0].AddressFamily);
                else
                    sendReceive = new UdpClient();

                byte[] sendBytes = new byte[1];
                sendBytes[0] = 0x03;

                sendReceive.Send(sendBytes, sendBytes.Length, serverPart, 1434);

                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                // Receive waits at most the timeout set on this client; a host that never answers
                // raises a SocketException, which is wrapped by the catch below.
                sendReceive.Client.ReceiveTimeout = 1000;
                byte[] receivedata = sendReceive.Receive(ref anyIP);

                if (receivedata != null)
                {
                    // The first three characters of the reply are dropped before parsing.
                    string serverData = Encoding.ASCII.GetString(receivedata).Substring(3);
                    if (ExceptionTracer.Level > 0)
                    {
                        ExceptionTracer.Print("    Instance Info: {0}", new object[] { serverData });
                        ExceptionTracer.Print("{0}", new object[] { string.Empty });
                    }

                    string[] servers = GetServers(serverData);
                    foreach (string entry in servers)
                    {
                        string[] items = entry.Split(';');
                        // Entries are ';'-separated key;value pairs, and items[3] is compared as
                        // the instance name; entries with ten or fewer items or not starting with
                        // ServerName are skipped.
                        if (items.Length > 9 && items[0] == "ServerName")
                        {
                            if (instanceName == string.Empty || instanceName == items[3].ToUpper())
                            {
                                // Scans keys at even positions from 2. In
                                // ServerName;H;InstanceName;A;IsClustered;No;Version;v;tcp;1433
                                // the key tcp sits at index 8, giving port 1433.
                                for (int i = 2; (i + 1) < items.Length; i += 2)
                                {
                                    if (items[i] == "tcp")
                                    {
                                        getPort = Int32.Parse(items[i + 1]);
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (found)
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // DNS, socket, timeout and parse failures are all rethrown through the exception
                // factory. needsResolve stays true, so the next property read tries again.
                throw ExceptionFactory.CreateBulkCopyConversionFailedException(e);
            }
            finally
            {
                if (sendReceive != null)
                    sendReceive.Close();
            }

            if (found)
            {
                needsResolve = false;
                server = serverPart;
                port = getPort;
            }
            else
                throw ExceptionFactory.CreateBulkCopyConversionFailedException((Exception)null);
        }
        
        /// <summary>
        /// Counts ";;" terminators, then cuts out the text before each one. Trailing text without a
        /// terminator is dropped, so "a;;b;;c" yields "a" and "b".
        /// </summary>
        private static string[] GetServers(string data)
        {
            int noOfServers = 0;
            int start = 0;

            do
            {
                start = data.IndexOf(";;", start);
                if (start != -1)
                {
                    start = start + 2;
                    noOfServers++;
                }
            } while (start != -1);

            string[] servers = new string[noOfServers];

            int sstart = 0;
            start = 0;

            for (; start < noOfServers; start++)
            {
                int index = data.IndexOf(";;", sstart);
                servers[start] = data.Substring(sstart, index - sstart);
                sstart = index + 2;
            }

            return servers;
        }

        #endregion
    }
}
