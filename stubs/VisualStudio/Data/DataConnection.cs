// Stand-in for Visual Studio's data-designer connection (Microsoft.VisualStudio.Data.DataConnection),
// written from the calls of part 006. The host builds one from a provider object factory and a
// connection string; the provider's DataConnectionSupport does the work.
using System;
using System.Threading;

namespace Microsoft.VisualStudio.Data
{
	public class DataConnection : IServiceProvider
	{
		private readonly DataConnectionSupport m_support;
		private readonly object m_lock = new object();
		private DataCommand m_command;
		private DataTransaction m_transaction;

		public DataConnection(DataProviderObjectFactory factory, string connectionString)
		{
			m_support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
			m_support.Site = this;
			m_support.ConnectionString = connectionString;
		}

		public DataConnectionSupport ConnectionSupport
		{
			get { return m_support; }
		}

		public DataConnectionState State
		{
			get { return m_support.State; }
		}

		public string DisplayConnectionString
		{
			get { return m_support.ConnectionString; }
			set { m_support.ConnectionString = value; }
		}

		public DataSourceInformation SourceInformation
		{
			get { return (DataSourceInformation)GetService(typeof(DataSourceInformation)); }
		}

		public DataObjectItemComparer ObjectItemComparer
		{
			get { return (DataObjectItemComparer)GetService(typeof(DataObjectItemComparer)); }
		}

		public DataCommand Command
		{
			get { return m_command ?? (m_command = new DataCommand(this)); }
		}

		public DataTransaction Transaction
		{
			get { return m_transaction ?? (m_transaction = new DataTransaction(this)); }
		}

		public object GetService(Type serviceType)
		{
			return m_support.GetService(serviceType);
		}

		/// <summary>Opens without a prompt; an incomplete connection string is the provider's to refuse.</summary>
		public void Open()
		{
			if (!m_support.Open(false))
			{
				throw new DataConnectionOpenCanceledException();
			}
		}

		public void Close()
		{
			m_support.Close();
		}

		public object GetLockedProviderObject(int timeout)
		{
			if (timeout < 0)
			{
				Monitor.Enter(m_lock);
			}
			else if (!Monitor.TryEnter(m_lock, timeout))
			{
				throw new TimeoutException();
			}
			return m_support.ProviderObject;
		}

		public void UnlockProviderObject()
		{
			Monitor.Exit(m_lock);
		}
	}
}
