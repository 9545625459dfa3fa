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
}
