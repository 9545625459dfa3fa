/*
 * Maintains six per-process Windows performance counters for a data provider: connection pools,
 * pooled and total connections, the pooled-connection peak, and failed connects and commands.
 * createCounters must run before any increment or decrement. It registers the category if it is
 * missing and opens one writable instance per counter, all under a type-wide lock and guarded by
 * static flags. incrementCounter and decrementCounter index the shared array with the integer
 * constants below. Any failure during setup turns both into no-ops, so the provider keeps working
 * without counters.
 */
namespace MiviTra.Common {
using System;
using System.Diagnostics;
using System.Reflection;

internal class CCM
{
	// The following constant must be updated whenever a new build is delivered.
	// s_revision:   1.4
	internal const string footprint = "$Revision:   1.4  $";

	/// <summary>
	/// Indices into m_counters. The values 0 to 5 must stay inside the array length of 6 and line
	/// up with the NAME_ constants used when the instances are opened.
	/// </summary>
	internal const int CURRENT_POOLS      = 0;
	internal const int CURRENT_POOLED_CONS = 1;
	internal const int CURRENT_CONS       = 2;
	internal const int PEAK_POOLED_CONS   = 3;
	internal const int TOTAL_FAILED_CONS  = 4;
	internal const int TOTAL_FAILED_CMDS  = 5;

	/// <summary>
	/// These names both define the counters when the category is created and open them afterwards,
	/// so each must match exactly.
	/// </summary>
	private const string NAME_CURRENT_POOLS       = "Current # of Connection Pools";
	private const string NAME_CURRENT_POOLED_CONS = "Current # of Pooled Connections";
	private const string NAME_CURRENT_CONS        = "Current # of Pooled and Non-Pooled Connections";
	private const string NAME_PEAK_POOLED_CONS    = "Peak # of Pooled Connections";
	private const string NAME_TOTAL_FAILED_CONS   = "Total # of Failed Connects";
	private const string NAME_TOTAL_FAILED_CMDS   = "Total # of Failed Commands";

	/// <summary>
	/// Filled by createCounters and read by the increment and decrement methods; every connection
	/// in the process shares it.
	/// </summary>
	private static PerformanceCounter[] m_counters = new PerformanceCounter[6];
	/// <summary>
	/// Once set, it stays set for the life of the process and makes every counter update return
	/// immediately.
	/// </summary>
	private static bool exceptionOccured = false;
	/// <summary>
	/// Set before the try block, so a failed setup also counts as done and is never retried.
	/// </summary>
	private static bool created = false;

	internal static void createCounters(string providerName){

		// Locking on the type object serialises concurrent first opens, so the category is created
		// and the counters opened only once.
		lock(typeof(CCM)){

		if( created )
			return;

		if( exceptionOccured )
			return;

		// A null provider name returns without setting created, so a later call with a name can
		// still create the counters.
		if( providerName == null )
			return;

		created = true;
		// The category name combines a fixed prefix with the provider name, giving each provider
		// its own category.
		string categoryName = "TalraRa " + providerName + " .NET Data Provider";

		// If everything fails then we'll ignore peformance counters
		// and continue to use this provider.
		try{

		// The category and its six counter definitions are registered only when missing. An
		// existing category is reused as it stands, even if its counter set differs.
		if(!PerformanceCounterCategory.Exists(categoryName)){
			CounterCreationDataCollection counter_colls = new CounterCreationDataCollection();

			// s_counters_[CURRENT_POOLS]
			CounterCreationData counter_curr_pools = new CounterCreationData();
			counter_curr_pools.CounterName = NAME_CURRENT_POOLS;
			counter_curr_pools.CounterHelp = "Current number of pools associated with the process.";
			// NumberOfItems32 holds a raw instantaneous value, which is what Increment, Decrement
			// and the direct RawValue writes below operate on.
			counter_curr_pools.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_curr_pools);

			// s_counters[CURRENT_POOLED_CONS]
			CounterCreationData counter_curr_pooled_cons = new CounterCreationData();
			counter_curr_pooled_cons.CounterName = NAME_CURRENT_POOLED_CONS;
			counter_curr_pooled_cons.CounterHelp = "Current number of connections in all pools associated with the process.";
			counter_curr_pooled_cons.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_curr_pooled_cons);

			// s_counters_[CURRENT_CONS]
			CounterCreationData counter_curr_cons = new CounterCreationData();
			counter_curr_cons.CounterName = NAME_CURRENT_CONS;
			counter_curr_cons.CounterHelp = "Current number of connections, pooled or not.";
			counter_curr_cons.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_curr_cons);

			// s_counters_[PEAK_POOLED_CONS]
			CounterCreationData counter_peak_pooled_cons = new CounterCreationData();
			counter_peak_pooled_cons.CounterName = NAME_PEAK_POOLED_CONS;
			counter_peak_pooled_cons.CounterHelp = "The highest number of connections in all pools since the process started.";
			counter_peak_pooled_cons.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_peak_pooled_cons);

			// s_counters[TOTAL_FAILED_CONS]
			CounterCreationData counter_failed_cons = new CounterCreationData();
			counter_failed_cons.CounterName = NAME_TOTAL_FAILED_CONS;
			counter_failed_cons.CounterHelp = "The total number of connection open attempts that have failed for any reason.";
			counter_failed_cons.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_failed_cons);

			// s_counters[TOTAL_FAILED_CMDS]
			CounterCreationData counter_failed_cmds = new CounterCreationData();
			counter_failed_cmds.CounterName = NAME_TOTAL_FAILED_CMDS;
			counter_failed_cmds.CounterHelp = "The total number of command executes that have failed for any reason.";
			counter_failed_cmds.CounterType = PerformanceCounterType.NumberOfItems32;
			counter_colls.Add(counter_failed_cmds);

			PerformanceCounterCategory.Create(categoryName, categoryName, counter_colls);
		}

		// With a shared, non-readonly instance of PerformanceCounter, the constructor
		// will attempt to write the counter to the registry.
		// This means that with a shared process an ASP.NET and possibly another multi-
		// threaded apps, an error may occur (error: 'Thread was being aborted')
		string instanceName = null;

		// The instance name separates processes within the category: the entry assembly's name
		// when there is one, otherwise the application domain's friendly name.
		Assembly a = Assembly.GetEntryAssembly();
		if (a != null) instanceName = a.GetName().Name;

		if( instanceName == null || instanceName == string.Empty)
		{
			// This should work for CF since there always is exactly
			// one application domain.
			AppDomain ad = AppDomain.CurrentDomain;
			if (ad != null) instanceName = ad.FriendlyName;
		}

		// The final false opens each counter writable, which the increments, decrements and
		// RawValue assignments need.
		m_counters[CURRENT_POOLS]       = new PerformanceCounter(categoryName, NAME_CURRENT_POOLS, instanceName, false);
		m_counters[CURRENT_POOLED_CONS] = new PerformanceCounter(categoryName, NAME_CURRENT_POOLED_CONS, instanceName, false);
		m_counters[CURRENT_CONS]        = new PerformanceCounter(categoryName, NAME_CURRENT_CONS, instanceName, false);
		m_counters[PEAK_POOLED_CONS]    = new PerformanceCounter(categoryName, NAME_PEAK_POOLED_CONS, instanceName, false);
		m_counters[TOTAL_FAILED_CONS]   = new PerformanceCounter(categoryName, NAME_TOTAL_FAILED_CONS, instanceName, false);
		m_counters[TOTAL_FAILED_CMDS]   = new PerformanceCounter(categoryName, NAME_TOTAL_FAILED_CMDS, instanceName, false);

		}catch(Exception){
			// We don't want existing program crash when something wrong
			exceptionOccured = true;
			// Counters opened before the failure stay in the array but are never touched again,
			// because exceptionOccured now short-circuits both update methods.
			return;
		}

		}
	}

	/// <summary>
	/// counterId must be one of the index constants above. Incrementing CURRENT_POOLED_CONS also
	/// bumps CURRENT_CONS and may raise the peak: with pooled at 4 and peak at 4, one call makes
	/// pooled 5 and copies 5 into the peak.
	/// </summary>
	internal static void incrementCounter(int counterId){
		if( exceptionOccured )
			return;

		PerformanceCounter counter = m_counters[counterId];
		counter.Increment();

		// increment currentcons and update peakpooledcons counter
		if( counterId == CURRENT_POOLED_CONS ){
			m_counters[CURRENT_CONS].Increment();
			// The peak only ever rises here and decrementCounter never lowers it, so it keeps the
			// high-water mark since the counters were opened.
			if( counter.RawValue > m_counters[PEAK_POOLED_CONS].RawValue )
				m_counters[PEAK_POOLED_CONS].RawValue = counter.RawValue;
		}
	}

	/// <summary>
	/// Mirrors incrementCounter for the pooled and total counts, while PEAK_POOLED_CONS is left
	/// unchanged on the way down.
	/// </summary>
	internal static void decrementCounter(int counterId){
		if( exceptionOccured )
			return;

		PerformanceCounter counter = m_counters[counterId];
		counter.Decrement();

		// decrement currentcons also if counterId is CURRENT_POOLED_CONS
		if( counterId == CURRENT_POOLED_CONS ){
			m_counters[CURRENT_CONS].Decrement();
		}
	}
}
}
