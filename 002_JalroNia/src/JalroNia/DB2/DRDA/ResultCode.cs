namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Int-backed, with positive and negative codes. Values are sparse, and negative codes run from
	/// -3 to -9.
	/// </summary>
	internal enum ResultCode
	{
		Code0 = 0,
		Code3 = 3,

		Code4 = 4,
		Code5 = 5,
		Code6 = 6,
		Code7 = 7,
		Code8 = 8,

		Code9 = 9,
		Code10 = 10,

		Code13 = 13,


		Code99 = 99,
		Code100 = 100,
		Code101 = 101,
		Code102 = 102,
		Code103 = 103,

		Code106 = 106,
		Code108 = 108,

		CodeMinus3 = -3,
		CodeMinus4 = -4,
		CodeMinus5 = -5,
		CodeMinus6 = -6,
		CodeMinus7 = -7,
		CodeMinus8 = -8,
		CodeMinus9 = -9
	}
}
