namespace Database.Common
{
	/// <summary>
	/// What the SQL parser asks of the provider it parses for: how wide an escape's opener reads
	/// (1 when the provider takes the escape braces as blanks, 2 when it translates the escape),
	/// and the provider's text for a date, time or timestamp literal.
	/// </summary>
	internal abstract class IParserHost
	{
		internal abstract int GetCodeWidth(int code);

		internal abstract string FormatDateTimeLiteral(JalroNia.DB2.DateTimeLiteral literal);
	}
}
