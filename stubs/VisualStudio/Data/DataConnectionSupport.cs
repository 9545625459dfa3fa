// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataConnectionSupport,
// written from the calls and overrides of part 006.
using System;

namespace Microsoft.VisualStudio.Data
{
	public abstract class DataConnectionSupport : IServiceProvider
	{
		public virtual string ConnectionString { get; set; }

		public abstract DataConnectionState State { get; }

		public abstract object ProviderObject { get; }

		/// <summary>The DataConnection that owns this support object.</summary>
		public object Site { get; set; }

		public abstract bool Open(bool doPromptCheck);

		public abstract void Close();

		public object GetService(Type serviceType)
		{
			return GetServiceImpl(serviceType);
		}

		protected virtual object GetServiceImpl(Type serviceType)
		{
			return null;
		}
	}
}
