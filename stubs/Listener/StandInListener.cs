// Shared by the server stand-ins in stubs/ (SQL Server, Sybase, Oracle, DB2): listens on
// 127.0.0.1, serves each accepted connection with a session on a thread of its own, and on
// Dispose stops listening and closes the sessions still open.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
	interface IStandInSession : IDisposable
	{
		void Run();
	}

	public abstract class StandInListener : IDisposable
	{
		readonly List<IStandInSession> sessions = new List<IStandInSession>();
		TcpListener listener;

		public int Port { get; private set; }

		public int Start()
		{
			return Start(0);
		}

		internal int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
			return Port;
		}

		// The session that serves a connection just accepted.
		internal abstract IStandInSession Open(TcpClient client);

		void Accept()
		{
			try
			{
				while (true)
				{
					IStandInSession session = Open(listener.AcceptTcpClient());
					lock (sessions)
						sessions.Add(session);
					var thread = new Thread(session.Run);
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		internal void Remove(IStandInSession session)
		{
			lock (sessions)
				sessions.Remove(session);
		}

		public virtual void Dispose()
		{
			if (listener != null)
				listener.Stop();
			List<IStandInSession> open;
			lock (sessions)
				open = new List<IStandInSession>(sessions);
			foreach (IStandInSession session in open)
				session.Dispose();
		}
	}
}
