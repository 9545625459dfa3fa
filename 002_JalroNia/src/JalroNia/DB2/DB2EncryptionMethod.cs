namespace JalroNia.DB2
{
	/// <summary>
	/// DB2 のデータ暗号化方式
	/// </summary>
	internal enum DB2EncryptionMethod
	{
		/// <summary>
		/// 暗号化されていないことを指定
		/// </summary>
		NoEncryption,
		/// <summary>
		/// 暗号化することを指定
		/// </summary>
		DBEncryption
	}
}
