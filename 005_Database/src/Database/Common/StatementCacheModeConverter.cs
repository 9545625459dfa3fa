namespace Database.Common
{
	/// <summary>
	/// Offers the CommonStatementCacheMode names as the choices for this property.
	/// </summary>
	internal sealed class StatementCacheModeConverter : EnumTypeConverter
	{
		public StatementCacheModeConverter()
			: base(typeof (CommonStatementCacheMode))
		{
		}
	}
}
