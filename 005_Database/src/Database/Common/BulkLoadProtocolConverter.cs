/*
 * Exposes the CommonBulkLoadProtocol member names as standard values through EnumTypeConverter.
 */
namespace Database.Common
{
	internal sealed class BulkLoadProtocolConverter : EnumTypeConverter
	{
		public BulkLoadProtocolConverter() : base(typeof (CommonBulkLoadProtocol))
		{
		}
	}
}
