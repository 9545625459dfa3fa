using System;
using System.Net.Sockets;
using System.Net;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// TCP client used for the connection to the application server.
	/// </summary>
	internal class DRDATcpClient : TcpClient
	{
		internal const string footprint =  "$Revision:   1.5  $";

		/// <summary>
		/// Initialize the Client with no local connection
		/// </summary>
		internal DRDATcpClient() 
		{
		}

		/// <summary>
		/// Initializes the TCP conection using the LocalEndPoint join params
		/// </summary>
		/// <param name="localEP">LocalEndPoint to be use when connecting to the application server</param>
		internal DRDATcpClient(IPEndPoint localEP) : base(localEP)
		{
			
		}

		/// <summary>
		/// Connects to the application server
		/// </summary>
		/// <param name="hostname">Application server hostname or IP address</param>
		/// <param name="port">Application server port</param>
		internal DRDATcpClient(String hostname,int port) 
		{
			// A leading digit tries an IP literal first. A name that starts with a digit but fails
			// to parse falls back to connecting by name. An empty hostname throws from
			// Char.IsDigit before any connect.
			if (Char.IsDigit( hostname, 0)) // need to be smart about this
			{
				try
				{
					IPAddress ipaddr = IPAddress.Parse(hostname);
					// TcpClient() made an IPv4 socket; an IPv6 address needs a socket of its family.
					if (ipaddr.AddressFamily != Client.AddressFamily)
					{
						Client.Close();
						Client = new Socket(ipaddr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					}
					Connect(ipaddr, port);
				}
				catch(FormatException)
				{
					Connect(hostname, port);
				}
				return;
			}
			Connect(hostname, port);
		}

		/// <summary>
		/// Gets the IP address (in decimal format) of the local connection
		/// </summary>
		internal String LocalIpAddress
		{
			get
			{
				// Returns null when not connected.
				if (this.Active)
				{
					Socket s = Client;
					return ((IPEndPoint)s.LocalEndPoint).Address.ToString();
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the IP address (in hex format) of the local connection.
		/// </summary>
		internal String LocalIpAddressHex
		{
			get
			{
				if (this.Active)
				{
					Socket s = Client;
					IPEndPoint e = (IPEndPoint)s.LocalEndPoint;
					IPAddress i = e.Address;
					long addrLong = i.Address;
					return IPAddress.HostToNetworkOrder( (int) addrLong ).ToString("X8");
				}
				// Not connected gives zeros, unlike LocalIpAddress, which gives null.
				return "00000000";
			}
		}

		/// <summary>
		/// Gets the local port for the local connection
		/// </summary>
		internal String LocalPort
		{
			get
			{
				if (this.Active)
				{
					Socket s = Client;
					return ((IPEndPoint)s.LocalEndPoint).Port.ToString();
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the local port (in hex format) for the local connection
		/// </summary>
		internal String LocalPortHex
		{
			get
			{
				if (this.Active)
				{
					Socket s = Client;
					int hostOrderPort = ((IPEndPoint)s.LocalEndPoint).Port;
					// The port in host order as four hex digits, so 50000 gives "C350".
					return hostOrderPort.ToString("X4");
				}
				return "0000";
			}
		}
	}
}
