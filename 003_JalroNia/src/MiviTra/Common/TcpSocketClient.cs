/*
 * Opens a TCP connection as soon as it is constructed and reports the local end of that connection
 * as text and as hex.
 */
using System.Net;
using System.Net.Sockets;
using System.Globalization;

namespace MiviTra.Common
{
	internal sealed class TcpSocketClient : TcpClient
	{
		internal TcpSocketClient(string host, int port)
		{
			IPAddress address = null;
			// A literal IP address connects directly; any other host string is resolved by
			// TcpClient.Connect.
			if (IPAddress.TryParse(host, out address))
			{
				Connect(address, port);
			}
			else
			{
				Connect(host, port);
			}
		}

		internal byte[] LocalAddressBytes()
		{
			byte[] array = null;
			if (Active)
			{
				Socket client = Client;
				array = ((IPEndPoint)client.LocalEndPoint).Address.GetAddressBytes();
			}
			return array;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal string LocalAddress()
		{
			if (Active)
			{
				Socket client = Client;
				return ((IPEndPoint)client.LocalEndPoint).Address.ToString();
			}
			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal string LocalAddressHex()
		{
			// When not connected, four zero bytes are formatted in place of the address; an IPv6
			// connection yields 16 bytes.
			byte[] array;
			if (Active)
			{
				array = LocalAddressBytes();
			}
			else
			{
				array = new byte[4];
			}
			return SharedHelpers.BytesToHex(array, array.Length);
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal string LocalPortHex()
		{
			if (Active)
			{
				Socket client = Client;
				// Port as four uppercase hex digits, for example 50000 gives C350.
				return ((IPEndPoint)client.LocalEndPoint).Port.ToString("X4", CultureInfo.InvariantCulture);
			}
			return "0000";
		}
	}
}
