// Stand-in for Visual Studio's package base class (Microsoft.VisualStudio.Shell.Package) as part
// 006 calls it: the host sites the package with its service provider, which calls Initialize;
// services added to the package are promoted to the host's container when asked.
using System;
using System.ComponentModel.Design;

namespace Microsoft.VisualStudio.Shell
{
	public abstract class Package : IServiceContainer, IServiceProvider
	{
		private static IServiceProvider s_globalProvider;
		private readonly ServiceContainer m_services = new ServiceContainer();
		private IServiceProvider m_site;

		public event EventHandler ToolboxInitialized;

		public event EventHandler ToolboxUpgraded;

		/// <summary>What the shell does when it loads the package.</summary>
		public void SetSite(IServiceProvider site)
		{
			m_site = site;
			if (s_globalProvider == null)
			{
				s_globalProvider = site;
			}
			Initialize();
		}

		protected virtual void Initialize()
		{
		}

		public static object GetGlobalService(Type serviceType)
		{
			return s_globalProvider == null ? null : s_globalProvider.GetService(serviceType);
		}

		protected object GetService(Type serviceType)
		{
			object service = m_services.GetService(serviceType);
			if (service == null && m_site != null)
			{
				service = m_site.GetService(serviceType);
			}
			return service;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		void IServiceContainer.AddService(Type serviceType, object serviceInstance)
		{
			((IServiceContainer)this).AddService(serviceType, serviceInstance, false);
		}

		void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
		{
			m_services.AddService(serviceType, serviceInstance);
			IServiceContainer host = promote && m_site != null ? m_site.GetService(typeof(IServiceContainer)) as IServiceContainer : null;
			if (host != null)
			{
				host.AddService(serviceType, serviceInstance);
			}
		}

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
		{
			((IServiceContainer)this).AddService(serviceType, callback, false);
		}

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
		{
			m_services.AddService(serviceType, callback);
			IServiceContainer host = promote && m_site != null ? m_site.GetService(typeof(IServiceContainer)) as IServiceContainer : null;
			if (host != null)
			{
				host.AddService(serviceType, (container, type) => callback(this, type));
			}
		}

		void IServiceContainer.RemoveService(Type serviceType)
		{
			m_services.RemoveService(serviceType);
		}

		void IServiceContainer.RemoveService(Type serviceType, bool promote)
		{
			m_services.RemoveService(serviceType);
		}
	}
}
