using System;
using Database.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// Provides data for the <see cref="DB2InfoMessageEventHandler" /> event.
	/// </summary>
	/// <remarks>
	/// An InfoMessage event occurs whenever the server returns a warning.
	/// </remarks>
	/// <since>2.00</since>
	public class DB2InfoMessageEventArgs : EventArgs
	{
		internal const string EventArgsRevision = "$Revision:   1.8.2.0  $";

		/// <summary>
		/// Returns a collection of DB2Errors that includes the warning and any other 
		/// infromation about the warning
		/// </summary>
		/// <returns>DB2ErrorCollection a collecion of DB2Error with the warning</returns>
		/// <since>2.00</since>
		public DB2ErrorCollection Errors
		{
			get { return _errors; }
		}

		private string _message;
		private string _source;
        private DB2ErrorCollection _errors;
		/// <summary>
		/// errors must hold at least one entry, since the message is taken from the first.
		/// </summary>
		internal DB2InfoMessageEventArgs(DB2ErrorCollection errors)
		{
			this.SetErrors(errors);
			this.SetMessage(errors[0].Message);
			this.SetSource(DB2Strings.SOURCE_NAME);
		}

		/// <summary>
		/// This error has no number or SQL state set, so reading its SQLState fails because the
		/// state is null.
		/// </summary>
		internal DB2InfoMessageEventArgs(string message)
		{
			DB2ErrorCollection errors = new DB2ErrorCollection();
			DB2Error error = new DB2Error();
			error.m_message=message;
			errors.Add(error);
			this.SetErrors(errors);
			this.SetMessage(error.Message);
			this.SetSource(DB2Strings.SOURCE_NAME);
		}

		/// <summary>
		///  Gets the full text of the error sent from the database.
		/// </summary>
		/// <since>2.00</since>
		public string Message
		{
			get { return _message; }
		}

		/// <summary>
		/// Gets the name of the object generating the error.
		/// </summary>
		/// <since>2.00</since>
		public string Source
		{
			get { return _source; }
		}

		internal void SetSource(string source)
		{
			_source = source;
		}

		internal void SetMessage(string message)
		{
			_message = message;
		}

		internal void SetErrors(DB2ErrorCollection errors)
		{
			_errors = errors;
		}
	}
}
