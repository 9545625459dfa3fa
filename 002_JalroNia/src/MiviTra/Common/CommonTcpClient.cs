/*
 * Opens a TCP connection in its constructor and then reports the local end of it as text and hex
 * strings. A literal IP address connects directly, recreating the socket when its address family
 * differs; any other string is resolved by TcpClient.Connect. The local-address properties read
 * the connected socket and fall back to fixed values when the client is not active.
 */
namespace MiviTra.Common
{
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;

    using Microsoft.Win32;

    sealed class CommonTcpClient : TcpClient
    {
        //---------------------------------------------------------------------
        internal CommonTcpClient(string host, int port)
        {
            IPAddress ipAddress = null;

            if (IPAddress.TryParse(host, out ipAddress))
            {
                // TcpClient() made an IPv4 socket; an IPv6 address needs a socket of its family.
                if (ipAddress.AddressFamily != Client.AddressFamily)
                {
                    Client.Close();
                    Client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                }
                Connect(ipAddress, port);
            }
            else
            {
                // A host name is resolved and connected by TcpClient.
                Connect(host, port);
            }
        }

        //---------------------------------------------------------------------
        internal byte[] GetLocalIPAddressBytes()
        {
            // This method should be called when the connection has been established.
            byte[] address = null;

            // Active is true only after a successful connect; before that, null is returned.
            if (this.Active)
            {
                Socket socket = this.Client;
                address = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
            }

            return address;
        }

        //---------------------------------------------------------------------
        internal string LocalIpAddress
        {
            get
            {
                if (this.Active)
                {
                    Socket socket = this.Client;
                    // IPv4 gives dotted form and IPv6 colon form.
                    return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
                }
                return null;
            }
        }
        
        //---------------------------------------------------------------------
        internal string LocalIpAddressHex
        {
            get
            {
                byte[] sourceBytes;

                if (this.Active)
                {
                    sourceBytes = this.GetLocalIPAddressBytes();
                }
                else
                {
                    // Default to all zeros IP Address
                    sourceBytes = new byte[4];
                }

                return CommonUtility.BytesToString(sourceBytes, sourceBytes.Length);
            }
        }

        //---------------------------------------------------------------------
        internal string LocalPortHex
        {
            get
            {
                if (this.Active)
                {
                    Socket socket = this.Client;
                    // Four uppercase hex digits, e.g. port 50000 gives C350.
                    return ((IPEndPoint)socket.LocalEndPoint).Port.ToString("X4",
                                     CultureInfo.InvariantCulture);
                }

                // Default to Zero
                return "0000";
            }
        }
    }
}
