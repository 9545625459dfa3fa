/*
 * Splits a connection string into key/value pairs, one pair per call to ParseNextKeyValuePair,
 * with a state machine whose states are stateless singletons. The parser object holds the current
 * key, the value being built, where the key began and the read position. Each state reads one
 * character and may change the state, append to the value or set the key. A call ends when a state
 * moves to DoneState and returns how many characters it consumed, so the caller can start the next
 * call there. Syntax errors throw through CEM with the offending position.
 */
using System;
using System.Text;

namespace MiviTra.Common
{
    // Surrounding white space is trimmed from all keywords.
    // Values must end with a semicolon unless it is the last, then semicolon is optional.
    // Values may be delimited by single or double quotation marks. A quotation mark may be
    // escaped by two consecutive quotation marks; white space within the quotation marks is maintained.

    internal sealed class CommonConnectionOptionsParser
    {
        internal const string footprint = "$Revision:   1.2  $";
        private readonly string m_connectionString;
        private string m_currentKey;
        /// <summary>
        /// Reused across calls and cleared at the start of each pair.
        /// </summary>
        private StringBuilder m_currentValue;
        /// <summary>
        /// Offset of the key's first non-white-space character, set by NothingYetState.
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
        /// startPosition is an absolute offset; the result is a length. At end of string
        /// ProcessEndOfString runs without advancing, and each state there either reaches DoneState
        /// or throws, which is what lets the loop end. Example: for "a=b; c=d" the first call
        /// returns 4. The ';' is counted because the position advances after the character that set
        /// DoneState. The second call, from 4, also returns 4.
        /// </summary>
        internal int ParseNextKeyValuePair(int startPosition)
        {
            m_currentKey = "";
            m_currentValue.Length = 0;
            m_currentPosition = startPosition;
            m_currentState = NothingYetState.SingletonInstance;
            do
            {
                if (m_currentPosition == m_connectionString.Length)
                {
                    m_currentState.ProcessEndOfString(this);
                }
                else
                {
                    m_currentState.ProcessNextChar(m_connectionString[m_currentPosition], this);
                    m_currentPosition++;
                }
            }
            while (m_currentState != DoneState.SingletonInstance);
            return (m_currentPosition - startPosition);
        }

        internal string CurrentKey
        {
            get { return m_currentKey; }
        }

        internal string CurrentValue
        {
            get { return m_currentValue.ToString(); }
        }

        private int CurrentKeyStart
        {
            get { return m_currentKeyStart; }
            set { m_currentKeyStart = value; }
        }

        private int CurrentPosition
        {
            get { return m_currentPosition; }
        }

        private ParserState CurrentState
        {
            get { return m_currentState; }
            set { m_currentState = value;  }
        }

        /// <summary>
        /// Called while the position is on the '='. Leading white space was skipped before the key
        /// start, so the first key character is never white space and the trim loop stops inside
        /// the key. Example: in "  User ID =x" the key starts at 2 and '=' is at 10, so the 8
        /// characters "User ID " trim to 7 and become "user id".
        /// </summary>
        private void SetCurrentKey()
        {
            int length = m_currentPosition - m_currentKeyStart;
            while (Char.IsWhiteSpace(m_connectionString[m_currentKeyStart + length - 1]))
            {
                length--;
            }
            m_currentKey = m_connectionString.Substring(m_currentKeyStart, length).ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void AppendToValue(char currentChar)
        {
            m_currentValue.Append(currentChar);
        }

        /// <summary>
        /// Only ValueState calls this, so quoted values keep their trailing white space.
        /// </summary>
        private void TrimValue()
        {
            // trim any remaining white space
            while (m_currentValue.Length > 0 && Char.IsWhiteSpace(m_currentValue[m_currentValue.Length - 1]))
            { 
                m_currentValue.Length -= 1;
            }
        }

        /// <summary>
        /// By default, end of string finishes the pair. This accepts input that ends where a pair
        /// is complete or not yet started.
        /// </summary>
        private abstract class ParserState
        {
            internal abstract void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser);

            internal virtual void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                parser.CurrentState = DoneState.SingletonInstance;
            }
        }
    
        /// <summary>
        /// A pair may not start with '='. Semicolons and white space between pairs are skipped, and
        /// if the string ends here the pair finishes with an empty key.
        /// </summary>
        private sealed class NothingYetState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new NothingYetState();
            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                // skip leading whitespace; no literal value
                if (currentChar == ';' || Char.IsWhiteSpace(currentChar))
                {
                    return;
                }
                if (currentChar == '=')
                {
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                }
                // The position still points at this character, so it becomes the key's first
                // character.
                parser.CurrentKeyStart = parser.CurrentPosition;
                parser.CurrentState = KeyState.SingletonInstance;
            }
        }

        /// <summary>
        /// Every character other than '=' becomes part of the key, including ';' and white space,
        /// so "a;b=1" gives the key "a;b". Running out of input before '=' is a syntax error.
        /// </summary>
        private sealed class KeyState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new KeyState();
            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar  == '=')
                {
                    parser.SetCurrentKey();
                    parser.CurrentState = EqualState.SingletonInstance;
                }
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }
    
        /// <summary>
        /// A second '=' straight after the key's '=' is an error. A ';' or end of string here ends
        /// the pair with an empty value, which the caller does not store.
        /// </summary>
        private sealed class EqualState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new EqualState();
            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                // skip leading whitespace
                if (Char.IsWhiteSpace(currentChar))
                {
                    return;
                }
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
                {
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                }
                if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                    return;
                }

                // START OF VALUE
                parser.AppendToValue(currentChar);
                parser.CurrentState = ValueState.SingletonInstance;
                // END OF VALUE
            }
        }

        /// <summary>
        /// After the first character, text is copied as is and inner white space is kept; only
        /// trailing white space is trimmed when the value ends.
        /// </summary>
        private sealed class ValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new ValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                // The '=' is held back, and EqualEscapeValueState appends one '=' only if a second
                // follows, so "a=x==y" gives the value "x=y".
                if (currentChar == '=')
                {
                    parser.CurrentState = EqualEscapeValueState.SingletonInstance;
                    return;
                }
                if (currentChar == ';')
                {
                    parser.TrimValue();
                    parser.CurrentState = DoneState.SingletonInstance;
                }
                else
                {
                    parser.AppendToValue(currentChar);
                }
            }
            
            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                parser.TrimValue();
                parser.CurrentState = DoneState.SingletonInstance;
            }
            
        }

        /// <summary>
        /// Entered after a lone '=' inside an unquoted value. Errors report the position of that
        /// first '=', one position back.
        /// </summary>
        private sealed class EqualEscapeValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new EqualEscapeValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar != '=')
                {
                    // ValueState.ProcessNextChar() hits any single = and changes the state to EqualEscapeValueState 
                    // Therefore, = = indicates that we have received an escaped = in the value.
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition - 1);
                }
                parser.AppendToValue(currentChar);
                parser.CurrentState = ValueState.SingletonInstance;
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                // ValueState.ProcessNextChar() hits any single = and changes the state to EqualEscapeValueState 
                // Therefore, = at the end of the string is illegal.
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition - 1);
            }
        }

        /// <summary>
        /// Every character, including ';' and '=', is taken literally until the next single quote.
        /// </summary>
        private sealed class SingleQuoteValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new SingleQuoteValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '\'')
                {
                    // only one single quote is NEEDED to escape the state
                    parser.CurrentState = SingleQuoteEndValueState.SingletonInstance;
                } 
                else
                {
                       parser.AppendToValue(currentChar);
                }
            }
            
            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }
        
        /// <summary>
        /// A quote right after a quote is an escaped quote, so 'it''s' yields it's. Otherwise the
        /// value is finished, and only ';', white space or end of string may follow.
        /// </summary>
        private sealed class SingleQuoteEndValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new SingleQuoteEndValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '\'')
                {
                    parser.AppendToValue(currentChar);
                    parser.CurrentState = SingleQuoteValueState.SingletonInstance;
                }
                else if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                }
                else if (Char.IsWhiteSpace(currentChar))
                {
                    parser.CurrentState = PostValueState.SingletonInstance;
                }
                else
                {
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                }
            }
        }

        /// <summary>
        /// Same rules as the single-quote states, but using double quotes.
        /// </summary>
        private sealed class DoubleQuoteValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new DoubleQuoteValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '"')
                {
                    // "" is an escaped ", so parse and continue
                    parser.CurrentState = DoubleQuoteEndValueState.SingletonInstance;
                }
                else
                {
                    parser.AppendToValue(currentChar);
                }
            }

            internal override void ProcessEndOfString(CommonConnectionOptionsParser parser)
            {//Final " was missing from the connectionstring.
                throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
            }
        }

        /// <summary>
        /// End of string falls through to the base and ends the pair, so a closing quote may be the
        /// last character.
        /// </summary>
        private sealed class DoubleQuoteEndValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new DoubleQuoteEndValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == '"')
                {
                    parser.AppendToValue(currentChar);
                    parser.CurrentState = DoubleQuoteValueState.SingletonInstance;
                }
                else if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                }
                else if (Char.IsWhiteSpace(currentChar))
                {
                    parser.CurrentState = PostValueState.SingletonInstance;
                }
                else
                {
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                }
            }
        }

        /// <summary>
        /// After a closing quote and white space, only more white space, a ';' or end of string is
        /// allowed.
        /// </summary>
        private sealed class PostValueState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new PostValueState();

            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
                if (currentChar == ';')
                {
                    parser.CurrentState = DoneState.SingletonInstance;
                }
                else if (Char.IsWhiteSpace(currentChar))
                {
                    parser.CurrentState = SingletonInstance;
                }
                else
                {
                    throw CEM.CreateConnectionStringSyntax(parser.CurrentPosition);
                }
            }
        }
    
        // final state
        private sealed class DoneState : ParserState
        {
            internal static readonly ParserState SingletonInstance = new DoneState();
            /// <summary>
            /// Never reached, because ParseNextKeyValuePair leaves its loop as soon as this state
            /// is set.
            /// </summary>
            internal override void ProcessNextChar(char currentChar, CommonConnectionOptionsParser parser)
            {
            }
        }
    }
}
