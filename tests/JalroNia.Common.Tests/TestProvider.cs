using System;
using System.Security;
using System.Security.Permissions;
using System.Transactions;
using Database.Common;
using MiviTra.Common;
using MiviTra.License;

namespace JalroNia.Common.Tests
{
	// The smallest provider on the shared session framework: what each provider's own
	// options, session and session factory add, minus the server.
	internal sealed class TestOptions : CommonConnectionOptions
	{
		internal TestOptions(string connectionString) : base(connectionString)
		{
			ValidateConnectionString();
		}

		protected internal override PermissionSet CreatePermissionSet()
		{
			return new PermissionSet(PermissionState.None);
		}
	}

	internal sealed class TestCounters : CommonCounters
	{
		internal TestCounters()
		{
			InitCounters("JalroNia.Common.Tests", "test counters");
		}
	}

	internal sealed class TestSession : CommonSession
	{
		internal TestSession(CommonSessionFactory factory, CommonConnectionOptions options) : base(factory, options)
		{
		}

		protected override void Connect()
		{
		}

		internal override void Activate(Transaction transaction)
		{
		}

		internal override void Deactivate()
		{
		}

		protected override void Disconnect()
		{
		}

		internal override string ServerVersion
		{
			get { return "1.0"; }
		}

		internal override string ServerVersionNormalized
		{
			get { return "01.00.0000"; }
		}

		internal override void SendEventInfoMessage(string message)
		{
		}
	}

	internal sealed class TestSessionFactory : CommonSessionFactory
	{
		internal TestSessionFactory() : base(new TestCounters())
		{
		}

		internal override CommonConnectionOptions CreateConnectionOptions(string connectionString)
		{
			return new TestOptions(connectionString);
		}

		protected override LicProviderType ProviderType
		{
			get { return LicProviderType.SQLServer; }
		}

		internal override CommonMetaDataFactory CreateMetaDataFactory(CommonSession session)
		{
			return null;
		}

		protected override CommonSession CreateSession(CommonConnectionOptions connectionOptions, CommonIdentity identity)
		{
			return new TestSession(this, connectionOptions);
		}
	}

	// The same for the pooled-connection framework (pool manager, pooled connection, options).
	internal sealed class TestPoolOptions : ConnectionStringOptions
	{
		internal TestPoolOptions(string connectionString) : base(connectionString)
		{
			ApplyOptionValues();
		}

		internal override void ParseConnectionString(string connectionString)
		{
			base.ParseConnectionString(connectionString);
			ApplyOptionValues();
		}

		protected internal override PermissionSet GetPermissionSet()
		{
			return new PermissionSet(PermissionState.None);
		}
	}

	internal sealed class TestPooledConnection : PooledConnection
	{
		internal bool failClose;

		internal TestPooledConnection(ConnectionPoolManager manager, ConnectionStringOptions options, int id) : base(manager, options, id)
		{
		}

		protected override void OpenCore()
		{
		}

		internal override void EnlistTransaction(Transaction transaction)
		{
		}

		internal override void ResetForReuse()
		{
		}

		protected override void CloseCore()
		{
			if (failClose)
			{
				throw new InvalidOperationException("close failed");
			}
		}

		internal override string GetDataSource()
		{
			return "test";
		}

		internal override string GetServerName()
		{
			return "test";
		}

		internal override void SwitchDatabase(string database)
		{
		}

		internal override string GetServerVersion()
		{
			return "1.0";
		}
	}

	internal sealed class TestPoolManager : ConnectionPoolManager
	{
		internal TestPoolManager() : base(new TestCounters())
		{
		}

		protected override PooledConnection CreateConnection(ConnectionStringOptions options, CommonIdentity userKey, int connectionId)
		{
			return new TestPooledConnection(this, options, connectionId);
		}

		internal override ConnectionStringOptions CreateOptions()
		{
			return new TestPoolOptions("");
		}

		internal override SchemaReader CreateSchemaProvider(PooledConnection connection)
		{
			return null;
		}

		protected override LicProviderType GetLicenseType()
		{
			return LicProviderType.DB2;
		}
	}
}
