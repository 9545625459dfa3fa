/*
 * Reads one key/value pair from a connection string, starting at a given index, using a state
 * machine. Each state is a singleton object that receives the current character and the parser,
 * and changes the parser's State to move on. Parse resets the key, value and position, then feeds
 * characters to the current state until some state sets DoneState; at the end of the string it
 * calls the state's Finish instead. Parse returns the number of characters consumed, which is the
 * offset where a following pair would begin; Key and Value hold the result until the next Parse
 * call.
 */
using System;
using System.Text;
using System.Globalization;

namespace Database.Common
{
	internal sealed partial class ConnectionStringParser
	{
		internal const string RevisionTag = "$Revision:   1.2.4.0  $";
		private readonly string connectionString;
		private string key;
		private StringBuilder value;
		/// <summary>
		/// Index of the key's first character; SetKey measures the key from here up to the current
		/// position.
		/// </summary>
		private int keyStart;
		private ParserState state;
		private int position;

		internal ConnectionStringParser(string connectionString)
		{
			this.connectionString = connectionString;
			value = new StringBuilder();
		}

		/// <summary>
		/// Resetting key and value here lets one parser instance read pair after pair from the same
		/// string.
		/// </summary>
		internal int Parse(int start)
		{
			key = "";
			value.Length = 0;
			position = start;
			state = StartState.Instance;
			do
			{
				// At the end of the string, position is not advanced, so Finish must move to
				// DoneState or this loop never ends.
				if (position == connectionString.Length)
					state.Finish(this);
				else
				{
					state.Process(connectionString[position], this);
					// Position advances after Process even when that character ends the pair, so a
					// terminating ';' is counted in the result: with start 0 and ';' at index 7,
					// Parse returns 8.
					position++;
				}
			} while (state != DoneState.Instance);
			return position - start;
		}

		internal string Key
		{
			get { return key; }
		}

		internal string Value
		{
			get { return value.ToString(); }
		}

		private int KeyStart
		{
			get { return keyStart; }
			set { keyStart = value; }
		}

		private ParserState State
		{
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// Called while position sits on the '=', so the key excludes it; trailing whitespace is
		/// dropped and the key is lowercased. For "Data Source =x" with keyStart 0, position is 12,
		/// the count drops from 12 to 11, and the key is "data source".
		/// </summary>
		private void SetKey()
		{
			int count = position - keyStart;
			while (Char.IsWhiteSpace(connectionString[keyStart + count - 1]))
				count--;
			key = connectionString.Substring(keyStart, count).ToLower(CultureInfo.InvariantCulture);
		}

		private void AppendValue(char c)
		{
			value.Append(c);
		}

		/// <summary>
		/// Removes only trailing whitespace from the value collected so far; an empty value stays
		/// empty.
		/// </summary>
		private void TrimValue()
		{
			while ((value.Length > 0) && (Char.IsWhiteSpace(value[value.Length - 1])))
				value.Length--;
		}

		/// <summary>
		/// States hold no per-parse data; everything lives on the parser passed in as u, so one
		/// instance of each state serves every parse.
		/// </summary>
		private abstract class ParserState
		{
			internal abstract void Process(char c, ConnectionStringParser u);
			internal virtual void Finish(ConnectionStringParser u)
			{
				u.State = DoneState.Instance;
			}

		}

		private sealed partial class StartState : ParserState
		{
			internal static ParserState Instance = new StartState();
		}

		private sealed partial class KeyState : ParserState
		{
			internal static ParserState Instance = new KeyState();

			/// <summary>
			/// Other characters are skipped because SetKey later takes the key as a substring from
			/// KeyStart.
			/// </summary>
			internal override void Process(char c, ConnectionStringParser u)
			{
				if (c == '=')
				{
					u.SetKey();
					u.State = ValueState.Instance;
				}
			}
		}

		private sealed partial class ValueState : ParserState
		{
			internal static ParserState Instance = new ValueState();
		}

		private sealed class UnquotedValueState : ParserState
		{
			internal static ParserState Instance = new UnquotedValueState();
			/// <summary>
			/// A ';' ends the pair, with trailing whitespace trimmed; the end of the string is
			/// handled the same way in Finish.
			/// </summary>
			internal override void Process(char c, ConnectionStringParser u)
			{
				// An '=' inside an unquoted value is kept as part of the value.
				if (c == '=')
					u.AppendValue(c);
				else if (c == ';')
				{
					u.TrimValue();
					u.State = DoneState.Instance;
				}
				else
					u.AppendValue(c);
			}

			internal override void Finish(ConnectionStringParser u)
			{
				u.TrimValue();
				u.State = DoneState.Instance;
			}
		}

		private sealed partial class ValueStartState : ParserState
		{
			internal static ParserState Instance = new ValueStartState();
		}

		private sealed partial class SingleQuotedState : ParserState
		{
			internal static ParserState Instance = new SingleQuotedState();

			/// <summary>
			/// The closing quote is not appended; SingleQuoteEndState handles the character that
			/// follows it.
			/// </summary>
			internal override void Process(char c, ConnectionStringParser u)
			{
				if (c == '\'')
					u.State = SingleQuoteEndState.Instance;
				else
					u.AppendValue(c);
			}
		}

		private sealed partial class SingleQuoteEndState : ParserState
		{
			internal static ParserState Instance = new SingleQuoteEndState();
		}

		private sealed partial class DoubleQuotedState : ParserState
		{
			internal static ParserState Instance = new DoubleQuotedState();

			/// <summary>
			/// The closing quote is not appended; DoubleQuoteEndState handles the character that
			/// follows it.
			/// </summary>
			internal override void Process(char c, ConnectionStringParser u)
			{
				if (c == '"')
					u.State = DoubleQuoteEndState.Instance;
				else
					u.AppendValue(c);
			}
		}

		private sealed partial class DoubleQuoteEndState : ParserState
		{
			internal static ParserState Instance = new DoubleQuoteEndState();
		}

		private sealed partial class ClosedState : ParserState
		{
			internal static ParserState Instance = new ClosedState();
		}

		private sealed class DoneState : ParserState
		{
			internal static ParserState Instance = new DoneState();
			/// <summary>
			/// Ignores input; Parse stops as soon as this state is reached.
			/// </summary>
			internal override void Process(char c, ConnectionStringParser u)
			{
				return;
			}
		}
	}
}
