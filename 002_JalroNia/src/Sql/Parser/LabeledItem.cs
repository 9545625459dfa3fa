/*
 * Stores an integer type and a label, and tests a given label against the stored one ignoring
 * case.
 */
using System;

namespace Sql.Parser
{
	/// <version> 1.7.5.0 </version>
	internal class LabeledItem
	{
		internal const string RevisionTag = "$Revision:   1.7.5.0  $";
		private int _Type;
		private string _Label;

		internal int get_type
		{
			get
			{
				return _Type;
			}
			set
			{
				_Type = value;
			}
		}
		internal string get_cursorName
		{
			get
			{
				return _Label;
			}
			set
			{
				_Label = value;
			}
		}

		internal bool MatchesLabel( string label )
		{
			// Case-insensitive compare; two null labels count as a match.
			if( String.Compare( label, _Label, true ) != 0 )
			{
				return false;
			}
			return true;
		}

	}
}
