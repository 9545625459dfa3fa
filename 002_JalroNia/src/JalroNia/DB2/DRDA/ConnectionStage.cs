namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Stages are numbered 0 to 5 in order. Closed is zero, so it is the default value.
	/// </summary>
	internal enum ConnectionStage: short
	{
		Closed = (short)0x0000,
		Opened = (short)0x0001,

		Authenticated = (short)0x0002,
		Bound = (short)0x0003,
		Executing = (short)0x0004,

		Terminated = (short)0x0005
	}
}
