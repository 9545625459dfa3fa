namespace JalroNia.Data.Common.Utilities
{
    using System.Diagnostics;

    /// <summary>
    /// Each field holds the name, help text and type that Windows uses when the counter category is
    /// registered. NumberOfCounters must match the number of counter fields here, so adding or
    /// removing a counter means updating that constant as well. All six use NumberOfItems32, which
    /// stores a raw 32-bit value, so even the peak and total counts are plain values that the
    /// driver sets and Windows shows unchanged, not rates Windows works out. The names are fixed
    /// strings that readers of the counters look up, so renaming one breaks those readers.
    /// </summary>
    internal static class CreationData
    {
        // Number of counters.
        internal const int NumberOfCounters = 6;

        // Counter data for current number of pools.
        internal static readonly CounterCreationData CurrentNumberOfConnectionPools = new CounterCreationData(
            "Current # of Connection Pools",
            "Current number of pools associated with the process.",
            PerformanceCounterType.NumberOfItems32);

        // Counter data for current number of pooled connections.
        internal static readonly CounterCreationData CurrentNumberOfPooledConnections = new CounterCreationData(
            "Current # of Pooled Connections",
            "Current number of connections in all pools associated with the process",
            PerformanceCounterType.NumberOfItems32);

        // Counter data for current number of connections.
        internal static readonly CounterCreationData CurrentNumberOfConnections = new CounterCreationData(
            "Current # of Pooled and Non-Pooled Connections",
            "Current number of connections, pooled or not.",
            PerformanceCounterType.NumberOfItems32);

        // Counter data for peak number of pooled connections
        internal static readonly CounterCreationData PeakNumberOfPooledConnections = new CounterCreationData(
            "Peak # of Pooled Connections",
            "The highest number of connections in all pools since the process started.",
            PerformanceCounterType.NumberOfItems32);

        // Counter data for total number of failed connection opens.
        internal static readonly CounterCreationData TotalNumberOfFailedConnects = new CounterCreationData(
            "Total # of Failed Connects",
            "The total number of connection open attempts that have failed for any reason.",
            PerformanceCounterType.NumberOfItems32);
            
        // Counter data for the total number of failed executes
        internal static readonly CounterCreationData TotalNumberOfFailedCommands = new CounterCreationData(
            "Total # of Failed Commands",
            "The total number of command executes that have failed for any reason.",
            PerformanceCounterType.NumberOfItems32);
    }
}
