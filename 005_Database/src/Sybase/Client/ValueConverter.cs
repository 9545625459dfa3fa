using System;

namespace Sybase.Client {
	/// <summary>
	///	Helpers that look up messages and convert raw values returned
	///	by the server.
	/// </summary>
	internal static class ValueConverter {
		/// <summary>
		/// Revision marker of this helper file.
		/// </summary>
		internal const string RevisionTag = "$Revision:   1.1.3.0  $";

		/// <summary>
		///	Looks up a message by key in the provider's resources, then in the
		///	common resources; falls back to the key itself.
		/// </summary>
		internal static string GetMessage(string key) {
			// Uses the culture of the calling thread and not SybaseStrings.Culture, so the
			// language here can differ from that of the typed properties.
			string message = SybaseStrings.ResourceManager.GetString(key);

			if (message == null) {
				message = JalroNia.Common.CommonStrings.ResourceManager.GetString(key);

				if (message == null)
					message = key;
			}
			return message;
		}

		/// <summary>
		///	True for null, DBNull and strings ending in "NULL".
		/// </summary>
		internal static bool IsDbNull(object value) {
			if (value == null || value == DBNull.Value)
				return true;

			string text = value as string;
			// Any string ending in "NULL", including one such as "NOT NULL", counts as a database
			// null; the check is case-sensitive.
			if (text != null && text.EndsWith("NULL"))
				return true;

			return false;
		}

		internal static object ToBoolean(object value) {
			if (IsDbNull(value))
				return DBNull.Value;

			try {
				// Numeric input maps to false for zero and true otherwise; a string such as "1"
				// also takes this path.
				return ((IConvertible) value).ToInt32(null) != 0;
			}
			catch (FormatException) {
				// Strings that are not numbers, such as "true", are passed to ParseBoolean.
				return MiviTra.Common.CommonUtility.ConvertToBoolean(value);
			}
			catch (InvalidCastException) {
				throw Database.Common.ExceptionFactory.CreateArgument();
			}
		}

		/// <summary>
		/// Unlike ToNullableInt32, a null value becomes 0, so null cannot be told apart from zero.
		/// </summary>
		internal static int ToInt322(object value) {
			if (IsDbNull(value))
				return 0;

			try {
				// Values outside the int range throw OverflowException, and non-numeric strings
				// throw FormatException; neither is caught here.
				return ((IConvertible) value).ToInt32(null);
			}
			catch (InvalidCastException) {
				throw Database.Common.ExceptionFactory.CreateArgument();
			}
		}

		internal static object ToNullableInt32(object value) {
			if (IsDbNull(value))
				return DBNull.Value;

			try {
				// The returned int is boxed; DBNull.Value stands for null.
				return ((IConvertible) value).ToInt32(null);
			}
			catch (InvalidCastException) {
				throw Database.Common.ExceptionFactory.CreateArgument();
			}
		}

		internal static object ToNullableInt64(object value) {
			if (IsDbNull(value))
				return DBNull.Value;

			try {
				// Same rules as ToNullableInt32, but with the long range.
				return ((IConvertible) value).ToInt64(null);
			}
			catch (InvalidCastException) {
				throw Database.Common.ExceptionFactory.CreateArgument();
			}
		}
	}
}
