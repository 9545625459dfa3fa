/*
 * Supplies three bind-mode names as standard values, matched case-insensitively on conversion.
 */
namespace Database.Common
{
	internal sealed class BindModeConverter: StringListConverter
	{
		public BindModeConverter(): base(new string[] { "ANSI", "BindByOrdinal", "BindByName" })
		{
		}
	}
}
