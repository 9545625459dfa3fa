using Sql.Parser;

namespace JalroNia.DB2
{
	/// <summary>
	/// A date {d 'yyyy-mm-dd'}, time {t 'hh:mm:ss'} or timestamp {ts 'yyyy-mm-dd hh:mm:ss[.f]'}
	/// escape of a command's text, read from its parse node: Kind is the escape's node type
	/// (8194 date, 8193 time, 8196 timestamp) and the parts are cut from the literal. A part the
	/// kind doesn't have reads as null.
	/// </summary>
	internal sealed class DateTimeLiteral
	{
		private const int Time = 8193;
		private const int Date = 8194;
		private const int Timestamp = 8196;

		private readonly int kind;
		private readonly string value;

		// The literal is the escape's third child (after the opening word and the whitespace),
		// with its quotes dropped.
		internal DateTimeLiteral(ParseNode escapeRoot)
		{
			kind = escapeRoot.get_type;
			ParseNode child = escapeRoot.GetFirstChild().GetNextSibling().GetNextSibling();
			string text = child.get_text;
			value = text.Substring(1, text.Length - 2);
		}

		internal int Kind
		{
			get { return kind; }
		}

		private bool HasDate
		{
			get { return kind == Date || kind == Timestamp; }
		}

		// The time part starts at 0 in a time literal and after "yyyy-mm-dd " in a timestamp.
		private string TimePart(int offset)
		{
			if (kind == Time)
				return value.Substring(offset, 2);
			if (kind == Timestamp)
				return value.Substring(11 + offset, 2);
			return null;
		}

		internal string GetYear()
		{
			return HasDate ? value.Substring(0, 4) : null;
		}

		internal string GetMonth()
		{
			return HasDate ? value.Substring(5, 2) : null;
		}

		internal string GetDay()
		{
			return HasDate ? value.Substring(8, 2) : null;
		}

		internal string GetHour()
		{
			return TimePart(0);
		}

		internal string GetMinute()
		{
			return TimePart(3);
		}

		internal string GetSecond()
		{
			return TimePart(6);
		}

		// The fraction with its dot (".5"), or null.
		internal string GetFraction()
		{
			int dot = value.IndexOf('.');
			return dot > 0 ? value.Substring(dot) : null;
		}
	}
}
