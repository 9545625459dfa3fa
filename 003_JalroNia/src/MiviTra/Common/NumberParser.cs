/*
 * Converts spans of a char array, given as buffer, start offset and length, into integers,
 * floating-point and decimal values, dates and times, GUIDs and byte arrays, and turns bytes back
 * into lowercase hex text. The parsers throw what ExceptionFactory.CreateFormatError returns when
 * they meet a character they do not accept. ParseDouble splits its text into a long mantissa and a
 * decimal exponent, then ScaleUp or ScaleDown multiplies by a tabulated power of ten in 128-bit
 * arithmetic and assembles the double's bits. ParseDecimal instead builds the 96-bit integer of a
 * decimal from four 24-bit chunks. All state is static: the static constructor captures culture
 * symbols once, and every call reuses one StringBuilder and one doubleBits value.
 */
namespace MiviTra.Common {
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Globalization;
using Database.Common;

/// <summary>
/// The class has only static members. The culture fields, doubleBits and hexBuilder are all set up
/// in the static constructor before any method runs.
/// </summary>
internal class NumberParser
	{
	/// <summary>
	/// The static constructor runs once, before the class is first used. The NaN, infinity,
	/// negative-sign and decimal-separator symbols therefore come from whatever culture is current
	/// at that moment, and a later change of CurrentCulture is not seen by these parsers.
	/// </summary>
	static NumberParser()
		{
		nanSymbol = CultureInfo.CurrentCulture.NumberFormat.NaNSymbol;
		positiveInfinitySymbol = CultureInfo.CurrentCulture.NumberFormat.PositiveInfinitySymbol;
		negativeInfinitySymbol = CultureInfo.CurrentCulture.NumberFormat.NegativeInfinitySymbol;
		// Only the first character of the negative sign and of the decimal separator is kept,
		// because the scanners in ParseDecimal and ParseDouble compare one char at a time against
		// them.
		negativeSign = CultureInfo.CurrentCulture.NumberFormat.NegativeSign[0];
		decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
		upperHexPrefix = "0X";
		lowerHexPrefix = "0x";
		// ParseDateTime uses the invariant calendar to add a parsed time-zone offset in hours and
		// minutes.
		invariantCalendar = CultureInfo.InvariantCulture.Calendar;
		// Nineteen is the digit count of long.MaxValue. ParseDouble treats integer text longer
		// than this, counted from the first significant digit, as too wide for a single ParseInt64
		// call.
		maxLongDigits = 19;
		doubleBits.AsDouble = 0.0;
		doubleBits.AsLong = 0;
		// ToHexString clears and refills this one builder on each call and takes its string before
		// returning.
		hexBuilder = new StringBuilder();
		return;
		}

	internal static string ToHexString(byte[] bytes, int offset, int count)
		{
		// Removing from 0 over the whole length empties whatever the previous call left in the
		// builder.
		hexBuilder.Remove(0, hexBuilder.Length);
		// Each byte becomes exactly two lowercase hex digits, so the bytes 0x0A and 0xFF yield
		// "0aff".
		for (int index = 0; index < count; index++)
			hexBuilder.AppendFormat("{0:x2}", bytes[offset + index]);
		return hexBuilder.ToString();
		}

	internal static TimeSpan ParseTimeSpan(char[] buffer, int offset, int length)
		{
		// The text goes through ParseDateTime and only the time of day is kept. A date-only layout
		// gives a zero TimeSpan, and time-only forms are first attached to today's date and then
		// stripped again.
		return ParseDateTime(buffer, offset, length).TimeOfDay;
		}

	/// <summary>
	/// A layout is chosen by exact length first: 7 and 8 for a time, 10 for a date, and 18 and 19
	/// for a date plus a time. Any other length falls through to a general scanner that splits on
	/// separators. The fixed layouts check only the digit positions (ASCII 48 to 57), not the
	/// separator positions. Out-of-range values such as month 13 go to the DateTime constructor,
	/// which throws ArgumentOutOfRangeException.
	/// </summary>
	internal static DateTime ParseDateTime(char[] buffer, int offset, int length)
		{
		int year;
		int hour;
		int day;
		int month;
		int minute;
		int second;
		// Seven characters is "H:mm:ss" with a one-digit hour; positions 1 and 4 are separators.
		// For example, "9:05:30" gives hour 9, minute 0 * 10 + 5 = 5 and second 30.
		if (length == 7)
			{
			if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 2] < 48) || (buffer[offset + 2] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 5] < 48) || (buffer[offset + 5] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError();
			else
				{
				// "& 0xf" turns an ASCII digit into its value ('7' is 55, and 55 & 15 = 7). This
				// is correct only because the chain above has already rejected non-digits.
				hour = buffer[offset] & 0xf;
				minute = (buffer[offset + 2] & 0xf) * 10 + (buffer[offset + 3] & 0xf);
				second = (buffer[offset + 5] & 0xf) * 10 + (buffer[offset + 6] & 0xf);
				DateTime now;
				// A time-only value takes the year, month and day of DateTime.Now in local time,
				// so the result depends on when the parse runs.
				now = DateTime.Now;
				return new DateTime(now.Year, now.Month, now.Day, hour, minute, second);
				}
			}
		else if (length == 8)
			{
			// Eight characters is "HH:mm:ss" with a two-digit hour, and separators at positions 2
			// and 5. "23:59:58" gives 23, 59 and 58.
			if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 4] < 48) || (buffer[offset + 4] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 7] < 48) || (buffer[offset + 7] > 57)) throw ExceptionFactory.CreateFormatError();
			else
				{
				hour = (buffer[offset] & 0xf) * 10 + (buffer[offset + 1] & 15);
				minute = (buffer[offset + 3] & 0xf) * 10 + (buffer[offset + 4] & 15);
				second = (buffer[offset + 6] & 0xf) * 10 + (buffer[offset + 7] & 15);
				DateTime now2;
				now2 = DateTime.Now;
				return new DateTime(now2.Year, now2.Month, now2.Day, hour, minute, second);
				}
			}
		else if (length == 10)
			{
			// For ten characters, the char at position 2 picks the field order. '/' (47) means
			// month, day, year; '.' (46) means day, month, year; anything else is read as year
			// first, with separators at positions 4 and 7.
			if (buffer[offset + 2] == 47)
				{
				if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 4] < 48) || (buffer[offset + 4] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 7] < 48) || (buffer[offset + 7] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 8] < 48) || (buffer[offset + 8] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 9] < 48) || (buffer[offset + 9] > 57)) throw ExceptionFactory.CreateFormatError();
				// Month comes from positions 0-1, day from 3-4 and year from 6-9. Each field is
				// built as tens times ten plus units, and the year from thousands down to units.
				month = (buffer[offset] & 0xf) * 10 + (buffer[offset + 1] & 15);
				day = (buffer[offset + 3] & 0xf) * 10 + (buffer[offset + 4] & 15);
				year = (buffer[offset + 6] & 0xf) * 1000 + (buffer[offset + 7] & 0xf) * 100 + (buffer[offset + 8] & 0xf) * 10 + (buffer[offset + 9] & 15);
				}
			else if (buffer[offset + 2] == 46)
				{
				if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 4] < 48) || (buffer[offset + 4] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 7] < 48) || (buffer[offset + 7] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 8] < 48) || (buffer[offset + 8] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 9] < 48) || (buffer[offset + 9] > 57)) throw ExceptionFactory.CreateFormatError();
				// The dotted form swaps the first two fields: day comes from positions 0-1 and
				// month from 3-4.
				day = (buffer[offset] & 0xf) * 10 + (buffer[offset + 1] & 15);
				month = (buffer[offset + 3] & 0xf) * 10 + (buffer[offset + 4] & 15);
				year = (buffer[offset + 6] & 0xf) * 1000 + (buffer[offset + 7] & 0xf) * 100 + (buffer[offset + 8] & 0xf) * 10 + (buffer[offset + 9] & 15);
				}
			else
				{
				// Here the year comes first, in positions 0-3. Position 2 was a digit, which is
				// how this branch was reached.
				if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 2] < 48) || (buffer[offset + 2] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 5] < 48) || (buffer[offset + 5] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 8] < 48) || (buffer[offset + 8] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 9] < 48) || (buffer[offset + 9] > 57)) throw ExceptionFactory.CreateFormatError();
				year = (buffer[offset] & 0xf) * 1000 + (buffer[offset + 1] & 0xf) * 100 + (buffer[offset + 2] & 0xf) * 10 + (buffer[offset + 3] & 15);
				month = (buffer[offset + 5] & 0xf) * 10 + (buffer[offset + 6] & 15);
				day = (buffer[offset + 8] & 0xf) * 10 + (buffer[offset + 9] & 15);
				}
			// One constructor call serves all three ten-character orders, with the time at
			// midnight. It throws ArgumentOutOfRangeException for a month over 12 or a day past
			// the end of the month.
			return new DateTime(year, month, day);
			}
		else if (length == 18)
			{
			// Eighteen characters is year-month-day followed by a one-digit hour at position 11,
			// minutes at 13-14 and seconds at 16-17. Positions 4, 7, 10, 12 and 15 are not
			// checked.
			if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 2] < 48) || (buffer[offset + 2] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 5] < 48) || (buffer[offset + 5] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 8] < 48) || (buffer[offset + 8] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 9] < 48) || (buffer[offset + 9] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 11] < 48) || (buffer[offset + 11] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 13] < 48) || (buffer[offset + 13] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 14] < 48) || (buffer[offset + 14] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 16] < 48) || (buffer[offset + 16] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 17] < 48) || (buffer[offset + 17] > 57)) throw ExceptionFactory.CreateFormatError();
			year = (buffer[offset] & 0xf) * 1000 + (buffer[offset + 1] & 0xf) * 100 + (buffer[offset + 2] & 0xf) * 10 + (buffer[offset + 3] & 15);
			month = (buffer[offset + 5] & 0xf) * 10 + (buffer[offset + 6] & 15);
			day = (buffer[offset + 8] & 0xf) * 10 + (buffer[offset + 9] & 15);
			// With a single hour digit, this layout reaches only hours 0 to 9; a two-digit hour
			// makes the text 19 characters long.
			hour = (buffer[offset + 11] & 0xf);
			minute = (buffer[offset + 13] & 0xf) * 10 + (buffer[offset + 14] & 15);
			second = (buffer[offset + 16] & 0xf) * 10 + (buffer[offset + 17] & 15);
			return new DateTime(year, month, day, hour, minute, second);
			}
		else if (length == 19)
			{
			// Nineteen characters is year-month-day hour:minute:second. Every field has two digits
			// except the four-digit year, and the six separators are not checked.
			if ((buffer[offset] < 48) || (buffer[offset] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 1] < 48) || (buffer[offset + 1] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 2] < 48) || (buffer[offset + 2] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 3] < 48) || (buffer[offset + 3] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 5] < 48) || (buffer[offset + 5] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 6] < 48) || (buffer[offset + 6] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 8] < 48) || (buffer[offset + 8] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 9] < 48) || (buffer[offset + 9] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 11] < 48) || (buffer[offset + 11] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 12] < 48) || (buffer[offset + 12] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 14] < 48) || (buffer[offset + 14] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 15] < 48) || (buffer[offset + 15] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 17] < 48) || (buffer[offset + 17] > 57)) throw ExceptionFactory.CreateFormatError(); else if ((buffer[offset + 18] < 48) || (buffer[offset + 18] > 57)) throw ExceptionFactory.CreateFormatError();
			year = (buffer[offset] & 0xf) * 1000 + (buffer[offset + 1] & 0xf) * 100 + (buffer[offset + 2] & 0xf) * 10 + (buffer[offset + 3] & 15);
			month = (buffer[offset + 5] & 0xf) * 10 + (buffer[offset + 6] & 15);
			day = (buffer[offset + 8] & 0xf) * 10 + (buffer[offset + 9] & 15);
			hour = (buffer[offset + 11] & 0xf) * 10 + (buffer[offset + 12] & 15);
			minute = (buffer[offset + 14] & 0xf) * 10 + (buffer[offset + 15] & 15);
			second = (buffer[offset + 17] & 0xf) * 10 + (buffer[offset + 18] & 15);
			return new DateTime(year, month, day, hour, minute, second);
			}
		else
			{
			// In the general path, parts collects up to nine numbers, one per slot. separatorCount
			// is both the index of the slot being filled and, at the end, the number of separators
			// seen, and that total decides which fields are used.
			int separatorCount = 0;
			bool inFraction = false;
			int fractionDigits = 0;
			// The nine slots hold, in order, year, month, day, hour, minute, second, fraction,
			// offset hours and offset minutes when all are present.
			int[] parts = new int[9];
			int sign = 1;
			for (int index = 0; index < length; index++)
				{
				char ch = buffer[offset + index];
				if ((ch >= 48) && (ch <= 57))
					{
					// Digits of a slot accumulate left to right, so "045" gives 0, then 4, then
					// 45. Digits after a '.' are also counted in fractionDigits so that the
					// fraction's scale is known.
					parts[separatorCount] = parts[separatorCount] * 10 + (ch & 15);
					if (inFraction) fractionDigits++;
					}
				else
					{
					// From the seconds field on (after five separators), a '+' or '-' is read as
					// the sign of a time-zone offset rather than as a separator. Before that
					// point, a '-' is an ordinary date separator and a '+' is rejected below.
					if ((separatorCount > 4) && ((ch == 43) || (ch == 45)))
						{
						if (ch == 45) sign = -1;
						// A sign right after a digit also ends that slot; after a space the space
						// already did ("05.123 +05:30", the form the providers write).
						char previous = buffer[offset + index - 1];
						if ((previous >= 48) && (previous <= 57))
							{
							inFraction = false;
							separatorCount++;
							}
						continue;
						}
					// The accepted separators are '.', space, ':', '-' and '/'; any other
					// non-digit throws. Each separator moves on to the next slot. Only '.'
					// switches fraction counting on, so the next separator switches it off again.
					if ((((ch != 46) && (ch != 32)) && (ch != 58)) && ((ch != 45) && (ch != 47))) throw ExceptionFactory.CreateFormatError();
					inFraction = ch == 46;
					separatorCount++;
					}
				}
			DateTime now;
			DateTime result;
			// Two separators means a bare time with fields of any width, placed on today's date;
			// "7:5:3" gives 07:05:03.
			if (separatorCount == 2)
				{
				now = DateTime.Now;
				return new DateTime(now.Year, now.Month, now.Day, parts[0], parts[1], parts[2]);
				}
			// Three separators means a time with a fraction. The fraction becomes ticks as
			// parts[3] / 10^fractionDigits * 10,000,000 ticks per second. For "10:20:30.25" that
			// is 25 / 100 * 10^7 = 2,500,000 ticks, a quarter of a second.
			if (separatorCount == 3)
				{
				now = DateTime.Now;
				return new DateTime(now.Year, now.Month, now.Day, parts[0], parts[1], parts[2]).AddTicks((long) ((double) parts[3] / (double) powersOfTen[fractionDigits] * 10000000.0));
				}
			// Five separators means a date and time with neither fraction nor offset.
			if (separatorCount == 5)
				return new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
			// Six separators means a date and time with a fraction in parts[6], turned into ticks
			// as in the three-separator case.
			if (separatorCount == 6)
				return new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]).AddTicks((long) ((double) parts[6] / (double) powersOfTen[fractionDigits] * 10000000.0));
			// Every other count lands here, where an offset is expected. With a fraction, parts[6]
			// is the fraction and parts[7] and parts[8] are the offset; without one, the offset
			// moves down to parts[6] and parts[7]. For a full date and time ending in ":30.123
			// +05:30", the fraction gives 123 / 1000 * 10^7 = 1,230,000 ticks and the offset adds
			// 5 hours and 30 minutes.
			if (fractionDigits > 0)
				{
				result = new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]).AddTicks((long) ((double) parts[6] / (double) powersOfTen[fractionDigits] * 10000000.0));
				// The offset is added with the invariant calendar, hours first and then minutes,
				// each multiplied by the sign; a '-' makes both negative.
				result = invariantCalendar.AddHours(result, sign * parts[7]);
				return invariantCalendar.AddMinutes(result, sign * parts[8]);
				}
			else
				{
				result = new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
				result = invariantCalendar.AddHours(result, sign * parts[6]);
				return invariantCalendar.AddMinutes(result, sign * parts[7]);
				}
			}
		}

	/// <summary>
	/// The method makes two passes. The first validates every char and records the first
	/// significant digit, the exponent marker 'e' or 'E', the start of the exponent's value, the
	/// decimal separator and the last nonzero digit before the exponent. The second rebuilds the
	/// 96-bit integer digit by digit, and the scale comes from the fractional digit count combined
	/// with any exponent.
	/// </summary>
	internal static decimal ParseDecimal(char[] buffer, int offset, int length)
		{
		// Negativity is decided only by whether the first char matches the culture's negative
		// sign. The digits are then treated as an unsigned magnitude, and the sign goes into the
		// decimal at the end.
		bool negative = buffer[offset] == negativeSign;
		int exponentMarker = -1;
		int exponentStart = -1;
		int separatorPos = -1;
		int firstDigit = -1;
		int lastDigit = -1;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			// Besides digits, only 'e', 'E', space, the negative sign, '+' and the decimal
			// separator pass; anything else throws.
			if (((ch < 48) || (ch > 57)) && ((ch != 101) && (ch != 69) && (ch != 32) && (ch != negativeSign) && (ch != 43) && (ch != decimalSeparator))) throw ExceptionFactory.CreateFormatError();
			// Leading spaces, zeros, the negative sign and the separator are skipped. With '-' and
			// '.' as the culture's symbols, "-0.05" puts firstDigit on the 5 at index 4.
			if (firstDigit == -1 && ch != 32 && ch != 48 && ch != negativeSign && ch != decimalSeparator) firstDigit = index;
			if (ch == 101 || ch == 69) exponentMarker = index;
			else if (ch == decimalSeparator) separatorPos = index;
			else if (ch != 48 && ch != 32)
				{
				// A nonzero digit moves lastDigit only before an exponent marker, so trailing
				// zeros in a fraction do not count toward the scale. The first such char after the
				// marker, which may be the exponent's sign, marks the start of the exponent text.
				if (exponentMarker == -1) lastDigit = index; else if (exponentStart == -1) exponentStart = index;
				}
			}
		int exponent = 0;
		// The exponent runs from exponentStart to the end of the span. Leading zeros after the
		// marker were skipped, so "1E05" parses just "5". ParseInt32 accepts a leading '-' or '+'.
		if (exponentStart != -1) exponent = ParseInt32(buffer, offset + exponentStart, length - exponentStart);
		// Without a separator, every char up to the marker or the end is a digit, trailing zeros
		// included. With one, the exponent is lowered by the number of fractional digits up to the
		// last nonzero one. Taking '.' as the separator, "12.50" has separatorPos 2 and lastDigit
		// 3, which gives exponent -1.
		if (separatorPos == -1) lastDigit = (exponentMarker == -1 ? length : exponentMarker) - 1; else if (lastDigit > separatorPos) exponent -= lastDigit - separatorPos;
		int padding = 0;
		// A scale beyond 28 cannot be held by a decimal, so such values come back as zero. Text
		// with no significant digit, such as "0.00" or "-0", also returns zero.
		if (exponent < -28 || firstDigit == -1) return 0;
		// A positive exponent is applied by feeding that many zero digits into the loop below. For
		// "15E3" the exponent is 3 and lastDigit is 1, so the loop reads 1 and 5 and then three
		// zeros, giving 15000 with scale 0.
		if (exponent > 0) padding = exponent;
		// The 96-bit integer is held as four 24-bit chunks, with chunk0 the most significant and
		// chunk3 the least. activeChunk is the highest chunk that has received a carry so far;
		// chunks above it are still zero.
		int activeChunk = 3;
		uint carry;
		uint chunk0 = 0U;
		uint chunk1 = 0U;
		uint chunk2 = 0U;
		uint chunk3 = 0U;
		int digit = 0;
		if (lastDigit == -1) lastDigit = length;
		for (int index = firstDigit; index < lastDigit + 1 + padding; index++)
			{
			// Real characters are read up to lastDigit; past it, only padding zeros are fed in.
			if (padding == 0 || index < lastDigit + 1)
				{
				char ch = buffer[offset + index];
				if (ch < 48 || ch > 57)
					{
					// A decimal separator inside the digit run is stepped over, because its
					// position has already gone into the exponent.
					if (ch == decimalSeparator) continue;
					throw ExceptionFactory.CreateFormatError();
					}
				digit = ch & 0xf;
				}
			else digit = 0;
			// Multiplying by ten and adding a digit works chunk by chunk. Each chunk becomes chunk
			// * 10 plus the carry from below, and the bits above 24 are carried up and masked off
			// (16777215 is 2^24 - 1). A chunk below 2^24, times ten plus at most 9, stays under
			// 2^28, so a carry is never more than 9.
			chunk3 = chunk3 * 10 + (uint) digit;
			carry = chunk3 >> 24;
			chunk3 &= 16777215U;
			// If the active chunk produced no carry, the chunks above it are zero and would stay
			// zero, so the step ends early. A carry widens activeChunk by one chunk.
			if (activeChunk == 3)
				{
				if (carry == 0)
					{
					continue;
					}
				activeChunk = 2;
				}
			chunk2 = chunk2 * 10 + carry;
			carry = chunk2 >> 24;
			chunk2 &= 16777215U;
			if (activeChunk == 2)
				{
				if (carry == 0)
					{
					continue;
					}
				activeChunk = 1;
				}
			chunk1 = chunk1 * 10 + carry;
			carry = chunk1 >> 24;
			chunk1 &= 16777215U;
			if (activeChunk == 1)
				{
				if (carry == 0)
					{
					continue;
					}
				activeChunk = 0;
				}
			chunk0 = chunk0 * 10 + carry;
			// If the top chunk needs more than 24 bits, the value exceeds 96 bits. The method then
			// returns the largest decimal magnitude (all 96 bits set, scale 0) with the parsed
			// sign instead of throwing.
			if (chunk0 >> 24 != 0) if (!negative) return new decimal(-1, -1, -1, false, 0); else return new decimal(-1, -1, -1, true, 0);
			}
		// The four chunks are repacked into three 32-bit words. low takes chunk3 plus the low 8
		// bits of chunk2; mid takes the other 16 bits of chunk2 plus the low 16 bits of chunk1;
		// high takes the top 8 bits of chunk1 plus chunk0 shifted up by 8.
		uint lowBits = 0U;
		uint midBits = 0U;
		uint highBits = 0U;
		if (activeChunk == 0) highBits = chunk0 << 8;
		if (activeChunk < 2)
			{
			highBits |= chunk1 >> 16;
			midBits = chunk1 << 16;
			}
		if (activeChunk < 3)
			{
			midBits |= chunk2 >> 8;
			lowBits = chunk2 << 24;
			}
		lowBits |= chunk3;
		// A positive exponent has already been applied as zero digits, so the scale is 0.
		// Otherwise the scale is minus the exponent: "12.50" is stored as 125 with scale 1.
		if (exponent > 0) return new decimal((int) lowBits, (int) midBits, (int) highBits, negative, 0); else return new decimal((int) lowBits, (int) midBits, (int) highBits, negative, (byte) (-exponent));
		}

	/// <summary>
	/// NaN and infinity are handled first, then the text is scanned as in ParseDecimal. Text
	/// without a decimal separator is read as a long, scaled by a power of ten when it is too long.
	/// Text with one is reduced to a long mantissa of at most 18 significant digits plus a decimal
	/// exponent, which ScaleUp or ScaleDown turns into the double's bits.
	/// </summary>
	internal static double ParseDouble(char[] buffer, int offset, int length)
		{
		// The special values are recognised by the first two, three and four chars of the
		// culture's NaN, positive-infinity and negative-infinity symbols, not by the whole
		// symbols.
		if (length > 1 && buffer[offset] == nanSymbol[0] && buffer[offset + 1] == nanSymbol[1]) return double.NaN;
		if (length > 2 && buffer[offset] == positiveInfinitySymbol[0] && buffer[offset + 1] == positiveInfinitySymbol[1] && buffer[offset + 2] == positiveInfinitySymbol[2]) return double.PositiveInfinity;
		if (length > 3 && buffer[offset] == negativeInfinitySymbol[0] && buffer[offset + 1] == negativeInfinitySymbol[1] && buffer[offset + 2] == negativeInfinitySymbol[2] && buffer[offset + 3] == negativeInfinitySymbol[3]) return double.NegativeInfinity;
		bool negative = buffer[offset] == negativeSign;
		int exponentMarker = -1;
		int exponentStart = -1;
		int separatorPos = -1;
		int firstDigit = -1;
		int lastDigit = -1;
		// This is the same first pass as in ParseDecimal: firstDigit, exponentMarker,
		// exponentStart, separatorPos and lastDigit are recorded by the same rules.
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (((ch < 48) || (ch > 57)) && ((ch != 101) && (ch != 69) && (ch != 32) && (ch != negativeSign) && (ch != 43) && (ch != decimalSeparator))) throw ExceptionFactory.CreateFormatError();
			if (firstDigit == -1 && ch != 32 && ch != 48 && ch != negativeSign && ch != decimalSeparator) firstDigit = index;
			if (ch == 101 || ch == 69) exponentMarker = index;
			else if (ch == decimalSeparator) separatorPos = index;
			else if (ch != 48 && ch != 32)
				{
				if (exponentMarker == -1) lastDigit = index; else if (exponentStart == -1) exponentStart = index;
				}
			}
		long value;
		// With no separator, the text is an integer. When more than 19 chars follow the first
		// significant digit, only the chars up to the last nonzero digit are read, at most 18
		// counted from the first significant one, and the rest become a power of ten. "123"
		// followed by twenty zeros has lastDigit 2, so it reads 123 and multiplies by 10^(23 - 2 -
		// 1) = 10^20.
		if (separatorPos == -1)
			{
			if (length - firstDigit > maxLongDigits)
				{
				if (lastDigit - firstDigit >= maxLongDigits - 1) lastDigit = firstDigit + maxLongDigits - 2;
				// ParseInt64 reads from the start of the span, not from firstDigit, so a leading
				// '-' and leading zeros are part of what it parses.
				value = ParseInt64(buffer, offset, lastDigit + 1);
				return value * (double) Math.Pow(10, (double) (length - lastDigit - 1));
				}
			else
				return ParseInt64(buffer, offset, length);
			}
		int exponent = 0;
		if (exponentStart != -1) exponent = ParseInt32(buffer, offset + exponentStart, length - exponentStart);
		// digitCount counts the digits from the first significant one to the last nonzero one,
		// leaving out a separator between them; "12.5" gives 3.
		int digitCount = lastDigit - firstDigit + 1;
		if (separatorPos > firstDigit && separatorPos < lastDigit) digitCount--;
		int maxDigits = 18;
		// The mantissa is limited to 18 significant digits so that it can be read into a long. The
		// dropped digits are cut off without rounding. If the separator falls inside the kept
		// range, lastDigit moves one place further to make up for it.
		if (digitCount >= maxDigits)
			{
			lastDigit = firstDigit + maxDigits - 1;
			if (separatorPos > firstDigit && separatorPos <= lastDigit) lastDigit++;
			}
		long mantissa;
		// When there are integer digits before the separator, the mantissa is the integer part
		// times 10^(number of kept fraction digits), plus the fraction digits: "12.5" gives 12 *
		// 10 + 5 = 125. When the separator comes before the first significant digit, as in
		// "0.00125", the digits from firstDigit to lastDigit are read directly, giving 125.
		if (separatorPos > firstDigit)
			{
			mantissa = ParseInt64(buffer, offset + firstDigit, separatorPos - firstDigit);
			if (separatorPos < lastDigit)
				{
				mantissa *= powersOfTen[lastDigit - separatorPos];
				mantissa += ParseInt64(buffer, offset + separatorPos + 1, lastDigit - separatorPos);
				}
			}
		else
			mantissa = ParseInt64(buffer, offset + firstDigit, lastDigit - firstDigit + 1);
		// The exponent is lowered by the number of digits kept after the separator. "12.5" gives
		// -1, and "0.00125" gives -(6 - 1) = -5, that is 125 * 10^-5.
		if (lastDigit > separatorPos)
			{
			exponent -= lastDigit - separatorPos;
			}
		// Exponents outside -325 to 308 throw what ExceptionFactory.CreateArithmeticError returns.
		// This bound also limits the index used in the power tables.
		if (exponent > 308 || exponent < -325) throw ExceptionFactory.CreateArithmeticError();
		if (exponent >= 0)
			{
			// The sign is applied after scaling, because ScaleUp and ScaleDown work on the
			// magnitude only.
			if (negative) return -ScaleUp(mantissa, exponent); else return ScaleUp(mantissa, exponent);
			}
		else
			{
			if (negative) return -ScaleDown(mantissa, -exponent); else return ScaleDown(mantissa, -exponent);
			}
		}

	/// <summary>
	/// The double result is narrowed to float, and a value beyond float range becomes infinity in
	/// the cast.
	/// </summary>
	internal static float ParseFloat(char[] buffer, int offset, int length)
		{
		return (float) ParseDouble(buffer, offset, length);
		}

	/// <summary>
	/// Lengths 1 to 3 are computed directly from the low four bits of each char; only longer text
	/// goes through the validating loop. The byte cast wraps values over 255, so "300" gives 300
	/// mod 256 = 44. An empty span returns 0.
	/// </summary>
	internal static byte ParseByte(char[] buffer, int offset, int length)
		{
		switch (length)
			{
				case 1: return (byte) (buffer[offset] & 0xf); 
				case 2: return (byte) ((buffer[offset] & 0xf) * 10 + (buffer[offset + 1] & 15)); 
				case 3: return (byte) ((buffer[offset] & 0xf) * 100 + (buffer[offset + 1] & 0xf) * 10 + (buffer[offset + 2] & 15));
			default:
				byte result = 0;
				for (int index = 0; index < length; index++)
					{
					char ch = buffer[offset + index];
					if (ch < 48 || ch > 57) throw ExceptionFactory.CreateFormatError();
					result = (byte) (result * 10 + (ch & 15));
					}
				return result;
			}
		}

	internal static sbyte ParseSByte(char[] buffer, int offset, int length)
		{
		// A leading '-' negates the rest. For "-128", ParseByte gives 128, the sbyte cast makes it
		// -128, times -1 gives 128 as an int, and the final cast wraps it back to -128 in an
		// unchecked context. Only '-' (45) is recognised here, not the culture's negative sign.
		if (buffer[offset] == 45) return (sbyte) (-1 * (sbyte) ParseByte(buffer, offset + 1, length - 1));
		return (sbyte) ParseByte(buffer, offset, length);
		}

	internal static bool IsHexPrefixed(char[] buffer, int offset, int length)
		{
		// Returns true only for a leading "0x" or "0X"; a span shorter than two chars is never
		// prefixed.
		if (length >= 2) if (buffer[offset] == lowerHexPrefix[0] && buffer[offset + 1] == lowerHexPrefix[1] || buffer[offset] == upperHexPrefix[0] && buffer[offset + 1] == upperHexPrefix[1]) return true;
		return false;
		}

	internal static byte[] ParseHexBytes(char[] buffer, int offset, int length)
		{
		byte[] result;
		// Two hex digits make one byte, so the array holds half the number of digits after any
		// prefix; "0x3f00" gives 2 bytes.
		if (length >= 2 && (buffer[offset] == lowerHexPrefix[0] && buffer[offset + 1] == lowerHexPrefix[1] || buffer[offset] == upperHexPrefix[0] && buffer[offset + 1] == upperHexPrefix[1])) result = new byte[(length - 2) / 2];
		else result = new byte[length / 2];
		ParseHexBytesInto(buffer, offset, length, result, 0);
		return result;
		}

	internal static void ParseHexBytesInto(char[] buffer, int offset, int length, byte[] target, int targetOffset)
		{
		// The prefix is stripped by moving offset and length, so the rest of the method sees only
		// digits.
		if (length >= 2) if (buffer[offset] == lowerHexPrefix[0] && buffer[offset + 1] == lowerHexPrefix[1] || buffer[offset] == upperHexPrefix[0] && buffer[offset + 1] == upperHexPrefix[1])
			{
			offset += 2;
			length -= 2;
			}
		// The loop adds each nibble onto the byte already in place, so the bytes it will fill must
		// start at zero.
		Array.Clear(target, targetOffset, length / 2);
		int position = targetOffset;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			// Letters A to F, in either case, map to 10 to 15 as (ch & 15) + 9: 'A' is 65, 65 & 15
			// = 1, plus 9 gives 10. Digits map to ch & 15.
			if ((ch >= 65 && ch <= 70) || (ch >= 97 && ch <= 102)) target[position] = (byte) (target[position] + ((ch & 15) + 9));
			else if (ch >= 48 && ch <= 57) target[position] = (byte) (target[position] + (ch & 15));
			else throw ExceptionFactory.CreateFormatError();
			// A char at an even index is the high nibble, so it is shifted left four bits and the
			// position stays. A char at an odd index adds the low nibble and moves the position
			// on. "3f" gives 0x03, shifted to 0x30, then 0x30 + 15 = 0x3F.
			if (index % 2 == 0) target[position] = (byte) (target[position] << 4); else position++;
			}
		}

	/// <summary>
	/// Each digit shifts the result left four bits: "0x1A" gives 1, then 16 + 10 = 26. Eight digits
	/// fill all 32 bits, so "FFFFFFFF" comes out as -1. In a longer span, the earlier digits are
	/// shifted out.
	/// </summary>
	internal static int ParseHexInt32(char[] buffer, int offset, int length)
		{
		if (length >= 2) if (buffer[offset] == lowerHexPrefix[0] && buffer[offset + 1] == lowerHexPrefix[1] || buffer[offset] == upperHexPrefix[0] && buffer[offset + 1] == upperHexPrefix[1])
			{
			offset += 2;
			length -= 2;
			}
		int result = 0;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (ch >= 65 && ch <= 70 || ch >= 97 && ch <= 102) result = (result << 4) + ((ch & 15) + 9);
			else if (ch >= 48 && ch <= 57) result = (result << 4) + (ch & 15);
			else throw ExceptionFactory.CreateFormatError();
			}
		return result;
		}

	/// <summary>
	/// This uses the same nibble accumulation, cast back to short after each step, so four digits
	/// fill it and "FFFF" gives -1.
	/// </summary>
	internal static short ParseHexInt16(char[] buffer, int offset, int length)
		{
		if (length >= 2) if (buffer[offset] == lowerHexPrefix[0] && buffer[offset + 1] == lowerHexPrefix[1] || buffer[offset] == upperHexPrefix[0] && buffer[offset + 1] == upperHexPrefix[1])
			{
			offset += 2;
			length -= 2;
			}
		short result = 0;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (ch >= 65 && ch <= 70 || ch >= 97 && ch <= 102) result = (short) ((result << 4) + ((ch & 15) + 9)); else if (ch >= 48 && ch <= 57) result = (short) ((result << 4) + (ch & 15));
			else throw ExceptionFactory.CreateFormatError();
			}
		return result;
		}

	/// <summary>
	/// Reads hex groups at fixed offsets 0, 9, 14, 19 and 24, stepping over the hyphens of the usual
	/// 8-4-4-4-12 layout. The length argument is not consulted.
	/// </summary>
	internal static Guid ParseGuid(char[] buffer, int offset, int length)
		{
		// The Guid's last eight bytes come, in written order, from the fourth group (4 hex chars
		// at offset 19, into tail bytes 0-1) and the fifth group (12 hex chars at offset 24, into
		// tail bytes 2-7).
		byte[] tail = new byte[8];
		ParseHexBytesInto(buffer, offset + 19, 4, tail, 0);
		ParseHexBytesInto(buffer, offset + 24, 12, tail, 2);
		// The first three groups are parsed as numbers and passed to the Guid(int, short, short,
		// byte[]) constructor, so they keep their written value. The chars at offsets 8, 13, 18
		// and 23 are never read.
		return new Guid(ParseHexInt32(buffer, offset, 8), ParseHexInt16(buffer, offset + 9, 4), ParseHexInt16(buffer, offset + 14, 4), tail);
		}

	/// <summary>
	/// Each char must be an ASCII digit. The value builds as result * 10 + digit and wraps past
	/// 65535 in the ushort cast. An empty span gives 0.
	/// </summary>
	internal static ushort ParseUInt16(char[] buffer, int offset, int length)
		{
		ushort result = 0;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (ch < 48 || ch > 57) throw ExceptionFactory.CreateFormatError();
			result = (ushort) (result * 10 + (ch & 15));
			}
		return result;
		}

	internal static short ParseInt16(char[] buffer, int offset, int length)
		{
		// Only a leading '-' is handled; a '+' reaches ParseUInt16 and throws. For "-32768", the
		// short cast of 32768 gives -32768, times -1 gives 32768, and the outer cast wraps it back
		// to -32768.
		if (buffer[offset] == 45) return (short) (-1 * (short) ParseUInt16(buffer, offset + 1, length - 1));
		return (short) ParseUInt16(buffer, offset, length);
		}

	internal static uint ParseUInt32(char[] buffer, int offset, int length)
		{
		uint result = 0;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (ch < 48 || ch > 57) throw ExceptionFactory.CreateFormatError();
			// The uint accumulates as result * 10 + digit, and a value past uint.MaxValue wraps
			// rather than throwing.
			result = result * 10 + (ch & 15u);
			}
		return result;
		}

	internal static int ParseInt32(char[] buffer, int offset, int length)
		{
		// For "-2147483648", ParseUInt32 gives 2147483648, the int cast makes it int.MinValue, and
		// negating int.MinValue leaves it unchanged, which is the right result. A leading '+' is
		// skipped. ParseDecimal and ParseDouble call this for their exponents.
		if (buffer[offset] == 45) return -(int) ParseUInt32(buffer, offset + 1, length - 1);
		if (buffer[offset] == 43) return (int) ParseUInt32(buffer, offset + 1, length - 1);
		return (int) ParseUInt32(buffer, offset, length);
		}

	internal static ulong ParseUInt64(char[] buffer, int offset, int length)
		{
		ulong result = 0;
		for (int index = 0; index < length; index++)
			{
			char ch = buffer[offset + index];
			if (ch < 48 || ch > 57) throw ExceptionFactory.CreateFormatError();
			// This is the same digit check and accumulation as ParseUInt32, widened to 64 bits.
			result = result * 10 + (ulong) (ch & 15);
			}
		return result;
		}

	internal static long ParseInt64(char[] buffer, int offset, int length)
		{
		// ParseDouble calls this for mantissa pieces and whole integer text. long.MinValue comes
		// out correctly by the same wrap as int.MinValue in ParseInt32.
		if (buffer[offset] == 45) return -(long) ParseUInt64(buffer, offset + 1, length - 1);
		if (buffer[offset] == 43) return (long) ParseUInt64(buffer, offset + 1, length - 1);
		return (long) ParseUInt64(buffer, offset, length);
		}

	/// <summary>
	/// Computes value * 10^-power as a double. Each nonzero entry of reciprocalMantissas lies
	/// between 2^62 and 2^63 and pairs with a binary exponent in reciprocalExponents. The method
	/// multiplies value by that mantissa into a 128-bit product held in high and low, normalises it
	/// so the top bit of high is bit 52, rounds on the top bit of low, and writes the resulting
	/// bits through doubleBits.
	/// </summary>
	private static double ScaleDown(long value, int power)
		{
		long high, low;
		long factor = reciprocalMantissas[power];
		long binaryExponent = reciprocalExponents[power];
		// The 64-by-64 multiply is built from 32-bit halves: low gets lo*lo, high gets hi*hi, and
		// each cross product is split so that its upper half goes into high and its lower half,
		// shifted up 32 bits, into low. Each 32-by-32 product fits in 64 bits when read as
		// unsigned, even though it may look negative as a long.
		low = (value & 4294967295L) * (factor & 4294967295L);
		high = ((value >> 32) & 4294967295L) * ((factor >> 32) & 4294967295L);
		long partial = ((value >> 32) & 4294967295L) * (factor & 4294967295L);
		high += (partial >> 32) & 4294967295L;
		long shifted = partial << 32;
		// long has no unsigned add, so the carry out of bit 63 is found from the top bits. If both
		// addends have the top bit set, there is always a carry; if exactly one does, there is a
		// carry when the sum's top bit is clear.
		if (low < 0)
			{
			low += shifted;
			if (shifted < 0)
				high++;
			else if (low >= 0) high++;
			}
		else
			{
			low += shifted;
			if (shifted < 0 && low >= 0) high++;
			}
		// The second cross product is added in the same way, with the same carry test.
		partial = (value & 4294967295L) * ((factor >> 32) & 4294967295L);
		high += (partial >> 32) & 4294967295L;
		shifted = partial << 32;
		if (low < 0)
			{
			low += shifted;
			if (shifted < 0)
				high++;
			else if (low >= 0) high++;
			}
		else
			{
			low += shifted;
			if (shifted < 0 && low >= 0) high++;
			}
		int shift;
		// If the product fits in low alone, it is moved into high. When low has bit 63 set, it is
		// first shifted right one bit (masked so the shift is logical), and the exponent is raised
		// by one to match.
		if (high == 0)
			{
			if (low >= 0)
				high = low;
			else
				{
				high = (low >> 1) & long.MaxValue;
				binaryExponent += 1;
				}
			int middle;
			int lowIndex = 0;
			int highIndex = powersOfTwo.Length - 1;
			// The binary search over powersOfTwo leaves highIndex at the largest power not above
			// high, which is the position of its top set bit. For high = 5,000,000,000,000,000,000
			// it ends at 62.
			do
				{
				middle = (lowIndex + highIndex) / 2;
				if (high < powersOfTwo[middle]) highIndex = middle - 1; else lowIndex = middle + 1;
				}
			while (lowIndex <= highIndex);
			// The mantissa is moved so that its top bit sits at bit 52. A left shift needs no bits
			// from low here, while a right shift saves the dropped bits at the top of low for
			// rounding. The extra 64 in the exponent adjustment accounts for the value having been
			// taken from low rather than high.
			if (highIndex < 52)
				{
				shift = 52 - highIndex;
				high <<= shift;
				binaryExponent -= (long) (shift + 64);
				}
			else
				{
				shift = highIndex - 52;
				low = high << (64 - shift);
				high >>= shift;
				binaryExponent += shift - 64;
				}
			}
		else if (high < 4503599627370496L || high >= 9007199254740992L)
			{
			int middle;
			int lowIndex = 0;
			int highIndex = powersOfTwo.Length - 1;
			do
				{
				middle = (lowIndex + highIndex) / 2;
				if (high < powersOfTwo[middle]) highIndex = middle - 1; else lowIndex = middle + 1;
				}
			while (lowIndex <= highIndex);
			if (highIndex < 52)
				{
				shift = 52 - highIndex;
				// Right-shifting a negative long copies the sign bit, so when low has bit 63 set
				// it is first shifted one place and masked into a logical shift, then shifted 63 -
				// shift places more.
				if (low >= 0)
					high = high << shift | ((low >> (64 - shift)) & long.MaxValue);
				else
					high = high << shift | (((low >> 1) & long.MaxValue) >> (63 - shift));
				low <<= shift;
				binaryExponent -= shift;
				}
			else
				{
				shift = highIndex - 52;
				low = high << (64 - shift);
				high >>= shift;
				binaryExponent += shift;
				}
			}
		// The low 52 bits of high are OR'd with a constant and incremented when the top discarded
		// bit in low is set, which rounds half up. binaryExponent + 2 is then added into the
		// exponent bits, starting at bit 52.
		partial = high & 4503599627370495L | 4841369599423283200L;
		if (low < 0) partial++;
		shifted = partial + ((binaryExponent + 2L) << 52);
		// A negative word or an all-zero exponent field means the result lies below the normal
		// double range. The mantissa is then shifted right by the shortfall, and zero is returned
		// when more than 52 bits would be lost. A final one-bit shift rounds up when the bit
		// shifted out is set.
		if (shifted < 0 || (shifted & 0x7ff0000000000000) == 0L)
			{
			binaryExponent += 2 + ((partial & 0x7ff0000000000000) >> 52);
			shifted = high;
			if (binaryExponent <= 0) shift = (int) (-binaryExponent); else shift = 0;
			if (shift > 52) return 0;
			if (shift > 0) shifted >>= shift;
			if ((shifted & 1L) == 0) shifted >>= 1; else shifted = (shifted >> 1) + 1L;
			}
		// The assembled 64-bit pattern is written as AsLong and read back as AsDouble to give the
		// returned double.
		doubleBits.AsLong = shifted;
		return doubleBits.AsDouble;
		}

	/// <summary>
	/// Computes value * 10^power with the same 128-bit multiply and normalisation as ScaleDown,
	/// using powerMantissas and powerExponents. Up to power 18 the factor is the exact power of ten
	/// with binary exponent 0; from 19 on it is a mantissa between 2^62 and 2^63 paired with a
	/// growing exponent.
	/// </summary>
	private static double ScaleUp(long value, int power)
		{
		long high, low;

		long factor = powerMantissas[power];
		long binaryExponent = powerExponents[power];
		low = (value & 4294967295L) * (factor & 4294967295L);
		high = ((value >> 32) & 4294967295L) * ((factor >> 32) & 4294967295L);
		long partial = ((value >> 32) & 4294967295L) * (factor & 4294967295L);
		high += (partial >> 32) & 4294967295L;
		long shifted = partial << 32;
		if (low < 0)
			{
			low += shifted;
			if (shifted < 0)
				high++;
			else if (low >= 0) high++;
			}
		else
			{
			low += shifted;
			if (shifted < 0 && low >= 0) high++;
			}
		partial = (value & 4294967295L) * ((factor >> 32) & 4294967295L);
		high += (partial >> 32) & 4294967295L;
		shifted = partial << 32;
		if (low < 0)
			{
			low += shifted;
			if (shifted < 0)
				high++;
			else if (low >= 0) high++;
			}
		else
			{
			low += shifted;
			if (shifted < 0 && low >= 0) high++;
			}
		int shift;
		// For value 125 and power 0, the product 125 lands in low and is moved to high. Its top
		// set bit is bit 6, so high is shifted left 46 places and binaryExponent becomes 0 - (46 +
		// 64) = -110.
		if (high == 0)
			{
			if (low >= 0)
				high = low;
			else
				{
				high = (low >> 1) & long.MaxValue;
				binaryExponent += 1;
				}
			int middle;
			int lowIndex = 0;
			int highIndex = powersOfTwo.Length - 1;
			do
				{
				middle = (lowIndex + highIndex) / 2;
				if (high < powersOfTwo[middle]) highIndex = middle - 1; else lowIndex = middle + 1;
				}
			while (lowIndex <= highIndex);
			if (highIndex < 52)
				{
				shift = 52 - highIndex;
				high <<= shift;
				binaryExponent -= (long) (shift + 64);
				}
			else
				{
				shift = highIndex - 52;
				low = high << (64 - shift);
				high >>= shift;
				binaryExponent += shift - 64;
				}
			}
		else if (high < 4503599627370496L || high >= 9007199254740992L)
			{
			int middle;
			int lowIndex = 0;
			int highIndex = powersOfTwo.Length - 1;
			do
				{
				middle = (lowIndex + highIndex) / 2;
				if (high < powersOfTwo[middle]) highIndex = middle - 1; else lowIndex = middle + 1;
				}
			while (lowIndex <= highIndex);
			if (highIndex < 52)
				{
				shift = 52 - highIndex;
				if (low >= 0)
					high = high << shift | ((low >> (64 - shift)) & long.MaxValue);
				else
					high = high << shift | (((low >> 1) & long.MaxValue) >> (63 - shift));
				low <<= shift;
				binaryExponent -= shift;
				}
			else
				{
				shift = highIndex - 52;
				low = high << (64 - shift);
				high >>= shift;
				binaryExponent += shift;
				}
			}
		// Only the 52 stored mantissa bits are kept, and the result is rounded up when the top
		// discarded bit in low is set; a carry into bit 52 raises the exponent by one.
		// binaryExponent + 1139 is then added into the exponent field from bit 52.
		high &= 4503599627370495L;
		if (low < 0) high++;
		high += (binaryExponent + 1139L) << 52;
		// A negative word or an all-ones exponent field means the value is beyond double range,
		// and the result becomes the positive infinity pattern 0x7ff0000000000000. ParseDouble
		// negates it for negative input.
		if (high < 0 || (high & 0x7ff0000000000000) == 0x7ff0000000000000)
			high = 0x7ff0000000000000;
		doubleBits.AsLong = high;
		return doubleBits.AsDouble;
		}

	/// <summary>
	/// These culture strings are captured by the static constructor, and ParseDouble compares only
	/// their leading chars.
	/// </summary>
	private static string nanSymbol;
	private static string positiveInfinitySymbol;
	private static string negativeInfinitySymbol;
	private static char negativeSign;
	private static char decimalSeparator;
	private static string upperHexPrefix;
	private static string lowerHexPrefix;
	private static Calendar invariantCalendar;
	/// <summary>
	/// ScaleUp and ScaleDown both write AsLong here and read AsDouble back to turn a bit pattern
	/// into a double.
	/// </summary>
	private static LongDoubleUnion doubleBits;
	private static StringBuilder hexBuilder;
	private static int maxLongDigits;

	/// <summary>
	/// Indexed by the power passed to ScaleDown, each nonzero entry lies between 2^62 and 2^63 and
	/// pairs with reciprocalExponents at the same index. Index 0 holds 0 and is never reached,
	/// because ParseDouble calls ScaleDown only for a negative decimal exponent.
	/// </summary>
	private static long[] reciprocalMantissas = new long[]
		{
		0L,
		7378697629483820646L,
		5902958103587056517L,
		4722366482869645214L,
		7555786372591432342L,
		6044629098073145874L,
		4835703278458516699L,
		7737125245533626718L,
		6189700196426901374L,
		4951760157141521100L,
		7922816251426433759L,
		6338253001141147007L,
		5070602400912917606L,
		8112963841460668170L,
		6490371073168534536L,
		5192296858534827629L,
		8307674973655724206L,
		6646139978924579365L,
		5316911983139663492L,
		8507059173023461587L,
		6805647338418769269L,
		5444517870735015415L,
		8711228593176024665L,
		6968982874540819732L,
		5575186299632655785L,
		8920298079412249257L,
		7136238463529799405L,
		5708990770823839524L,
		9134385233318143239L,
		7307508186654514591L,
		5846006549323611673L,
		4676805239458889338L,
		7482888383134222941L,
		5986310706507378353L,
		4789048565205902682L,
		7662477704329444292L,
		6129982163463555433L,
		4903985730770844347L,
		7846377169233350955L,
		6277101735386680764L,
		5021681388309344611L,
		8034690221294951378L,
		6427752177035961102L,
		5142201741628768882L,
		8227522786606030211L,
		6582018229284824169L,
		5265614583427859335L,
		8424983333484574936L,
		6739986666787659949L,
		5391989333430127959L,
		8627182933488204734L,
		6901746346790563787L,
		5521397077432451030L,
		8834235323891921648L,
		7067388259113537318L,
		5653910607290829855L,
		9046256971665327767L,
		7237005577332262214L,
		5789604461865809771L,
		4631683569492647817L,
		7410693711188236507L,
		5928554968950589206L,
		4742843975160471365L,
		7588550360256754183L,
		6070840288205403347L,
		4856672230564322677L,
		7770675568902916284L,
		6216540455122333027L,
		4973232364097866422L,
		7957171782556586274L,
		6365737426045269020L,
		5092589940836215216L,
		8148143905337944345L,
		6518515124270355476L,
		5214812099416284381L,
		8343699359066055009L,
		6674959487252844007L,
		5339967589802275206L,
		8543948143683640330L,
		6835158514946912264L,
		5468126811957529811L,
		8749002899132047697L,
		6999202319305638158L,
		5599361855444510526L,
		8958978968711216842L,
		7167183174968973474L,
		5733746539975178779L,
		9173994463960286046L,
		7339195571168228837L,
		5871356456934583070L,
		4697085165547666456L,
		7515336264876266329L,
		6012269011901013063L,
		4809815209520810451L,
		7695704335233296721L,
		6156563468186637377L,
		4925250774549309902L,
		7880401239278895842L,
		6304320991423116674L,
		5043456793138493339L,
		8069530869021589343L,
		6455624695217271474L,
		5164499756173817179L,
		8263199609878107487L,
		6610559687902485990L,
		5288447750321988792L,
		8461516400515182067L,
		6769213120412145653L,
		5415370496329716523L,
		8664592794127546436L,
		6931674235302037149L,
		5545339388241629719L,
		8872543021186607551L,
		7098034416949286041L,
		5678427533559428832L,
		9085484053695086132L,
		7268387242956068905L,
		5814709794364855124L,
		4651767835491884100L,
		7442828536787014559L,
		5954262829429611647L,
		4763410263543689318L,
		7621456421669902909L,
		6097165137335922327L,
		4877732109868737862L,
		7804371375789980578L,
		6243497100631984463L,
		4994797680505587570L,
		7991676288808940112L,
		6393341031047152090L,
		5114672824837721672L,
		8183476519740354675L,
		6546781215792283740L,
		5237424972633826992L,
		8379879956214123187L,
		6703903964971298550L,
		5363123171977038840L,
		8580997075163262144L,
		6864797660130609715L,
		5491838128104487772L,
		8786941004967180435L,
		7029552803973744348L,
		5623642243178995479L,
		8997827589086392766L,
		7198262071269114212L,
		5758609657015291370L,
		9213775451224466192L,
		7371020360979572954L,
		5896816288783658363L,
		4717453031026926690L,
		7547924849643082704L,
		6038339879714466164L,
		4830671903771572931L,
		7729075046034516689L,
		6183260036827613352L,
		4946608029462090681L,
		7914572847139345090L,
		6331658277711476072L,
		5065326622169180858L,
		8104522595470689372L,
		6483618076376551498L,
		5186894461101241198L,
		8299031137761985917L,
		6639224910209588734L,
		5311379928167670987L,
		8498207885068273579L,
		6798566308054618863L,
		5438853046443695091L,
		8702164874309912145L,
		6961731899447929716L,
		5569385519558343773L,
		8911016831293350036L,
		7128813465034680029L,
		5703050772027744023L,
		9124881235244390437L,
		7299904988195512350L,
		5839923990556409880L,
		4671939192445127904L,
		7475102707912204646L,
		5980082166329763717L,
		4784065733063810974L,
		7654505172902097558L,
		6123604138321678046L,
		4898883310657342437L,
		7838213297051747899L,
		6270570637641398319L,
		5016456510113118655L,
		8026330416180989849L,
		6421064332944791879L,
		5136851466355833503L,
		8218962346169333605L,
		6575169876935466884L,
		5260135901548373507L,
		8416217442477397612L,
		6732973953981918089L,
		5386379163185534471L,
		8618206661096855154L,
		6894565328877484123L,
		5515652263101987299L,
		8825043620963179678L,
		7060034896770543742L,
		5648027917416434994L,
		9036844667866295990L,
		7229475734293036792L,
		5783580587434429434L,
		4626864469947543547L,
		7402983151916069675L,
		5922386521532855740L,
		4737909217226284592L,
		7580654747562055347L,
		6064523798049644278L,
		4851619038439715422L,
		7762590461503544676L,
		6210072369202835741L,
		4968057895362268592L,
		7948892632579629748L,
		6359114106063703798L,
		5087291284850963039L,
		8139666055761540862L,
		6511732844609232690L,
		5209386275687386152L,
		8335018041099817843L,
		6668014432879854274L,
		5334411546303883419L,
		8535058474086213471L,
		6828046779268970777L,
		5462437423415176621L,
		8739899877464282594L,
		6991919901971426075L,
		5593535921577140860L,
		8949657474523425376L,
		7159725979618740301L,
		5727780783694992241L,
		9164449253911987585L,
		7331559403129590068L,
		5865247522503672055L,
		4692198018002937644L,
		7507516828804700230L,
		6006013463043760184L,
		4804810770435008147L,
		7687697232696013035L,
		6150157786156810428L,
		4920126228925448343L,
		7872201966280717348L,
		6297761573024573879L,
		5038209258419659103L,
		8061134813471454565L,
		6448907850777163652L,
		5159126280621730921L,
		8254602048994769474L,
		6603681639195815579L,
		5282945311356652464L,
		8452712498170643942L,
		6762169998536515153L,
		5409735998829212123L,
		8655577598126739396L,
		6924462078501391517L,
		5539569662801113214L,
		8863311460481781142L,
		7090649168385424913L,
		5672519334708339931L,
		9076030935533343889L,
		7260824748426675111L,
		5808659798741340089L,
		4646927838993072071L,
		7435084542388915314L,
		5948067633911132251L,
		4758454107128905801L,
		7613526571406249282L,
		6090821257124999425L,
		4872657005699999540L,
		7796251209119999264L,
		6237000967295999411L,
		4989600773836799529L,
		7983361238138879247L,
		6386688990511103397L,
		5109351192408882718L,
		8174961907854212349L,
		6539969526283369879L,
		5231975621026695903L,
		8371160993642713445L,
		6696928794914170756L,
		5357543035931336605L,
		8572068857490138568L,
		6857655085992110854L,
		5486124068793688683L,
		8777798510069901893L,
		7022238808055921515L,
		5617791046444737212L,
		8988465674311579539L,
		7190772539449263631L,
		5752618031559410905L,
		9204188850495057448L,
		7363351080396045958L,
		5890680864316836766L,
		4712544691453469413L,
		7540071506325551061L,
		6032057205060440849L,
		4825645764048352679L,
		7721033222477364287L,
		6176826577981891429L,
		4941461262385513143L,
		7906338019816821029L,
		6325070415853456824L,
		5060056332682765459L,
		8096090132292424734L,
		6476872105833939787L,
		5181497684667151830L,
		8290396295467442928L,
		6632317036373954342L,
		5305853629099163474L,
		8489365806558661558L,
		6791492645246929246L,
		5433194116197543397L,
		8693110585916069435L,
		6954488468732855548L,
		5563590774986284439L,
		8901745239978055102L,
		7121396191982444081L,
		5697116953585955265L,
		9115387125737528424L,
		7292309700590022739L,
		5833847760472018192L,
		4667078208377614553L,
		7467325133404183285L,
		5973860106723346628L,
		4779088085378677303L,
		7646540936605883684L,
		6117232749284706947L,
		4893786199427765558L,
		7830057919084424892L,
		6264046335267539914L,
		5011237068214031931L,
		8017979309142451090L,
		6414383447313960872L,
		5131506757851168697L,
		8210410812561869916L,
		6568328650049495933L,
		5254662920039596746L,
		8407460672063354794L,
		6725968537650683835L,
		5380774830120547068L,
		8609239728192875309L,
		6887391782554300247L,
		5509913426043440198L,
		8815861481669504316L,
		7052689185335603453L,
		5642151348268482763L,
		9027442157229572420L,
		7221953725783657936L,
		5777562980626926349L
		};

	/// <summary>
	/// These binary exponents match reciprocalMantissas index for index. They fall by three or four
	/// per step, since dividing by ten removes a little over three bits.
	/// </summary>
	private static long[] reciprocalExponents = new long[]
		{
		0L,
		-4L,
		-7L,
		-10L,
		-14L,
		-17L,
		-20L,
		-24L,
		-27L,
		-30L,
		-34L,
		-37L,
		-40L,
		-44L,
		-47L,
		-50L,
		-54L,
		-57L,
		-60L,
		-64L,
		-67L,
		-70L,
		-74L,
		-77L,
		-80L,
		-84L,
		-87L,
		-90L,
		-94L,
		-97L,
		-100L,
		-103L,
		-107L,
		-110L,
		-113L,
		-117L,
		-120L,
		-123L,
		-127L,
		-130L,
		-133L,
		-137L,
		-140L,
		-143L,
		-147L,
		-150L,
		-153L,
		-157L,
		-160L,
		-163L,
		-167L,
		-170L,
		-173L,
		-177L,
		-180L,
		-183L,
		-187L,
		-190L,
		-193L,
		-196L,
		-200L,
		-203L,
		-206L,
		-210L,
		-213L,
		-216L,
		-220L,
		-223L,
		-226L,
		-230L,
		-233L,
		-236L,
		-240L,
		-243L,
		-246L,
		-250L,
		-253L,
		-256L,
		-260L,
		-263L,
		-266L,
		-270L,
		-273L,
		-276L,
		-280L,
		-283L,
		-286L,
		-290L,
		-293L,
		-296L,
		-299L,
		-303L,
		-306L,
		-309L,
		-313L,
		-316L,
		-319L,
		-323L,
		-326L,
		-329L,
		-333L,
		-336L,
		-339L,
		-343L,
		-346L,
		-349L,
		-353L,
		-356L,
		-359L,
		-363L,
		-366L,
		-369L,
		-373L,
		-376L,
		-379L,
		-383L,
		-386L,
		-389L,
		-392L,
		-396L,
		-399L,
		-402L,
		-406L,
		-409L,
		-412L,
		-416L,
		-419L,
		-422L,
		-426L,
		-429L,
		-432L,
		-436L,
		-439L,
		-442L,
		-446L,
		-449L,
		-452L,
		-456L,
		-459L,
		-462L,
		-466L,
		-469L,
		-472L,
		-476L,
		-479L,
		-482L,
		-486L,
		-489L,
		-492L,
		-495L,
		-499L,
		-502L,
		-505L,
		-509L,
		-512L,
		-515L,
		-519L,
		-522L,
		-525L,
		-529L,
		-532L,
		-535L,
		-539L,
		-542L,
		-545L,
		-549L,
		-552L,
		-555L,
		-559L,
		-562L,
		-565L,
		-569L,
		-572L,
		-575L,
		-579L,
		-582L,
		-585L,
		-588L,
		-592L,
		-595L,
		-598L,
		-602L,
		-605L,
		-608L,
		-612L,
		-615L,
		-618L,
		-622L,
		-625L,
		-628L,
		-632L,
		-635L,
		-638L,
		-642L,
		-645L,
		-648L,
		-652L,
		-655L,
		-658L,
		-662L,
		-665L,
		-668L,
		-672L,
		-675L,
		-678L,
		-681L,
		-685L,
		-688L,
		-691L,
		-695L,
		-698L,
		-701L,
		-705L,
		-708L,
		-711L,
		-715L,
		-718L,
		-721L,
		-725L,
		-728L,
		-731L,
		-735L,
		-738L,
		-741L,
		-745L,
		-748L,
		-751L,
		-755L,
		-758L,
		-761L,
		-765L,
		-768L,
		-771L,
		-775L,
		-778L,
		-781L,
		-784L,
		-788L,
		-791L,
		-794L,
		-798L,
		-801L,
		-804L,
		-808L,
		-811L,
		-814L,
		-818L,
		-821L,
		-824L,
		-828L,
		-831L,
		-834L,
		-838L,
		-841L,
		-844L,
		-848L,
		-851L,
		-854L,
		-858L,
		-861L,
		-864L,
		-868L,
		-871L,
		-874L,
		-877L,
		-881L,
		-884L,
		-887L,
		-891L,
		-894L,
		-897L,
		-901L,
		-904L,
		-907L,
		-911L,
		-914L,
		-917L,
		-921L,
		-924L,
		-927L,
		-931L,
		-934L,
		-937L,
		-941L,
		-944L,
		-947L,
		-951L,
		-954L,
		-957L,
		-961L,
		-964L,
		-967L,
		-971L,
		-974L,
		-977L,
		-980L,
		-984L,
		-987L,
		-990L,
		-994L,
		-997L,
		-1000L,
		-1004L,
		-1007L,
		-1010L,
		-1014L,
		-1017L,
		-1020L,
		-1024L,
		-1027L,
		-1030L,
		-1034L,
		-1037L,
		-1040L,
		-1044L,
		-1047L,
		-1050L,
		-1054L,
		-1057L,
		-1060L,
		-1064L,
		-1067L,
		-1070L,
		-1073L,
		-1077L,
		-1080L,
		-1083L,
		-1087L,
		-1090L,
		-1093L,
		-1097L,
		-1100L,
		-1103L,
		-1107L,
		-1110L,
		-1113L,
		-1117L,
		-1120L,
		-1123L,
		-1127L,
		-1130L,
		-1133L,
		-1137L,
		-1140L,
		-1143L,
		-1147L,
		-1150L,
		-1153L,
		-1157L,
		-1160L,
		-1163L
		};

	/// <summary>
	/// This table holds the powers 2^0 to 2^62, one per index. The binary searches in ScaleUp and
	/// ScaleDown use it to find the top set bit, and entries 52 and 53 are the bounds a normalised
	/// mantissa must lie between.
	/// </summary>
	private static long[] powersOfTwo = new long[]
		{
		1L,
		2L,
		4L,
		8L,
		16L,
		32L,
		64L,
		128L,
		256L,
		512L,
		1024L,
		2048L,
		4096L,
		8192L,
		16384L,
		32768L,
		65536L,
		131072L,
		262144L,
		524288L,
		1048576L,
		2097152L,
		4194304L,
		8388608L,
		16777216L,
		33554432L,
		67108864L,
		134217728L,
		268435456L,
		536870912L,
		1073741824L,
		2147483648L,
		4294967296L,
		8589934592L,
		17179869184L,
		34359738368L,
		68719476736L,
		137438953472L,
		274877906944L,
		549755813888L,
		1099511627776L,
		2199023255552L,
		4398046511104L,
		8796093022208L,
		17592186044416L,
		35184372088832L,
		70368744177664L,
		140737488355328L,
		281474976710656L,
		562949953421312L,
		1125899906842624L,
		2251799813685248L,
		4503599627370496L,
		9007199254740992L,
		18014398509481984L,
		36028797018963968L,
		72057594037927936L,
		144115188075855872L,
		288230376151711744L,
		576460752303423488L,
		1152921504606846976L,
		2305843009213693952L,
		4611686018427387904L
		};

	/// <summary>
	/// Entries 0 to 18 are exact powers of ten. Later entries are normalised so that their top bit
	/// is bit 62, with powerExponents supplying the binary exponent, so every entry multiplies into
	/// a long mantissa in the same way.
	/// </summary>
	private static long[] powerMantissas = new long[]
		{
		1L,
		10L,
		100L,
		1000L,
		10000L,
		100000L,
		1000000L,
		10000000L,
		100000000L,
		1000000000L,
		10000000000L,
		100000000000L,
		1000000000000L,
		10000000000000L,
		100000000000000L,
		1000000000000000L,
		10000000000000000L,
		100000000000000000L,
		1000000000000000000L,
		5000000000000000000L,
		6250000000000000000L,
		7812500000000000000L,
		4882812500000000000L,
		6103515625000000000L,
		7629394531250000000L,
		4768371582031250000L,
		5960464477539062500L,
		7450580596923828125L,
		4656612873077392578L,
		5820766091346740722L,
		7275957614183425903L,
		9094947017729282379L,
		5684341886080801486L,
		7105427357601001858L,
		8881784197001252323L,
		5551115123125782702L,
		6938893903907228377L,
		8673617379884035472L,
		5421010862427522170L,
		6776263578034402712L,
		8470329472543003390L,
		5293955920339377119L,
		6617444900424221398L,
		8271806125530276748L,
		5169878828456422967L,
		6462348535570528709L,
		8077935669463160887L,
		5048709793414475554L,
		6310887241768094443L,
		7888609052210118054L,
		4930380657631323783L,
		6162975822039154729L,
		7703719777548943412L,
		4814824860968089632L,
		6018531076210112040L,
		7523163845262640050L,
		4701977403289150031L,
		5877471754111437539L,
		7346839692639296924L,
		9183549615799121156L,
		5739718509874450722L,
		7174648137343063403L,
		8968310171678829253L,
		5605193857299268283L,
		7006492321624085354L,
		8758115402030106693L,
		5473822126268816683L,
		6842277657836020854L,
		8552847072295026067L,
		5345529420184391292L,
		6681911775230489115L,
		8352389719038111394L,
		5220243574398819621L,
		6525304467998524526L,
		8156630584998155658L,
		5097894115623847286L,
		6372367644529809108L,
		7965459555662261385L,
		4978412222288913365L,
		6223015277861141707L,
		7778769097326427133L,
		4861730685829016958L,
		6077163357286271198L,
		7596454196607838997L,
		4747783872879899373L,
		5934729841099874217L,
		7418412301374842771L,
		4636507688359276732L,
		5795634610449095915L,
		7244543263061369894L,
		9055679078826712367L,
		5659799424266695229L,
		7074749280333369037L,
		8843436600416711296L,
		5527147875260444560L,
		6908934844075555700L,
		8636168555094444625L,
		5397605346934027890L,
		6747006683667534863L,
		8433758354584418579L,
		5271098971615261612L,
		6588873714519077015L,
		8236092143148846269L,
		5147557589468028918L,
		6434446986835036147L,
		8043058733543795184L,
		5026911708464871990L,
		6283639635581089987L,
		7854549544476362484L,
		4909093465297726553L,
		6136366831622158191L,
		7670458539527697739L,
		4794036587204811087L,
		5992545734006013858L,
		7490682167507517323L,
		4681676354692198327L,
		5852095443365247908L,
		7315119304206559886L,
		9143899130258199857L,
		5714936956411374911L,
		7143671195514218638L,
		8929588994392773298L,
		5580993121495483311L,
		6976241401869354139L,
		8720301752336692674L,
		5450188595210432921L,
		6812735744013041151L,
		8515919680016301439L,
		5322449800010188399L,
		6653062250012735499L,
		8316327812515919374L,
		5197704882822449609L,
		6497131103528062011L,
		8121413879410077514L,
		5075883674631298446L,
		6344854593289123058L,
		7931068241611403822L,
		4956917651007127389L,
		6196147063758909236L,
		7745183829698636545L,
		4840739893561647841L,
		6050924866952059801L,
		7563656083690074751L,
		4727285052306296719L,
		5909106315382870899L,
		7386382894228588624L,
		4616489308892867890L,
		5770611636116084862L,
		7213264545145106078L,
		9016580681431382598L,
		5635362925894614123L,
		7044203657368267654L,
		8805254571710334568L,
		5503284107318959105L,
		6879105134148698881L,
		8598881417685873602L,
		5374300886053671001L,
		6717876107567088751L,
		8397345134458860939L,
		5248340709036788087L,
		6560425886295985109L,
		8200532357869981386L,
		5125332723668738366L,
		6406665904585922958L,
		8008332380732403697L,
		5005207737957752311L,
		6256509672447190388L,
		7820637090558987986L,
		4887898181599367491L,
		6109872726999209364L,
		7637340908749011705L,
		4773338067968132315L,
		5966672584960165394L,
		7458340731200206743L,
		4661462957000129214L,
		5826828696250161518L,
		7283535870312701897L,
		9104419837890877372L,
		5690262398681798357L,
		7112827998352247947L,
		8891034997940309933L,
		5556896873712693708L,
		6946121092140867135L,
		8682651365176083919L,
		5426657103235052449L,
		6783321379043815562L,
		8479151723804769452L,
		5299469827377980908L,
		6624337284222476135L,
		8280421605278095168L,
		5175263503298809480L,
		6469079379123511850L,
		8086349223904389813L,
		5053968264940243633L,
		6317460331175304541L,
		7896825413969130677L,
		4935515883730706673L,
		6169394854663383341L,
		7711743568329229176L,
		4819839730205768235L,
		6024799662757210294L,
		7530999578446512867L,
		4706874736529070542L,
		5883593420661338178L,
		7354491775826672722L,
		9193114719783340903L,
		5745696699864588064L,
		7182120874830735080L,
		8977651093538418850L,
		5611031933461511781L,
		7013789916826889727L,
		8767237396033612159L,
		5479523372521007599L,
		6849404215651259499L,
		8561755269564074374L,
		5351097043477546483L,
		6688871304346933104L,
		8361089130433666380L,
		5225680706521041488L,
		6532100883151301860L,
		8165126103939127325L,
		5103203814961954578L,
		6379004768702443222L,
		7973755960878054028L,
		4983597475548783767L,
		6229496844435979709L,
		7786871055544974637L,
		4866794409715609148L,
		6083493012144511435L,
		7604366265180639294L,
		4752728915737899558L,
		5940911144672374448L,
		7426138930840468060L,
		4641336831775292537L,
		5801671039719115672L,
		7252088799648894590L,
		9065110999561118238L,
		5665694374725698898L,
		7082117968407123623L,
		8852647460508904529L,
		5532904662818065330L,
		6916130828522581663L,
		8645163535653227079L,
		5403227209783266924L,
		6754034012229083655L,
		8442542515286354569L,
		5276589072053971606L,
		6595736340067464507L,
		8244670425084330634L,
		5152919015677706646L,
		6441148769597133308L,
		8051435961996416635L,
		5032147476247760397L,
		6290184345309700496L,
		7862730431637125620L,
		4914206519773203512L,
		6142758149716504390L,
		7678447687145630488L,
		4799029804466019055L,
		5998787255582523819L,
		7498484069478154774L,
		4686552543423846733L,
		5858190679279808417L,
		7322738349099760521L,
		9153422936374700651L,
		5720889335234187907L,
		7151111669042734884L,
		8938889586303418605L,
		5586805991439636628L,
		6983507489299545785L,
		8729384361624432231L,
		5455865226015270144L,
		6819831532519087681L,
		8524789415648859601L,
		5327993384780537250L,
		6659991730975671563L,
		8324989663719589454L,
		5203118539824743409L,
		6503898174780929261L,
		8129872718476161576L,
		5081170449047600985L,
		6351463061309501231L,
		7939328826636876539L,
		4962080516648047837L,
		6202600645810059796L,
		7753250807262574745L,
		4845781754539109216L,
		6057227193173886520L,
		7571533991467358150L,
		4732208744667098843L,
		5915260930833873554L,
		7394076163542341943L,
		4621297602213963714L,
		5776622002767454643L,
		7220777503459318304L,
		9025971879324147880L,
		5641232424577592425L,
		7051540530721990531L,
		8814425663402488164L,
		5509016039626555102L,
		6886270049533193878L,
		8607837561916492348L,
		5379898476197807717L,
		6724873095247259646L,
		8406091369059074558L,
		5253807105661921599L,
		6567258882077401998L,
		8209073602596752498L,
		5130671001622970311L
		};

	/// <summary>
	/// These are zero for the exact entries, then rise by three or four per power, since each
	/// factor of ten adds a little over three bits.
	/// </summary>
	private static long[] powerExponents = new long[]
		{
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		0L,
		1L,
		4L,
		7L,
		11L,
		14L,
		17L,
		21L,
		24L,
		27L,
		31L,
		34L,
		37L,
		40L,
		44L,
		47L,
		50L,
		54L,
		57L,
		60L,
		64L,
		67L,
		70L,
		74L,
		77L,
		80L,
		84L,
		87L,
		90L,
		94L,
		97L,
		100L,
		104L,
		107L,
		110L,
		114L,
		117L,
		120L,
		124L,
		127L,
		130L,
		133L,
		137L,
		140L,
		143L,
		147L,
		150L,
		153L,
		157L,
		160L,
		163L,
		167L,
		170L,
		173L,
		177L,
		180L,
		183L,
		187L,
		190L,
		193L,
		197L,
		200L,
		203L,
		207L,
		210L,
		213L,
		217L,
		220L,
		223L,
		227L,
		230L,
		233L,
		236L,
		240L,
		243L,
		246L,
		250L,
		253L,
		256L,
		260L,
		263L,
		266L,
		270L,
		273L,
		276L,
		280L,
		283L,
		286L,
		290L,
		293L,
		296L,
		300L,
		303L,
		306L,
		310L,
		313L,
		316L,
		320L,
		323L,
		326L,
		329L,
		333L,
		336L,
		339L,
		343L,
		346L,
		349L,
		353L,
		356L,
		359L,
		363L,
		366L,
		369L,
		373L,
		376L,
		379L,
		383L,
		386L,
		389L,
		393L,
		396L,
		399L,
		403L,
		406L,
		409L,
		413L,
		416L,
		419L,
		423L,
		426L,
		429L,
		432L,
		436L,
		439L,
		442L,
		446L,
		449L,
		452L,
		456L,
		459L,
		462L,
		466L,
		469L,
		472L,
		476L,
		479L,
		482L,
		486L,
		489L,
		492L,
		496L,
		499L,
		502L,
		506L,
		509L,
		512L,
		516L,
		519L,
		522L,
		525L,
		529L,
		532L,
		535L,
		539L,
		542L,
		545L,
		549L,
		552L,
		555L,
		559L,
		562L,
		565L,
		569L,
		572L,
		575L,
		579L,
		582L,
		585L,
		589L,
		592L,
		595L,
		599L,
		602L,
		605L,
		609L,
		612L,
		615L,
		618L,
		622L,
		625L,
		628L,
		632L,
		635L,
		638L,
		642L,
		645L,
		648L,
		652L,
		655L,
		658L,
		662L,
		665L,
		668L,
		672L,
		675L,
		678L,
		682L,
		685L,
		688L,
		692L,
		695L,
		698L,
		702L,
		705L,
		708L,
		712L,
		715L,
		718L,
		721L,
		725L,
		728L,
		731L,
		735L,
		738L,
		741L,
		745L,
		748L,
		751L,
		755L,
		758L,
		761L,
		765L,
		768L,
		771L,
		775L,
		778L,
		781L,
		785L,
		788L,
		791L,
		795L,
		798L,
		801L,
		805L,
		808L,
		811L,
		814L,
		818L,
		821L,
		824L,
		828L,
		831L,
		834L,
		838L,
		841L,
		844L,
		848L,
		851L,
		854L,
		858L,
		861L,
		864L,
		868L,
		871L,
		874L,
		878L,
		881L,
		884L,
		888L,
		891L,
		894L,
		898L,
		901L,
		904L,
		908L,
		911L,
		914L,
		917L,
		921L,
		924L,
		927L,
		931L,
		934L,
		937L,
		941L,
		944L,
		947L,
		951L,
		954L,
		957L,
		961L
		};

	/// <summary>
	/// This table holds 10^0 to 10^18, the powers of ten that fit in a long. ParseDateTime uses
	/// them to scale fraction digits into ticks, and ParseDouble uses them to shift the integer
	/// part when joining the mantissa pieces.
	/// </summary>
	private static long[] powersOfTen = new long[]
		{
		1L,
		10L,
		100L,
		1000L,
		10000L,
		100000L,
		1000000L,
		10000000L,
		100000000L,
		1000000000L,
		10000000000L,
		100000000000L,
		1000000000000L,
		10000000000000L,
		100000000000000L,
		1000000000000000L,
		10000000000000000L,
		100000000000000000L,
		1000000000000000000L
		};
	}
}
