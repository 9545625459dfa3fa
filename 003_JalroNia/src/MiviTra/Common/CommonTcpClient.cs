/*
 * Opens a TCP connection as soon as it is constructed and reports the local end of that connection
 * as an address, bytes or formatted strings, falling back to null or zero placeholders when the
 * socket is not active.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

namespace MiviTra.Common {

internal sealed class CommonTcpClient : TcpClient {
  internal CommonTcpClient(string host, int port) {

    //
    // Handle case where host name is really an IP address
    //
    IPAddress ipAddress = null;
    // A literal IP address is connected directly, while any other text goes through host-name
    // resolution.
    if(IPAddress.TryParse(host, out ipAddress)) {
      Connect(ipAddress, port);
    }
    else {
      Connect(host, port);
    }
  }


  internal byte[] GetLocalIPAddressBytes() {
    byte[]   ipAddressByteArray = null;
    if(Active) {
      Socket s = this.Client;
      IPEndPoint ep = (IPEndPoint)s.LocalEndPoint;
      // Gives 4 bytes for an IPv4 endpoint or 16 for IPv6.
      ipAddressByteArray = ep.Address.GetAddressBytes();
    }
    return ipAddressByteArray;
  }

  internal string LocalIpAddress {
    get {
      if(Active) {
        Socket s = this.Client;
        return ((IPEndPoint)s.LocalEndPoint).Address.ToString();
      }
      return null;
    }
  } //LocalIpAddress

  internal string LocalIpAddressHex {
    get {
      byte[] ipAddressByteArray;
      
      if(Active) {
        ipAddressByteArray = GetLocalIPAddressBytes();
      }
      else {
        // When inactive, four zero bytes stand in for the address.
        ipAddressByteArray = new byte[] { 0, 0, 0, 0 };
      }

      return CommonUtility.BytesToString(ipAddressByteArray, ipAddressByteArray.Length);
    }
  } //LocalIpAddressHex

  internal string LocalPortHex {
    get {

      if(Active) {
        Socket s = this.Client;
        // Formats the port as at least four uppercase hex digits, for example port 1521 becomes
        // "05F1".
        return ((IPEndPoint)s.LocalEndPoint).Port.ToString("X4", CultureInfo.InvariantCulture); //Port is Int32 "X4" ==> 4 number format
      }
      else {
        return "0000"; //Port is Int32 "X4" ==> 4 number format
      }
    }
  } //LocalPortHex

} //class CommonTcpClient
} //namespace MiviTra.Common
