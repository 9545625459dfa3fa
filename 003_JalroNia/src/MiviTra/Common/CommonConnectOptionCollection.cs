namespace MiviTra.Common
{
	using NameValueCollection = System.Collections.Specialized.NameValueCollection;

	/// <summary>
	/// Option names are case-insensitive by NameValueCollection's default comparer. A repeated name
	/// keeps the last value.
	/// </summary>
	internal class CommonConnectOptionCollection : NameValueCollection
	{
		// The following constant must be updated whenever a new build is delivered.
		// $Revision:   1.14  $
		internal const string footprint = "$Revision:   1.14  $";

		internal CommonConnectOptionCollection(){}

		internal void load(string options)
		{
			if( options == null )
				return;
			if( options.Trim() == string.Empty )
				return;

			string name = null;
			string val  = null;

			int st = 0;
			// Counts open parentheses, so '=' and ';' inside "(...)" stay part of the value. For
			// example, "Alternate Servers=(a=1;b=2)" is one option.
			int nest = 0;

			int length = options.Length;
			for(int i = 0; i < length; i++)
			{
				char c = options[i];
				switch( c )
				{
				  case ' ':
					break;
				  case '=':
					if( nest > 0 )
						break;
					// With no name yet, a segment such as "x;" gives a null name. addOption then
					// throws if the value is not empty.
					name = options.Substring(st, i - st).Trim();
					st = i + 1;
					break;
				  case ';':
					if( nest > 0 )
						break;
					val = options.Substring(st, i - st).Trim();
					st = i + 1;
					addOption(name, val);
					name = null;
					val  = null;
					break;
				  case ',':
					break;
				  case '(':
					nest++;
					break;
				  case ')':
					nest--;
					break;
				  default:
					break;
				}
			}

			// if we haven't found everything at this point then we are in trouble.
			// the 'val' may remain empty so we don't check for that.
			if( name != null && name != string.Empty )
			{
				// The final option needs no trailing ';'. The value is taken untrimmed here,
				// unlike values ended by ';'.
				val = options.Substring(st);
				addOption(name, val);
			}
		}

		// SqlServer supports "(servername)" as "servername" but java/driver.cpp
		// does not. We will support it since it can be used as an "alternate servers"
		// option.
		private void addOption(string name, string val)
		{
			// An empty value is dropped, so "Pooling=;" keeps the default rather than clearing it.
			if( val != null && val != string.Empty)
			{
				if( name.ToLower() == "alternate servers" )
				{
					val = val.Trim().Trim(new char[]{'(',')'}).Trim();
				}
				Set(name, val);
			}
		}
	}
}
