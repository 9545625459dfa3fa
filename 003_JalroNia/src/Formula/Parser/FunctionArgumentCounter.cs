namespace Formula.Parser
{
    /// <summary>
    /// Counts the arguments of a function call and groups its tokens by argument index
    /// </summary>
    internal class FunctionArgumentCounter : GroupedTokens
    {
        internal const string Revision = "$Revision:   1.7.6.0  $";

        // Keep track of the current level we are in
        // 0 means we are at the same level we started on
        private int depth = 0, argumentCount = 0;

        // Keep track of the highest found param index
        // This acts as the argument count


        /// <summary>
        /// constructor taking the dialect to be used
        /// </summary>
        /// <param name="dialect"></param>
        internal FunctionArgumentCounter(SqlDialect dialect) : base(dialect) {}

        /// <summary>
        /// Parse the Function and detect arg count
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        internal int CountArguments(SqlToken token)
        {
            TreeWalker walker = new TreeWalker();
            // Starting at -1 lets the call's own '(' raise depth to 0, so only commas at depth 0
            // separate arguments and commas inside nested parentheses are ignored.
            depth = -1;
            argumentCount = 0;

            walker.method_0(this);
            walker.method_2(token);

            // A call with empty parentheses reaches here with argumentCount 1 from the opening '('
            // but no tokens recorded, so it is reported as zero arguments.
            if (argumentCount == 1 && pairs.Count == 0)
                argumentCount = 0;

            return argumentCount;
        }

        /// <summary>
        /// tallies found function parameters
        /// </summary>
        /// <param name="token"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        internal override bool Visit(SqlToken token, int level)
        {
            bool GetMore = true;
            bool AddParam = true;

            if (token.method_2() != null)
            {
                char c_Token = token.method_2()[0];

                // look for the open bracket to indicate the start of the function args
                if (c_Token == '(')
                {
                    depth++;
                    // Only the first '(' starts the argument list and counts as one argument;
                    // inner '(' tokens are recorded as part of the current argument.
                    if (argumentCount == 0)
                    {
                        AddParam = false;
                        argumentCount = 1;
                    }
                }
                else if (c_Token == ')')
                {
                    depth--;

                    // Depth back at -1 means the call's own ')' closed; returning false stops the
                    // walk so later tokens are not counted.
                    if (depth == -1)
                    {
                        AddParam = false;
                        GetMore = false;
                    }
                }
                else if (depth == 0 && c_Token == ',')
                {
                    AddParam = false;
                    argumentCount++;
                }

                if (argumentCount > 0)
                {
                    if (AddParam)
                    {
                        // Entries are stored in pairs, a zero-based argument index followed by its
                        // token, e.g. "f(a, b)" gives 0, a, 1, b.
                        pairs.Add(argumentCount - 1); // the param index
                        pairs.Add(token);
                    }
                }
            }
            return GetMore;
        }
    }
}
