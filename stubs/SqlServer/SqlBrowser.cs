// Stand-in for the SQL Server Browser (SSRP over UDP 1434): a client that names an instance,
// as in "Server=(local)\SQLEXPRESS", asks the browser for that instance's TCP port. This answers
// that one request (CLNT_UCAST_INST) for the instance names the stand-in serves, with its port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.SqlServer
{
	public sealed partial class SqlServerStandIn
	{
		const int BrowserPort = 1434;
		const byte InstanceRequest = 0x04, ServerResponse = 0x05;
		readonly HashSet<string> instances = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		UdpClient browser;

		// Answers the SQL Server Browser's request for instanceName on UDP 127.0.0.1:1434 (call
		// after Start); Dispose stops it.
		public void AnswerInstance(string instanceName)
		{
			lock (instances)
			{
				instances.Add(instanceName);
				if (browser != null)
					return;
				browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, BrowserPort));
			}
			var thread = new Thread(AnswerBrowserRequests);
			thread.IsBackground = true;
			thread.Start();
		}

		void AnswerBrowserRequests()
		{
			try
			{
				while (true)
				{
					var client = new IPEndPoint(IPAddress.Any, 0);
					byte[] request = browser.Receive(ref client);
					if (request.Length < 2 || request[0] != InstanceRequest)
						continue;
					string name = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
					lock (instances)
						if (!instances.Contains(name))
							continue;
					byte[] data = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + name.ToUpperInvariant()
						+ ";IsClustered;No;Version;11.0.3000.0;tcp;" + Port + ";;");
					var answer = new byte[3 + data.Length];
					answer[0] = ServerResponse;
					answer[1] = (byte)data.Length;
					answer[2] = (byte)(data.Length >> 8);
					data.CopyTo(answer, 3);
					browser.Send(answer, answer.Length, client);
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		void StopBrowser()
		{
			lock (instances)
				if (browser != null)
					browser.Close();
		}
	}
}
