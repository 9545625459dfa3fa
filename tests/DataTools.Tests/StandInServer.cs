using System;
using System.IO;
using Microsoft.VisualStudio.Data;

namespace DataTools.Tests
{
	/// <summary>
	/// A provider's stand-in on 127.0.0.1 over a temporary folder (started by the subclass). The
	/// package's connections open behind the provider's licence check (SkipLicCheck on the provider
	/// connection the connection support made); Dispose stops the stand-in and empties the pool.
	/// </summary>
	public abstract class StandInServer : IDisposable
	{
		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "datatools-" + Guid.NewGuid().ToString("N"));
		protected IDisposable StandIn;
		readonly DataProviderObjectFactory factory;
		readonly Action<object> skipLicCheck;
		readonly Action<string> clearPool;

		protected StandInServer(DataProviderObjectFactory factory, Action<object> skipLicCheck, Action<string> clearPool)
		{
			this.factory = factory;
			this.skipLicCheck = skipLicCheck;
			this.clearPool = clearPool;
		}

		internal string ConnectionString { get; set; }

		internal DataConnection Open()
		{
			DataConnection connection = new DataConnection(factory, ConnectionString);
			skipLicCheck(connection.ConnectionSupport.ProviderObject);
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			StandIn.Dispose();
			clearPool(ConnectionString);
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
