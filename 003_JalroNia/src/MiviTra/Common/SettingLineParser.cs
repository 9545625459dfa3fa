/*
 * Parses one name=value setting out of a semicolon-separated string, beginning at a given index,
 * using a character-by-character state machine. Parse resets the per-call fields and hands each
 * character to the current state object. That state may append to the value buffer, record where
 * the name starts, or switch the parser to another state. At the end of input the state's Finish
 * runs instead of Consume. The state objects are shared singletons with no fields, so all mutable
 * data lives in the parser instance, and each Parse call overwrites the previous Name and Value.
 */
using System;
using System.Data.Common;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.Remoting.Messaging;
using System.Transactions;

[assembly: System.Reflection.AssemblyVersion("4.1.0.0")]
namespace MiviTra.Common
{
	internal sealed class SettingLineParser
	{
		internal const string Revision = "$Revision:   1.2.6.0  $";

		/// <summary>
		/// Whole source string; Parse may begin at any index within it, so one parser can walk
		/// several settings.
		/// </summary>
		private readonly string input;

		private string name;

		/// <summary>
		/// Collects the value with quotes removed and escapes resolved; it is reused across calls
		/// and cleared by Parse.
		/// </summary>
		private System.Text.StringBuilder value;

		/// <summary>
		/// Index of the first non-separator character of the name; CaptureName cuts the name from
		/// here up to the '='.
		/// </summary>
		private int nameStart;

		private SettingLineParser.ParserState state;

		private int position;

		internal SettingLineParser(string input)
		{
			this.input = input;
			this.value = new System.Text.StringBuilder();
		}

		/// <summary>
		/// Returns how many characters were consumed, including the terminating ';' if there was
		/// one, so start plus the result is where the next setting begins. For "a=1;b=2", Parse(0)
		/// returns 4 and Parse(4) returns 3.
		/// </summary>
		internal int Parse(int start)
		{
			this.name = "";
			this.value.Length = 0;
			this.position = start;
			// Blank or separator-only input reaches the end in this state, whose default Finish
			// returns with an empty Name.
			this.state = SettingLineParser.BeforeNameState.Instance;
			do
			{
				// When the end of input is reached, Finish either ends the setting or throws for
				// an unterminated construct; it must not index past the string.
				if (this.position == this.input.Length)
				{
					this.state.Finish(this);
				}
				else
				{
					this.state.Consume(this.input[this.position], this);
					// Position advances even when Consume moved to EndState, which is how the ';'
					// gets counted in the result.
					this.position++;
				}
			}
			while (this.state != SettingLineParser.EndState.Instance);
			return this.position - start;
		}

		internal string Name
		{
			get
			{
				return this.name;
			}
		}

		internal string Value
		{
			get
			{
				return this.value.ToString();
			}
		}

		private int NameStart
		{
			get
			{
				return this.nameStart;
			}
			set
			{
				this.nameStart = value;
			}
		}

		private int Position
		{
			get
			{
				return this.position;
			}
		}

		private SettingLineParser.ParserState State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}

		/// <summary>
		/// Called with position on the '='. Trailing whitespace is dropped and the name is
		/// lowercased with the invariant culture, so "Data Source =" gives "data source".
		/// </summary>
		private void CaptureName()
		{
			int num = this.position - this.nameStart;
			// Cannot run below nameStart, because the character at nameStart is never whitespace,
			// so num stays at least 1.
			while (char.IsWhiteSpace(this.input[this.nameStart + num - 1]))
			{
				num--;
			}
			this.name = this.input.Substring(this.nameStart, num).ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}

		private void AppendValue(char c)
		{
			this.value.Append(c);
		}

		/// <summary>
		/// Removes whitespace kept inside an unquoted value. The start needs no trimming because
		/// BeforeValueState skips leading whitespace.
		/// </summary>
		private void TrimValueEnd()
		{
			while (this.value.Length > 0 && char.IsWhiteSpace(this.value[this.value.Length - 1]))
			{
				this.value.Length -= 1;
			}
		}

		private abstract class ParserState
		{
			internal abstract void Consume(char c, MiviTra.Common.SettingLineParser parser);

			/// <summary>
			/// By default, input that ends in a state yields a complete setting; states that
			/// represent an unfinished construct override this and throw.
			/// </summary>
			internal virtual void Finish(MiviTra.Common.SettingLineParser parser)
			{
				parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
			}
		}

		private sealed class BeforeNameState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.BeforeNameState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				// Extra semicolons and whitespace between settings are skipped, so ";; a=1" parses
				// the same as "a=1".
				if (c == ';' || char.IsWhiteSpace(c))
				{
					return;
				}
				if (c == '=')
				{
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
				}
				// The first name character is not stored here; CaptureName later takes the whole
				// name as a substring.
				parser.NameStart = parser.Position;
				parser.State = MiviTra.Common.SettingLineParser.AfterNameState.Instance;
			}
		}

		private sealed class AfterNameState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.AfterNameState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				// Any character other than '=' is treated as part of the name, including ';' and
				// spaces.
				if (c == '=')
				{
					parser.CaptureName();
					parser.State = MiviTra.Common.SettingLineParser.BeforeValueState.Instance;
				}
			}

			/// <summary>
			/// A name with no '=' before the end of input is a syntax error.
			/// </summary>
			internal override void Finish(MiviTra.Common.SettingLineParser parser)
			{
				throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
			}
		}

		private sealed class BeforeValueState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.BeforeValueState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (char.IsWhiteSpace(c))
				{
					return;
				}
				// An opening quote is only recognized as the first non-whitespace character of the
				// value.
				if (c == '\'')
				{
					parser.State = MiviTra.Common.SettingLineParser.SingleQuotedState.Instance;
					return;
				}
				if (c == '"')
				{
					parser.State = MiviTra.Common.SettingLineParser.DoubleQuotedState.Instance;
					return;
				}
				if (c == '=')
				{
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
				}
				// "name=;" yields an empty value.
				if (c == ';')
				{
					parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
					return;
				}
				parser.AppendValue(c);
				parser.State = MiviTra.Common.SettingLineParser.UnquotedValueState.Instance;
			}
		}

		private sealed class UnquotedValueState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.UnquotedValueState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				// A single '=' inside an unquoted value is not allowed on its own; it must be
				// doubled, so "a=b==c" gives the value "b=c".
				if (c == '=')
				{
					parser.State = MiviTra.Common.SettingLineParser.EscapedEqualsState.Instance;
					return;
				}
				if (c == ';')
				{
					parser.TrimValueEnd();
					parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
					return;
				}
				parser.AppendValue(c);
			}

			/// <summary>
			/// An unquoted value can end at the end of input without a ';'.
			/// </summary>
			internal override void Finish(MiviTra.Common.SettingLineParser parser)
			{
				parser.TrimValueEnd();
				parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
			}
		}

		private sealed class EscapedEqualsState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.EscapedEqualsState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (c != '=')
				{
					// Position - 1 points at the lone '=' rather than at the character after it.
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position - 1);
				}
				parser.AppendValue(c);
				parser.State = MiviTra.Common.SettingLineParser.UnquotedValueState.Instance;
			}

			internal override void Finish(MiviTra.Common.SettingLineParser parser)
			{
				// At the end of input, Position - 1 is the index of the trailing lone '='.
				throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position - 1);
			}
		}

		private sealed class SingleQuotedState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.SingleQuotedState();

			/// <summary>
			/// Inside single quotes, ';', '=' and '"' are kept literally; only a quote can end the
			/// value.
			/// </summary>
			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (c == '\'')
				{
					parser.State = MiviTra.Common.SettingLineParser.AfterSingleQuoteState.Instance;
					return;
				}
				parser.AppendValue(c);
			}

			/// <summary>
			/// A value still inside quotes at the end of input has no closing quote, so this
			/// throws.
			/// </summary>
			internal override void Finish(MiviTra.Common.SettingLineParser parser)
			{
				throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
			}
		}

		private sealed class AfterSingleQuoteState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.AfterSingleQuoteState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				// A doubled quote stands for one literal quote, so 'it''s' yields it's.
				if (c == '\'')
				{
					parser.AppendValue(c);
					parser.State = MiviTra.Common.SettingLineParser.SingleQuotedState.Instance;
					return;
				}
				if (c == ';')
				{
					parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
					return;
				}
				// After the closing quote, only whitespace, ';' or the end of input may follow.
				if (!char.IsWhiteSpace(c))
				{
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
				}
				parser.State = MiviTra.Common.SettingLineParser.TrailingSpaceState.Instance;
			}
		}

		private sealed class DoubleQuotedState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.DoubleQuotedState();

			/// <summary>
			/// Mirrors SingleQuotedState with '"' as the delimiter; a single quote is literal here.
			/// </summary>
			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (c == '"')
				{
					parser.State = MiviTra.Common.SettingLineParser.AfterDoubleQuoteState.Instance;
					return;
				}
				parser.AppendValue(c);
			}

			internal override void Finish(MiviTra.Common.SettingLineParser parser)
			{
				throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
			}
		}

		/// <summary>
		/// A doubled '"' appends one '"' and stays in the value; otherwise this follows the same
		/// rules as AfterSingleQuoteState.
		/// </summary>
		private sealed class AfterDoubleQuoteState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.AfterDoubleQuoteState();

			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (c == '"')
				{
					parser.AppendValue(c);
					parser.State = MiviTra.Common.SettingLineParser.DoubleQuotedState.Instance;
					return;
				}
				if (c == ';')
				{
					parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
					return;
				}
				if (!char.IsWhiteSpace(c))
				{
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
				}
				parser.State = MiviTra.Common.SettingLineParser.TrailingSpaceState.Instance;
			}
		}

		private sealed class TrailingSpaceState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.TrailingSpaceState();

			/// <summary>
			/// Whitespace after a closing quote is ignored and not added to the value; anything but
			/// ';' is an error.
			/// </summary>
			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
				if (c == ';')
				{
					parser.State = MiviTra.Common.SettingLineParser.EndState.Instance;
					return;
				}
				if (!char.IsWhiteSpace(c))
				{
					throw ExceptionFactory.CreateConnectionStringSyntax(parser.Position);
				}
				parser.State = Instance;
			}
		}

		private sealed class EndState : MiviTra.Common.SettingLineParser.ParserState
		{
			internal static MiviTra.Common.SettingLineParser.ParserState Instance = new MiviTra.Common.SettingLineParser.EndState();

			/// <summary>
			/// Never reached from Parse, whose loop exits as soon as this state is set.
			/// </summary>
			internal override void Consume(char c, MiviTra.Common.SettingLineParser parser)
			{
			}
		}
	}
}
