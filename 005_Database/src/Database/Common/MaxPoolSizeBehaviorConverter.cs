namespace Database.Common
{
	internal sealed class MaxPoolSizeBehaviorConverter : EnumTypeConverter
	{
		/// <summary>
		/// Offers the CommonMaxPoolSizeBehavior names as the choices for this property.
		/// </summary>
		public MaxPoolSizeBehaviorConverter()
			: base(typeof (CommonMaxPoolSizeBehavior))
		{
		}
	}
}
