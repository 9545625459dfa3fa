/*
 * Wraps the token strings of one select-list element and sorts it into a plain column, a bare '*'
 * or a qualified '*' by looking at the first character of each token; getFullSpecification simply
 * concatenates the tokens.
 */
namespace MiviTra.Parser {
	using System.Collections;

	#region BaseSQLColumnSpecification

	/// <footprint>
	/// $Revision:   1.1  $
	/// </footprint>
	internal sealed class BaseSQLColumnSpecification
	{
		internal const string footprint = "$Revision:   1.1  $";

		private ArrayList columnSpec;

		internal BaseSQLColumnSpecification(ArrayList columnSpec)
		{
			this.columnSpec = columnSpec;
		}

		internal string getFullSpecification()
		{
			int size = this.columnSpec.Count;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(size);

			for (int i = 0; i < size; i++)
			{
				sb.Append((string)this.columnSpec[i]);
			}

			return sb.ToString();
		}

		// column_name
		internal bool isTableColumn()
		{
			// Whitespace tokens are skipped. The first token must be able to start an identifier,
			// and any token starting with '(' or '*' gives false, so tokens "COUNT", "(", "*", ")"
			// fail at "(".
			for (int ind=0; ind<columnSpec.Count; ind++) 
			{
				string value = (string)columnSpec[ind];
				if(BaseSQLScanner.isWhiteSpace(value[0])) 
				{
					continue;
				}
				else if(ind == 0 && !BaseSQLScanner.isValidFirstCharForIdentifierOrKeyword(value[0])) 
				{
					return false;
				}
				else if(value[0]=='(')
				{
					return false;
				}
				else if(value[0]=='*')
				{
					return false;
				}
			}

			return true;
		}

		// *
		internal bool isUnqualifiedStar()
		{
			bool isUnqualStar=false;
				
			// True only when every non-whitespace token starts with '*' and at least one does; a
			// '(' or any other token gives false.
			for (int ind=0; ind<columnSpec.Count; ind++) 
			{
				string value = (string)columnSpec[ind];
				if(value[0]=='*')
				{
					isUnqualStar=true;
				}
				else if(value[0]=='(')
				{
					return false;
				}
				else if(!BaseSQLScanner.isWhiteSpace(value[0]))
				{//should not have non-white space character( i.e table1.* should not get here).
					return false;
				}

			}
			return isUnqualStar;
		}

		// table_name.*
		internal bool isQualifiedStar()
		{
			bool hasStar=false;
			bool hasMore=false;
			bool lastEndsWithDot=false;
				
			// A '*' token must come after a non-whitespace token ending in '.', because whitespace
			// does not reset lastEndsWithDot. Example: tokens "t." then "*" give true, while "*"
			// alone gives false.
			for (int ind=0; ind<columnSpec.Count; ind++) 
			{
				string value = (string)columnSpec[ind];
				if(value[0]=='*')
				{
					if(!lastEndsWithDot)
					{
						return false;
					}
					hasStar=true;
				}
				else if(value[0]=='(')
				{
					return false;
				}
				else if(!BaseSQLScanner.isWhiteSpace(value[0]))
				{//should have non-white space character.
					hasMore=true;
					lastEndsWithDot = value[value.Length-1]=='.';
				}

			}
			return (hasStar && hasMore);
		}

	}

	#endregion
}
