// Shared by the server stand-ins in stubs/ (SQL Server, Sybase, Oracle, DB2): listens on
// 127.0.0.1, serves each accepted connection with a session on a thread of its own, and on
// Dispose stops listening and closes the sessions still open; it keeps the logins they accept.
using System;
using System.Collections.Generic;
using System.IO;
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
		readonly Dictionary<string, string> logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		TcpListener listener;

		public int Port { get; private set; }

		// The logins the stand-in knows; with none added, any login is accepted.
		public void AddLogin(string user, string password)
		{
			lock (logins)
				logins[user] = password;
		}

		internal bool AcceptsAnyLogin
		{
			get
			{
				lock (logins)
					return logins.Count == 0;
			}
		}

		// A known login's password, or null.
		internal string PasswordOf(string user)
		{
			lock (logins)
			{
				string password;
				return user != null && logins.TryGetValue(user, out password) ? password : null;
			}
		}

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

		// The next count bytes a client sends, or null when it closes the connection first.
		internal static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(buffer, read, count - read)) <= 0)
					return null;
			return buffer;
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
