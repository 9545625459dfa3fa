/*
 * Decides whether command text is a single EXEC or EXECUTE call that can go out as a procedure
 * call, and captures the procedure name and whether a return-value parameter comes before it. The
 * constructor reads tokens from BaseSQLScanner one at a time and steps an integer state through
 * the constants below. Only an accepting end state sets the flags. Every other outcome resets all
 * three fields, so the properties report either a full match or nothing.
 */
using System;
using MiviTra.Parser;

namespace JalroNia.SQLServer {
	/// <summary>
	/// Extract procedure information from command text. Part of SQL->RPC translation
	/// </summary>
	class SQLServerSPInfo {

        internal const string footprint = "$Revision:   1.6  $";

		/// <summary>
		/// ERROR and ACCEPT are terminal: the loop stops on them before reading another token.
		/// </summary>
		const int INITIAL = 1;
		const int FOUND_EXECUTE_KEYWORD = 2;
		const int FOUND_PARAM_FOR_PROC_RETURN_VALUE = 3;
		const int FOUND_EQUALSIGN_FOR_PROC_RETURN_VALUE = 4;
		const int FOUND_PROC_NAME_PART = 5;
		const int FOUND_PROC_NAME_DOT = 6;
		const int FOUND_PROC_NAME_SEMICOLON = 7;
		const int FOUND_PROC_NAME_NUMBER = 8;
		const int FOUND_PROC_PARAM = 9;
		const int FOUND_PROC_PARAM_COMMA = 10;
		const int ERROR = 11;
		const int ACCEPT = 12;

		/// <summary>
		/// These fields fill in while scanning and are cleared afterwards unless the scan accepts.
		/// </summary>
		bool m_procedureHasReturnParam = false;
		string m_procedureName = "";
		bool m_executeAsRPC = false;

		/// <summary>
		/// Gets the name of the proc from the SP string. May be
		/// fully qualified.
		/// </summary>
		/// <param name="commandText">The string containing the request</param>
		internal SQLServerSPInfo(string commandText) {
			BaseSQLScanner scanner = new BaseSQLScanner();
			BaseSQLToken token;
			int state = INITIAL;
		
			scanner.setup(commandText, '\'', '"', SQLDialect.SQLServer);
			while (true) {
				if (state == ACCEPT || state == ERROR)
					break;
				token = scanner.getNextToken();
				// Reaching end of input before a semicolon leaves the state non-accepting, so
				// "exec p" without a trailing ';' is not treated as a procedure call.
				if (token.Type == BaseSQLToken.EOF)
					break;
				switch (state) {
					case INITIAL:
						// The very first token must be the keyword; any leading text fails the
						// match.
						if (token.Type == BaseSQLToken.NAME &&
								(token.equalsIgnoreCase("execute") ||
								 token.equalsIgnoreCase("exec"))) {
							state = FOUND_EXECUTE_KEYWORD;
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_EXECUTE_KEYWORD:
						if (token.Type == BaseSQLToken.NAME ||
								token.Type == BaseSQLToken.QUOTED_NAME) {
							// Name pieces are concatenated from token values, so "exec dbo.p;"
							// yields the name "dbo.p".
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_PART;
							break;
						}
						else if (token.Type == BaseSQLToken.PARAMETER) {
							// A parameter here is accepted only if '=' and a name follow, as in
							// "exec @rc = p;"; the parameter's own name is not stored.
							state = FOUND_PARAM_FOR_PROC_RETURN_VALUE; 
							break;
						}
						else{
							state = ERROR;
							break;
						}
					case FOUND_PARAM_FOR_PROC_RETURN_VALUE:
						if (token.Type == BaseSQLToken.EQUAL) {
							m_procedureHasReturnParam = true;
							state = FOUND_EQUALSIGN_FOR_PROC_RETURN_VALUE; 
							break;
						}
						else {
							state = ERROR; 
							break;
						}
					case FOUND_EQUALSIGN_FOR_PROC_RETURN_VALUE:
						if (token.Type == BaseSQLToken.NAME ||
								token.Type == BaseSQLToken.QUOTED_NAME) {
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_PART; 
							break;
						}
						else {
							state = ERROR; 
							break;
						}
					case FOUND_PROC_NAME_PART:
						if (token.Type == BaseSQLToken.SEMICOLON) {
							state = ACCEPT; 
							break;
						}
						else if (token.Type == BaseSQLToken.DOT) {
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_DOT; 
							break;
						}
						else if (token.Type == BaseSQLToken.MINUS) {
							// The MINUS token and the number after it both become part of the
							// stored name.
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_SEMICOLON; 
							break;
						}
						else if (token.Type == BaseSQLToken.PARAMETER) {
							// After the name, only parameter tokens separated by commas may
							// appear; a literal value or any other token leads to ERROR.
							state = FOUND_PROC_PARAM; 
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_PROC_NAME_DOT:
						if (token.Type == BaseSQLToken.NAME ||
								token.Type == BaseSQLToken.QUOTED_NAME) {
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_PART; 
							break;
						}
						else if (token.Type == BaseSQLToken.DOT) {
							m_procedureName += token.Value;
							state = FOUND_PROC_NAME_DOT; 
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_PROC_NAME_SEMICOLON:
						if (token.Type == BaseSQLToken.NUMBER) {
							try {
								// The parse only validates the number; text that does not fit in
								// an Int32 sends the state to ERROR.
								int discard = Int32.Parse(token.Value);
                                m_procedureName += token.Value;
								state = FOUND_PROC_NAME_NUMBER;
							}
							catch (Exception) {
								// not a valid procedure number
								state = ERROR;
							} 
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_PROC_NAME_NUMBER:
						if (token.Type == BaseSQLToken.SEMICOLON) {
							state = ACCEPT; 
							break;
						}
						else if (token.Type == BaseSQLToken.PARAMETER) {
							state = FOUND_PROC_PARAM; 
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_PROC_PARAM:
						if (token.Type == BaseSQLToken.SEMICOLON) {
							state = ACCEPT;
							break;
						}
						else if (token.Type == BaseSQLToken.COMMA) {
							state = FOUND_PROC_PARAM_COMMA; 
							break;
						}
						else {
							state = ERROR;
							break;
						}
					case FOUND_PROC_PARAM_COMMA:
						if (token.Type == BaseSQLToken.PARAMETER) {
							state = FOUND_PROC_PARAM; 
							break;
						}
						else {
							state = ERROR;
							break;
						}
				}
			}
			// ACCEPT is reached only through a semicolon token. For example, "exec p @a, @b;"
			// accepts with the name "p".
			if (state == ACCEPT) {
				m_executeAsRPC = true;
			}
			else {
				// Clearing these values keeps a partly built name or return flag from a failed
				// scan from being exposed.
				m_procedureHasReturnParam = false;
				m_executeAsRPC = false;
				m_procedureName = "";
			}
		}

		/// <summary>
		/// The procedure name. Could be fully qualified
		/// </summary>
		/// <value>The procedure name</value>
		internal string ProcedureName {
			get { return m_procedureName; }
		}

		/// <summary>
		/// Checks whether this is RPC or not
		/// </summary>
		/// <value>True if RPC query</value>
		internal bool ExecuteAsRPC {
			get { return m_executeAsRPC; }
		}

		/// <summary>
		/// Checks whether proc has a return param
		/// </summary>
		/// <value>True if the procedure has a return param</value>
		internal bool ProcedureHasReturnParam {
			get { return m_procedureHasReturnParam; }
		}
	}
}
