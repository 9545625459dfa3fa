namespace JalroNia.Data.Common.Utilities
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Creates and checks the multi-instance performance counter category of each provider, with
    /// the six counters of CreationData. The providers open these counters under their own
    /// category name (SOURCE_NAME, e.g. "JalroNia.SQLServer") with one instance per process, so
    /// the category must be multi-instance and the names must match the providers' resources.
    /// </summary>
    public class PerformanceCountersUtility
    {
        private static readonly string[] ProviderNames = { "JalroNia.DB2", "JalroNia.Oracle", "JalroNia.SQLServer", "JalroNia.Sybase" };

        // Category name and description by provider, as the providers' SOURCE_NAME and
        // COUNTER_CATEGORY_DESCRIPTION resources give them ("JalroNia.SQLServer",
        // "ADO.NET Driver Counters for JalroNia.SQLServer").
        public readonly Dictionary<string, string> CounterCategoryNames = new Dictionary<string, string>();
        public readonly Dictionary<string, string> CounterCategoryDescriptions = new Dictionary<string, string>();

        public PerformanceCountersUtility()
        {
            foreach (string provider in ProviderNames)
            {
                CounterCategoryNames[provider] = provider;
                CounterCategoryDescriptions[provider] = "ADO.NET Driver Counters for " + provider;
            }
        }

        /// <summary>
        /// True when the category exists and holds all of its counters.
        /// </summary>
        public bool CheckForCounters(string categoryName)
        {
            if (!PerformanceCounterCategory.Exists(categoryName))
                return false;
            foreach (CounterCreationData data in Counters())
            {
                if (!PerformanceCounterCategory.CounterExists(data.CounterName, categoryName))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the category; an existing one is deleted and created again when forceRecreate
        /// is set or when it lacks some of its counters, and kept otherwise.
        /// </summary>
        public void CreateCounters(string categoryName, string categoryDescription, bool forceRecreate)
        {
            if (PerformanceCounterCategory.Exists(categoryName))
            {
                if (!forceRecreate && CheckForCounters(categoryName))
                    return;
                PerformanceCounterCategory.Delete(categoryName);
            }
            PerformanceCounterCategory.Create(categoryName, categoryDescription, PerformanceCounterCategoryType.MultiInstance, Counters());
        }

        private static CounterCreationDataCollection Counters()
        {
            return new CounterCreationDataCollection(new CounterCreationData[] {
                CreationData.CurrentNumberOfConnectionPools,
                CreationData.CurrentNumberOfPooledConnections,
                CreationData.CurrentNumberOfConnections,
                CreationData.PeakNumberOfPooledConnections,
                CreationData.TotalNumberOfFailedConnects,
                CreationData.TotalNumberOfFailedCommands });
        }
    }
}
