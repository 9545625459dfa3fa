using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Transactions;
using System.Net.Sockets;
using System.Text;
using System.Net;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	/// <summary>Alternate Server information.
	/// </summary>
	/// <version>4.3.50</version>
	internal class SQLServerAlternateServer
	{
        internal const String footprint = "$Revision:   1.6  $";
	    private bool m_needInstanceInfo;
		private String m_host = System.String.Empty;
		/// <summary>
		/// 1433 is used when no port is given, and is replaced once an instance lookup succeeds.
		/// </summary>
		private	int    m_port = 1433;
		private String m_server = System.String.Empty;
		/// <summary>
		/// Seconds the instance lookup waits for the browser's answer (the connection timeout).
		/// </summary>
		private int m_timeout;
		
		/// <summary> Getter for property host.
		/// </summary>
		/// <returns> Value of property host.
		/// </returns>
		internal String Host
		{
			get
			{	
				if (m_needInstanceInfo)
					GetInstanceInfo();

				return m_host;
			}
		}

		/// <summary> Getter for property port.
		/// </summary>
		/// <returns> Value of property port.
		/// </returns>
		internal int Port
		{
			get
			{	
				if (m_needInstanceInfo)
					GetInstanceInfo();

				return m_port;
			}
		}

		/// <summary> Getter for server when instance name is provided
		/// </summary>
		/// <returns> Value of server.
		/// </returns>
		internal String Server
		{
			get
			{
				return m_server;
			}
		}

		
		/// <summary>Constructor class.
		/// </summary>
		internal SQLServerAlternateServer (String server, int timeout)
		{
			m_server = server;
			m_timeout = timeout;
			// The port is looked up lazily on first access to Host or Port.
			m_needInstanceInfo = true;
		}

		/// <summary>Constructor class.
		/// </summary>
		internal SQLServerAlternateServer (String host, String portStr)
		{
			// Use the default port unless portStr is neither null nor empty.
			if (host == null)
				m_host = "";
			else
				m_host = host;

			if (String.IsNullOrEmpty(portStr))
                m_port = 1433;
			else
				m_port = int.Parse(portStr);

			m_needInstanceInfo = false;
		}
		
		/// <summary>get neccessary infos to create TDS connection
		/// </summary>
		private void GetInstanceInfo()
		{
			bool instanceExist = false;
			string instanceName = string.Empty;
			string serverName = string.Empty;
			int port = 0;
			
			// Input like "host\instance" splits into host and instance name; without a backslash
			// every instance matches.
			string[] serverStr = m_server.Split('\\');
			string[] instanceInfoArray;
            
			if (serverStr[0] == "(local)") //if we have a localhost keyword, use the localhost
				serverName = "localhost";
			else
				serverName = serverStr[0];

			// Uppercased so the match against the reply's instance name ignores case.
			if (serverStr.Length > 1)
				instanceName = serverStr[1].ToUpper();
			
			UdpClient udpClient = null;

			try
			{
				System.Net.IPHostEntry iPHostEntry = System.Net.Dns.GetHostEntry(serverName);
				System.Net.IPAddress[] adressList = iPHostEntry.AddressList;

				// The socket uses the family of the first resolved address so an IPv6-only host
				// can be reached.
				if (adressList.Length>0)
					udpClient = new UdpClient(adressList[0].AddressFamily);
				else
					udpClient = new UdpClient();

				//SQL Server Resolution Protocol is 2, but in this we will use UDP with 3
				//according to MSDN documentation
				byte[] requestData = new byte[1];
				requestData[0] = 3;
			    
				// The browser service answers on UDP port 1434.
				udpClient.Send(requestData, requestData.Length, serverName, 1434);
			
				IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, 0);
				// Waits up to the connection timeout (0 waits on) for a datagram.
				udpClient.Client.ReceiveTimeout = m_timeout * 1000;
				byte[] receiveBytes = udpClient.Receive(ref ipEndPoint);

				if(receiveBytes != null)
				{				
					// The first three bytes of the reply are a header before the text.
					String instanceDataStr = Encoding.ASCII.GetString(receiveBytes).Substring(3);
				
					if (CommonTrace.EnableTrace >0)
					{
						CommonTrace.WriteLine("    Instance Info: {0}",instanceDataStr);
						CommonTrace.WriteLine("{0}",String.Empty);
					}
					
					//Instance Info is returned as a string with format:
					// ServerName;...;;ServerName;...;;
					//Instance1;Info1;...;;Instance2;Info2;...;;
					//we will get instances info
					
					instanceInfoArray = GetInstances(instanceDataStr);
				
					foreach (String instance in instanceInfoArray)
					{
						String[] instanceInfo = instance.Split(';');
				
						// Entries shorter than ten fields or not starting with "ServerName" are
						// ignored.
						if (instanceInfo.Length > 9 && instanceInfo[0] == "ServerName")
						{
							//check if provided instance name or TCP port to connect
							//is valid
							if (instanceName == String.Empty || instanceName == instanceInfo[3].ToUpper())   
							{
								// Fields after the first two are read as key;value pairs, and the
								// first "tcp" key gives the port.
								for (int i=2; i+1 < instanceInfo.Length; i += 2)
								{
									if (instanceInfo[i] == "tcp")
									{
										port = int.Parse(instanceInfo[i+1]);
										instanceExist = true;
										break;
									}
								}
							}
						}
						if (instanceExist)
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Every failure, including a DNS or parse error, becomes the same invalid-instance
				// error.
				throw SEM.InvalidOrInactiveInstance(e);
			}
			finally
			{
				if (udpClient != null)
					udpClient.Close();
			}

			if (instanceExist)
			{
				// Cached only on success, so a failed lookup is retried on the next access.
				m_needInstanceInfo = false;
				m_host = serverName;
				m_port = port;
			}
			else
				throw SEM.InvalidOrInactiveInstance(null);
		}
		
		static private String[] GetInstances(String instanceInfo)
		{			
			int numberOfInstances = 0;
			int pointer = 0;
			
			do
			{
				// Each ";;" ends one instance entry; text after the last ";;" is dropped.
				pointer = instanceInfo.IndexOf(";;",pointer);
				if (pointer != -1)
				{
					pointer+=2;
					numberOfInstances++;
				}
			}
			while (pointer != -1);
			
			String[] token = new String[numberOfInstances];
			pointer     = 0;
			
			for (int i=0; i<numberOfInstances;i++)
			{
				int pointer2 = instanceInfo.IndexOf(";;",pointer);
			
				token[i] = instanceInfo.Substring(pointer,pointer2-pointer);
				pointer  = pointer2+2;
			}

			return token;
		}
	}
}
