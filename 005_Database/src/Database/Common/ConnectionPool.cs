namespace Database.Common
{
	/// <summary>
	/// Specifies options of how the connection pool should behave when
	/// providing a connection to the user from a set of available
	/// connections
	/// </summary>
	internal enum CommonConnectionPoolBehavior
	{
		/// <summary>
		/// Members take implicit values from zero in this order, so inserting or reordering a
		/// member shifts the number of every member after it.
		/// </summary>
		Fifo,
		LeastRecentlyUsed,
		Lifo,
		MostRecentlyUsed,
		MostFrequentlyUsed,
		LeastFrequentlyUsed,
		// not given: the options use their default behaviour
		Unspecified,
	}

	/// <summary>
	/// Specifies the capping behavior when the ConnectionPoolMaxSize is reached
	/// </summary>
	internal enum CommonMaxPoolSizeBehavior 
	{
		/// <summary>
		/// Established connections that are closed will not return to the pool,
		/// but they will also not cause a wait for new connections to be opened.
		/// </summary>
		HardCap,

		/// <summary>
		/// A call to Open or a background maintenance thread will wait for an
		/// established connection to be freed up if this limit is reached.
		/// </summary>
		SoftCap 
	}
}
