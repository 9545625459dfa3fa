/*
 * Record holding an SQL identifier's text, which never holds null because the setter turns null
 * into an empty string. Two identifiers are equal only when both texts are non-empty and match
 * exactly, case included, so two empty identifiers compare unequal. HasValue reports a non-empty
 * text.
 */
namespace JalroNia.SQLServer
{
	//------------------------------------------------------------------------------

	internal class SqlIdentifier : MiviTra.Common.CloneableRecord
	{
		// ---------------
		//
		// AreEqual
		//
		//      Arguments : 2 SqlIdentifier objects
		//      Returns   : boolean
		//      Function  : test two objects for equality
		//
		public static bool AreEqual (SqlIdentifier o, SqlIdentifier other)
		{
			// An empty side means no identifier, and it never equals anything.
			if (o.text.Length == 0 || other.text.Length == 0)
				return false;

			if (o.text == other.text)
				return true;

			return false;
		}

		// ---------------
		//
		// AreNotEqual
		//
		//      Arguments : 2 SqlIdentifier objects
		//      Returns   : boolean
		//      Function  : test two objects for inequality
		//
		public static bool AreNotEqual (SqlIdentifier o, SqlIdentifier other)
		{
			return !AreEqual(o, other);
		}

		public override bool Equals(object value)
		{
			// A non-null argument is cast to SqlIdentifier before the comparison.
			if (value == null)
				return false;
			else
				return AreEqual(this, (SqlIdentifier) value);
		}

		public override int GetHashCode()
		{
			// Equal identifiers have identical text, so they get the same hash.
			return text.GetHashCode();
		}

		//------------------------
		// internal/private fields
		//------------------------

		private string text = string.Empty;

		internal string Text {
			get {return text;}
			set {
				if (value == null)
					text = string.Empty;
				else
					text = value;
			}
		}

		internal override bool HasValue {
			get {
				if ( text.Length == 0 )
					return false;
				else
					return true;
			}
		}
	}
}
