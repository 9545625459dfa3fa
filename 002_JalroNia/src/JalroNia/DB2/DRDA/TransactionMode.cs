namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Short-backed. AutoCommit is zero, so an unset value reads as AutoCommit.
	/// </summary>
	internal enum TransactionMode: short
	{
		AutoCommit = (short)0x0000,
		Manual = (short)0x0001,
		ReadOnly = (short)0x0002,
		ReadWrite = (short)0x0003
	}
}
