/*
 * Holds the literal from a date, time or timestamp escape in a parsed SQL tree. The constructor
 * takes the third child of the escape node and strips its first and last characters. The getters
 * then cut fixed positions out of that text, chosen by the EscapeType inherited from CommonEscape.
 * They assume the layout yyyy-mm-dd for dates, hh:mm:ss for times, and yyyy-mm-dd hh:mm:ss with an
 * optional fraction for timestamps.
 */
using System;
namespace MiviTra.Common
{
	internal class CommonTimestampEscape : CommonEscape
	{
	internal const string footprint = "$Revision:   1.2  $";

	private string m_value;

	internal CommonTimestampEscape(MiviTra.Parser.BaseSQLTreeNode escapeRoot) : base(escapeRoot)
	{
		m_value = "";
		// the data is stored in the 3rd child node
		MiviTra.Parser.BaseSQLTreeNode child = escapeRoot;
		// skip the child1 (first child represents the prefix)
		child = child.leftMostChild();
		// skip the child2 (second child represents a space)
		child = child.getRightSibling();
		// present the child3: the timestamp value
		child = child.getRightSibling();
		m_value = child.Value;
		// A child value shorter than two characters makes Substring throw
		// ArgumentOutOfRangeException.
		validateValue();
	}

	// strip the first and last character of the value
	internal void validateValue()
	{
		// Example: a 12-character value becomes Substring(1, 10), dropping one character from each
		// end.
		m_value = m_value.Substring(1, (m_value.Length - 1) - (1));
	}

	internal string getYear()
	{
		if (DATE == EscapeType)
		{
			return m_value.Substring(0, (4) - (0));
		}
		else if (TIMESTAMP == EscapeType)
		{
			return m_value.Substring(0, (4) - (0));
		}
		else
		{
			// Any other escape type yields null; the same holds for every field getter below.
			return null;
		}
	}

	internal string getMonth()
	{
		if (DATE == EscapeType)
		{
			return m_value.Substring(5, (7) - (5));
		}
		else if (TIMESTAMP == EscapeType)
		{
			return m_value.Substring(5, (7) - (5));
		}
		else
		{
			return null;
		}
	}

	internal string getDay()
	{
		if (DATE == EscapeType)
		{
			return m_value.Substring(8, (10) - (8));
		}
		else if (TIMESTAMP == EscapeType)
		{
			return m_value.Substring(8, (10) - (8));
		}
		else
		{
			return null;
		}
	}

	internal string getHour()
	{
		if (TIME == EscapeType)
		{
			return m_value.Substring(0, (2) - (0));
		}
		else if (TIMESTAMP == EscapeType)
		{
			// In a timestamp the time part starts at index 11, after the ten-character date and a
			// separator.
			return m_value.Substring(11, (13) - (11));
		}
		else
		{
			return null;
		}
	}

	internal string getMinutes()
	{
		if (TIME == EscapeType)
		{
			return m_value.Substring(3, (5) - (3));
		}
		else if (TIMESTAMP == EscapeType)
		{
			return m_value.Substring(14, (16) - (14));
		}
		else
		{
			return null;
		}
	}

	internal string getSeconds()
	{
		if (TIME == EscapeType)
		{
			return m_value.Substring(6, (8) - (6));
		}
		else if (TIMESTAMP == EscapeType)
		{
			return m_value.Substring(17, (19) - (17));
		}
		else
		{
			return null;
		}
	}

	internal string getSecondsFraction()
	{
		int dotIndex = m_value.IndexOf('.');
		if (dotIndex > 0)
		{
			// The result keeps the dot, e.g. ".123" for a value ending in ".123"; it is null when
			// there is no dot or the dot is the first character.
			return m_value.Substring(dotIndex, (m_value.Length) - (dotIndex));
		}
		else
		{
			return null;
		}
	}

	internal string getTimestamp()
	{
		// getTimestamp, getTime and getDate all return the same stripped text, whatever the escape
		// type.
		return m_value;
	}

	internal string getTime()
	{
		return m_value;
	}

	internal string getDate()
	{
		return m_value;
	}
	}
}
