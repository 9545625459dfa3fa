/*
 * Splits a connection string into key/value pairs, one pair per call, with a character-driven
 * state machine. ParseNextKeyValuePair resets the key and value and starts in NothingYetState. It
 * feeds each character, or an end-of-string signal, to the current state object until a state
 * switches to DoneState, then returns how many characters it consumed so the caller can advance
 * its start position. The states act only through the parser's private members, and on malformed
 * input they throw what CEM.CreateConnectionStringSyntax returns for an index.
 */
using System;
using System.Linq;
using System.Text;

namespace MiviTra.Common
 {
    internal sealed class CommonConnectionOptionsParser
    {
        internal const string footprint = "$Revision:   1.2  $";

        private readonly string m_connectionString;
        private string m_currentKey;
        /// <summary>
        /// Reused across calls and cleared by setting Length to 0 rather than by allocating a new
        /// builder.
        /// </summary>
        private StringBuilder m_currentValue;
        /// <summary>
        /// Index of the key's first character, set by NothingYetState. The key text is cut from the
        /// original string later instead of being accumulated character by character.
        /// </summary>
        private int m_currentKeyStart;
        private ParserState m_currentState;
        private int m_currentPosition;

        internal CommonConnectionOptionsParser(string connectionString)
        {
            m_connectionString = connectionString;
            m_currentValue = new StringBuilder();
        }

        /// <summary>
        /// Worked trace for " Data Source = 'a''b' ;user=x" from 0: the key runs from 1 up to the
        /// '=' at 13, giving "data source". The quoted value reads as a'b, since the doubled quote
        /// at 17–18 yields one quote. The ';' at 22 ends the pair, so the method returns 23 and the
        /// next call starts at 23.
        /// </summary>
        internal int ParseNextKeyValuePair(int startPosition)
        {
            m_currentKey = "";
            m_currentValue.Length = 0;
            m_currentPosition = startPosition;
            m_currentState = NothingYetState.SingletonInstance;
            do
            {
                // The end is checked before indexing, and the position does not advance here.
                // Every ProcessEndOfString must therefore either switch to DoneState or throw, or
                // this loop would never end.
                if (m_currentPosition == m_connectionString.Length)
                {
                    m_currentState.ProcessEndOfString(this);
                }
                else
                {
                    m_currentState.ProcessNextChar(m_connectionString[m_currentPosition], this);
                    // The position advances after the character is handled, so a terminating ';'
                    // counts as consumed and the next call starts just past it.
                    m_currentPosition++;
                }
            }
            while (m_currentState != DoneState.SingletonInstance);
            // If startPosition already equals the string length, NothingYetState's default end
            // handling finishes at once. The method then returns 0, with an empty key and value.
            return m_currentPosition - startPosition;
        }

        internal string CurrentKey
        {
            get
            {
                return m_currentKey;
            }
        }

        internal string CurrentValue
        {
            get
            {
                // Builds a new string from the buffer on every access.
                return m_currentValue.ToString();
            }
        }

        private int CurrentKeyStart
        {
            get
            {
                return m_currentKeyStart;
            }
            set
            {
                m_currentKeyStart = value;
            }
        }

        private int CurrentPosition
        {
            get
            {
                return m_currentPosition;
            }
        }

        private ParserState CurrentState
        {
            get
            {
                return m_currentState;
            }
            set
            {
                m_currentState = value;
            }
        }

        private void SetCurrentKey()
        {
            // m_currentPosition is the index of the '=' here. The loop strips trailing whitespace
            // and cannot pass the key start, because NothingYetState only starts a key on a
            // character that is neither whitespace, ';' nor '='.
            int keyLength = m_currentPosition - m_currentKeyStart;
            for (; char.IsWhiteSpace(m_connectionString[m_currentKeyStart + keyLength - 1]); keyLength--)
            ;
            // Lower-casing with the invariant culture makes key comparisons independent of the
            // current thread culture.
            m_currentKey = m_connectionString.Substring(m_currentKeyStart, keyLength).ToLower(System.Globalization.CultureInfo.InvariantCulture);
           }

        private void AppendToValue(char currentChar)
        {
            m_currentValue.Append(currentChar);
        }

        private void TrimValue()
        {
            // Only trailing whitespace needs trimming, because EqualState skips leading whitespace
            // before anything reaches the buffer.
            while (m_currentValue.Length > 0 && char.IsWhiteSpace(m_currentValue[m_currentValue.Length - 1]))
                m_currentValue.Length -= 1;
        }

        private abstract class ParserState
        {
            internal abstract void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser);

            /// <summary>
            /// Default end-of-input handling accepts whatever key and value have been gathered so
            /// far.
            /// </summary>
            internal virtual void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                parser.CurrentState = DoneState.SingletonInstance;
            }
        }

        /// <summary>
        /// Skips separators and whitespace before a key. A pair may not begin with '='.
        /// </summary>
        private sealed class NothingYetState : ParserState
        {
            internal static ParserState SingletonInstance = new NothingYetState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == ';' || char.IsWhiteSpace(currentChar))
                    return;
                if (currentChar == '=')
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                parser.CurrentKeyStart = parser.CurrentPosition;
                parser.CurrentState = KeyState.SingletonInstance;

            }

        }

        /// <summary>
        /// Appends nothing. It accepts every character except '=', including ';' and whitespace, so
        /// "a;b=1" yields the key "a;b".
        /// </summary>
        private sealed class KeyState : ParserState
        {
            internal static ParserState SingletonInstance = new KeyState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '=')
                {
                    parser.SetCurrentKey();
                    parser.CurrentState = EqualState.SingletonInstance;
                }
            }

            /// <summary>
            /// A key that is never followed by '=' is a syntax error reported at the end of the
            /// string.
            /// </summary>
            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        /// <summary>
        /// Runs right after '='. At the end of input it falls back to the default, which gives an
        /// empty value.
        /// </summary>
        private sealed class EqualState : ParserState
        {
            internal static ParserState SingletonInstance = new EqualState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (char.IsWhiteSpace(currentChar))
                    return;
                if (currentChar == '\'')
                {
                    parser.CurrentState = SingleQuoteValueState.SingletonInstance;
                    return;
                }
                if (currentChar == '"')
                {
                    parser.CurrentState = DoubleQuoteValueState.SingletonInstance;
                    return;
                }
                if (currentChar == '=')
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                // A ';' straight after '=' (and any whitespace) ends the pair with an empty value.
                if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                    return;
                }
                // The first value character is stored here because ValueState only appends
                // characters that come after it.
                parser.AppendToValue(currentChar);
                parser.CurrentState = ValueState.SingletonInstance;
            }
        }

        private sealed class ValueState : ParserState
        {
            internal static ParserState SingletonInstance = new ValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                // A '=' inside an unquoted value must be doubled. EqualEscapeValueState checks for
                // the second one.
                if (currentChar == '=')
                {
                    parser.CurrentState = EqualEscapeValueState.SingletonInstance;
                    return;
                }
                if (currentChar == ';')
                {
                    // Trailing whitespace is dropped only for unquoted values. Quoted values keep
                    // their inner spacing.
                    parser.TrimValue();
                    parser.CurrentState = DoneState.SingletonInstance;
                    return;
                }
                parser.AppendToValue(currentChar);
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                parser.TrimValue();
                parser.CurrentState = DoneState.SingletonInstance;
            }
        }

        private sealed class EqualEscapeValueState : ParserState
        {
            internal static ParserState SingletonInstance = new EqualEscapeValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                // Reports position minus one, the index of the lone '=' rather than of the
                // character after it.
                if (currentChar != '=')
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition - 1);
                parser.AppendToValue(currentChar);
                parser.CurrentState = ValueState.SingletonInstance;
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                // At the end of the string, position minus one is the index of the trailing lone
                // '='.
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition - 1);
            }
        }

        /// <summary>
        /// Inside single quotes every character, including ';', '=' and whitespace, is taken
        /// literally and nothing is trimmed.
        /// </summary>
        private sealed class SingleQuoteValueState : ParserState
        {
            internal static ParserState SingletonInstance = new SingleQuoteValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '\'')
                {
                    parser.CurrentState = SingleQuoteEndValueState.SingletonInstance;
                    return;
                }
                parser.AppendToValue(currentChar);
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        private sealed class SingleQuoteEndValueState : ParserState
        {
            internal static ParserState SingletonInstance = new SingleQuoteEndValueState();

            /// <summary>
            /// After a quote, a second quote means a literal quote, and quoting resumes. Reaching
            /// the end of the string here is accepted through the default handling.
            /// </summary>
            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '\'')
                {
                    parser.AppendToValue(currentChar);
                    parser.CurrentState = SingleQuoteValueState.SingletonInstance;
                    return;
                }
                if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                    return;
                }
                else if (char.IsWhiteSpace(currentChar))
                {
                    parser.CurrentState = PostValueState.SingletonInstance;
                    return;
                }
                // Any character other than a quote, ';' or whitespace directly after a closing
                // quote is an error.
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        /// <summary>
        /// Mirrors SingleQuoteValueState for double quotes, with '""' as the literal escape.
        /// </summary>
        private sealed class DoubleQuoteValueState : ParserState
        {
            internal static ParserState SingletonInstance = new DoubleQuoteValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '"')
                {
                    parser.CurrentState = DoubleQuoteEndValueState.SingletonInstance;
                    return;
                }
                parser.AppendToValue(currentChar);
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        private sealed class DoubleQuoteEndValueState : ParserState
        {
            internal static ParserState SingletonInstance = new DoubleQuoteEndValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '"')
                {
                    parser.AppendToValue(currentChar);
                    parser.CurrentState = DoubleQuoteValueState.SingletonInstance;
                    return;
                }
                if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                    return;
                }
                else if (char.IsWhiteSpace(currentChar))
                {
                    parser.CurrentState = PostValueState.SingletonInstance;
                    return;
                }
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        /// <summary>
        /// After a closing quote only whitespace may follow, up to a ';' or the end of the string.
        /// Anything else throws.
        /// </summary>
        private sealed class PostValueState : ParserState
        {
            internal static ParserState SingletonInstance = new PostValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == ';')
                    parser.CurrentState = DoneState.SingletonInstance;
                else if (char.IsWhiteSpace(currentChar))
                    parser.CurrentState = PostValueState.SingletonInstance;
                else
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        /// <summary>
        /// The loop in ParseNextKeyValuePair stops as soon as this state is set, so its
        /// ProcessNextChar is not reached through that method.
        /// </summary>
        private sealed class DoneState : ParserState
        {
            internal static ParserState SingletonInstance = new DoneState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
            }
        }
    }
}
