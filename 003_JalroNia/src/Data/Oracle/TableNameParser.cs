/*
 * Splits a dotted table name, whose parts may be double-quoted, into parts and keeps the last two,
 * normalized. Parse walks the characters through a small state machine and passes each finished
 * part to AddPart. AddPart runs NormalizeName and moves the previous last part into the
 * penultimate slot. LastPart and PenultimatePart only read those fields, so they mean something
 * only after Parse.
 */
namespace JalroNia.Oracle
{
    using System;

    internal class TableNameParser
    {
        internal const string Revision = "$Revision:   1.6.6.0  $";
        private ConnectionContext connection;
        /// <summary>
        /// These hold the two most recent parts. For a.b.c they end as B and C, and with a single
        /// part the penultimate one stays null.
        /// </summary>
        private string penultimatePart;
        private string lastPart;

        internal TableNameParser(ConnectionContext connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Always returns true. An empty name, a trailing dot or an unclosed quote adds no final
        /// part. The fields are not cleared first, so a second call on the same instance shifts the
        /// earlier parts along.
        /// </summary>
        internal bool Parse(string name)
        {
            ParseState state = ParseState.Start;
            int length = name.Length;
            int start = 0;
            int count = 0;
            for (int i = 0; i < length; i++)
            {
                char ch = name[i];
                switch (state)
                {
                    case ParseState.Start:
                    case ParseState.AfterDot:
                        if (ch == '"')
                        {
                            state = ParseState.Quoted;
                        }
                        else
                        {
                            state = ParseState.Unquoted;
                        }
                        // start and count include the opening quote, so the substring keeps both
                        // quotes for NormalizeName to strip.
                        start = i;
                        count = 1;
                        break;

                    case ParseState.Unquoted:
                        if (ch == '.')
                        {
                            this.AddPart(name.Substring(start, count));
                            state = ParseState.AfterDot;
                        }
                        else if (IsSpace(ch))
                        {
                            // A space ends the whole name, so "scott.emp x" yields SCOTT and EMP
                            // and ignores the rest.
                            this.AddPart(name.Substring(start, count));
                            state = ParseState.Done;
                        }
                        else
                        {
                            count++;
                        }
                        break;

                    case ParseState.Quoted:
                        if (ch == '"')
                        {
                            state = ParseState.AfterQuote;
                        }
                        // Dots and spaces inside quotes are counted as text. The first closing
                        // quote ends the part, so a doubled quote is not read as an escape.
                        count++;
                        break;

                    case ParseState.AfterQuote:
                        // The part is added on the character after the closing quote, and the
                        // check after the loop covers a closing quote at the very end.
                        this.AddPart(name.Substring(start, count));
                        if (ch == '.')
                        {
                            state = ParseState.AfterDot;
                        }
                        else
                        {
                            state = ParseState.Done;
                        }
                        break;
                }
                if (state == ParseState.Done)
                {
                    break;
                }
            }
            if ((state == ParseState.AfterQuote) || (state == ParseState.Unquoted))
            {
                this.AddPart(name.Substring(start, count));
            }
            return true;
        }

        internal string LastPart()
        {
            return this.lastPart;
        }

        internal string PenultimatePart()
        {
            return this.penultimatePart;
        }


        internal static bool IsSpace(char ch)
        {
            if (ch != ' ')
            {
                return false;
            }
            return true;
        }
        internal static string NormalizeName(string name)
        {
            // For example, "Emp" in quotes gives Emp with its case kept, while emp gives EMP. A
            // bare pair of quotes is only uppercased.
            if (name.StartsWith("\"") && name.EndsWith("\"") && (name.Length > 2))
            {
                return name.Substring(1, name.Length - 2);
            }
            return name.ToUpper();
        }
       

        private void AddPart(string part)
        {
            string str = NormalizeName(part);
            if (this.lastPart != null)
            {
                this.penultimatePart = this.lastPart;
            }
            this.lastPart = str;
        }

        private enum ParseState
        {
            Start
            ,
            Done
            ,
            AfterDot
            ,
            Unquoted
            ,
            Quoted
            ,
            AfterQuote
        }



    }
}
