/*
 * Keeps six performance counters for each process, tracking connection pools, pooled and total
 * connections, the peak pooled count, and failed connects and commands. A subclass calls
 * InitCounters after construction. InitCounters creates the multi-instance category if it is
 * missing, builds an instance name from the entry assembly (or the domain's friendly name) and the
 * process id, and wraps each counter in a CounterHandle. If counters are disabled, or the category
 * cannot be created or reached, each handle keeps a null counter and all its operations do
 * nothing. Dispose removes each instance and is also triggered by domain unload, process exit and
 * terminating unhandled exceptions.
 */
namespace Database.Common
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Reflection;

    #endregion


	#region Common Counters
	/// <summary>
	/// The Counters implemented by this assembly.
	/// </summary>
	public class CommonCounters
	{
        #region RCS KeyWord
        internal const string RevisionTag = "$Revision:   1.7.1.0  $";
        #endregion


        #region Performance Counters
        private static class CounterDefinitions
        {
            internal const int CounterCount = 6;

            /// <summary>
            /// These counter names must match the literal names passed to the CounterHandle
            /// constructors in InitCounters, so renaming one means renaming the other.
            /// </summary>
            internal readonly static CounterCreationData PoolsDefinition = new CounterCreationData("Current # of Connection Pools", "Current number of pools associated with the process.", PerformanceCounterType.NumberOfItems32);
            internal readonly static CounterCreationData PooledConnectionsDefinition = new CounterCreationData("Current # of Pooled Connections", "Current number of connections in all pools associated with the process",  PerformanceCounterType.NumberOfItems32);
            internal readonly static CounterCreationData AllConnectionsDefinition = new CounterCreationData("Current # of Pooled and Non-Pooled Connections", "Current number of connections, pooled or not.", PerformanceCounterType.NumberOfItems32);
            internal readonly static CounterCreationData PeakPooledDefinition = new CounterCreationData("Peak # of Pooled Connections", "The highest number of connections in all pools since the process started.", PerformanceCounterType.NumberOfItems32);
            internal readonly static CounterCreationData FailedConnectsDefinition = new CounterCreationData("Total # of Failed Connects", "The total number of connection open attempts that have failed for any reason.", PerformanceCounterType.NumberOfItems32);
            internal readonly static CounterCreationData FailedCommandsDefinition = new CounterCreationData("Total # of Failed Commands", "The total number of command executes that have failed for any reason.", PerformanceCounterType.NumberOfItems32);
        }


         // Class used to hold the Observed Counters
		internal sealed class CounterHandle
        {
			private readonly PerformanceCounterType counterType;
			/// <summary>
			/// Stays null when counters are disabled, when the category or instance name is null or
			/// empty, or when setup threw InvalidOperationException. Each method checks it, so
			/// callers never need to.
			/// </summary>
			private PerformanceCounter counter;

		
			// Constructor
			internal CounterHandle(string categoryName, string instanceName, string counterName, PerformanceCounterType type)  {
                counterType = type;

                if (ExceptionFactory.CountersEnabled == false)
                    return;

				try {
                        // InitCounters passes null for both names when category creation failed,
                        // which lands here and leaves the handle inert.
                        if (!ExceptionFactory.IsNullOrEmptyString(categoryName) && !ExceptionFactory.IsNullOrEmptyString(instanceName)) {
						    counter = new PerformanceCounter();				
                            counter.CategoryName = categoryName;
                            counter.CounterName = counterName;
                            counter.InstanceName = instanceName;
                            // Process lifetime ties the instance to this process. ReadOnly must be
                            // false before RawValue can be written, and setting it to 0 clears any
                            // value left on an instance with the same name.
                            counter.InstanceLifetime = PerformanceCounterInstanceLifetime.Process;
                            counter.ReadOnly = false;
						    counter.RawValue = 0;
                        }
			    } catch (InvalidOperationException ex) {
                    // This environment cannot access the category - trace and ignore it.
                    TraceLogger.TraceSwallowed(ex);
                }
            }

            // Decrement the counter
            internal void Decrement() {
                if (counter != null) {
                    counter.Decrement();
                }
            }

            // RemoveInstance from counters
            internal void RemoveInstance() {
                if (counter != null) {
                    counter.RemoveInstance();
                }
            }

            // Increment by 1
            internal void Increment() {
                if (counter != null) {
                    counter.Increment();
                }
            }
            // Copy counter
            internal void TakeMaxValueFrom(CounterHandle other) {
                // Raises this counter to the other counter's raw value only when that value is
                // larger, so the peak never goes down. For example, if this counter is 5 and the
                // other is 7, it becomes 7; if the other is 3, it stays 5. Nothing happens unless
                // both counters exist.
                if (counter != null && other.counter != null) {
                    long value = other.counter.RawValue;
                    if (value > counter.RawValue) {
                        counter.RawValue = value;
                    }
                }
			}
        }
        #endregion

        #region Variables
        internal CounterHandle PoolsCounter;
		internal CounterHandle PooledConnectionsCounter;
		internal CounterHandle AllConnectionsCounter;
		internal CounterHandle PeakPooledCounter;
		internal CounterHandle FailedConnectsCounter;
		internal CounterHandle FailedCommandsCounter;
        #endregion


        #region Constructor and dispose
        /// <summary>
        /// Handlers are attached here, but the counter fields stay null until InitCounters runs.
        /// RemoveCounter skips null handles, so an early Dispose is harmless.
        /// </summary>
        protected CommonCounters() {
			AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnDomainUnload);
			AppDomain.CurrentDomain.ProcessExit  += new EventHandler(OnProcessExit);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
        }

		#region Create Perfmon Counters
		protected void InitCounters(string categoryName, string categoryHelp) {
			try {
				// Any exception from the existence check or from creation is caught below. It
				// turns off the counters instead of failing the caller.
				if (!PerformanceCounterCategory.Exists(categoryName)) {
					CounterCreationDataCollection counters = new CounterCreationDataCollection();			
					counters.Add(CounterDefinitions.PoolsDefinition);
					counters.Add(CounterDefinitions.PooledConnectionsDefinition);
					counters.Add(CounterDefinitions.AllConnectionsDefinition);
					counters.Add(CounterDefinitions.PeakPooledDefinition);
					counters.Add(CounterDefinitions.FailedConnectsDefinition);
					counters.Add(CounterDefinitions.FailedCommandsDefinition);
					PerformanceCounterCategory.Create(categoryName, categoryHelp, PerformanceCounterCategoryType.MultiInstance, counters);
				}
			}
			catch (Exception) {
				// A null category name makes the instance name null as well, so every handle built
				// below is inert.
				categoryName = null;
			}
			string instanceName;
			if (categoryName == null) {
				instanceName = null;
			}
			else {
				instanceName = this.CreateInstanceName();
			}
			PoolsCounter = new CounterHandle(categoryName, instanceName, "Current # of Connection Pools", CounterDefinitions.PoolsDefinition.CounterType);
			PooledConnectionsCounter = new CounterHandle(categoryName, instanceName, "Current # of Pooled Connections", CounterDefinitions.PooledConnectionsDefinition.CounterType);
			AllConnectionsCounter = new CounterHandle(categoryName, instanceName, "Current # of Pooled and Non-Pooled Connections", CounterDefinitions.AllConnectionsDefinition.CounterType);
			PeakPooledCounter = new CounterHandle(categoryName, instanceName, "Peak # of Pooled Connections", CounterDefinitions.PeakPooledDefinition.CounterType);
			FailedConnectsCounter = new CounterHandle(categoryName, instanceName, "Total # of Failed Connects", CounterDefinitions.FailedConnectsDefinition.CounterType);
			FailedCommandsCounter = new CounterHandle(categoryName, instanceName, "Total # of Failed Commands", CounterDefinitions.FailedCommandsDefinition.CounterType);
		}
		#endregion
		

        /// <summary>
        /// Can run more than once, for example explicitly and again at process exit or domain
        /// unload. Each run calls RemoveInstance on every handle that has a live counter.
        /// </summary>
        public virtual void Dispose() {
			this.RemoveCounter(PoolsCounter);
			this.RemoveCounter(PooledConnectionsCounter);
			this.RemoveCounter(AllConnectionsCounter);
			this.RemoveCounter(PeakPooledCounter);
			this.RemoveCounter(FailedConnectsCounter);
			this.RemoveCounter(FailedCommandsCounter);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            // Only a terminating exception disposes the counters, because the process keeps
            // running after a non-terminating one.
            if (e!=null && e.IsTerminating) {
				Dispose();
            }
        }
		private void OnProcessExit(object sender, EventArgs e) {
			Dispose();
		}
		private void OnDomainUnload(object sender, EventArgs e) {
			Dispose();
		}
        #endregion
		

		#region Helper Methods
		/// <summary>
		/// Creates the Instance name for this process
		/// </summary>
		private string CreateInstanceName() {
			// derive a unique name based on the process id and the assembly name
			string sName = null;
			// GetEntryAssembly can return null, for example when the process was started from
			// unmanaged code, so the domain's friendly name is the fallback.
			Assembly currAssembly = Assembly.GetEntryAssembly();
			if (currAssembly != null) {
				sName = currAssembly.GetName().Name;
			}
			if (ExceptionFactory.IsNullOrEmptyString(sName)) {
				// If assembly cannot be derived, use friendly name
				AppDomain appDom = AppDomain.CurrentDomain;
				if (appDom != null) {
					sName = appDom.FriendlyName;
				}
	
			}
			// Appending the process id keeps instances from separate runs of the same program
			// apart. For example, an assembly named Loader in process 4242 gives "Loader[4242]".
			sName = string.Format("{0}[{1}]",sName,Process.GetCurrentProcess().Id);

			// Parentheses become brackets, and '#', '/' and '\' become underscores, because
			// performance counter instance names do not accept these characters.
			sName = sName.Replace('(', '[');
			sName = sName.Replace(')', ']');
			sName = sName.Replace('#','_');
			sName = sName.Replace('/','_');
			sName = sName.Replace('\\','_');
			// Instance names are limited to 127 characters. A longer name is cut to its first 127,
			// which can drop the process id suffix.
			if (sName != null && sName.Length > 127) {
				sName = sName.Substring(0, 127);
			}
			return sName;
		}
		
		/// <summary>
		/// Handles are null if InitCounters never ran, so the check lets Dispose work in that case
		/// too.
		/// </summary>
		private void RemoveCounter(CounterHandle counterInst) {
			if (counterInst != null) {
				counterInst.RemoveInstance();
			}
		}
	
		#endregion
    }
	#endregion
}
