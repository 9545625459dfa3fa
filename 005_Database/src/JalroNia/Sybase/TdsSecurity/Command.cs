using System;
using System.Data.Common;
using System.Text;
using Database.Common;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	internal class TdsRequest : TdsSession
	{
		internal const string RequestRevision = "$Revision:   1.15.3.0  $";

		internal TdsRequest( TdsConnection transport ) : base( transport, 15 ){}

		internal override void Run()
		{
			SendRequest();               // Send the request.
			ReadResponse(); // Handle the response.
		}
	}

    /// <summary>
    /// Derived class for Sql statements.
    /// </summary>
	internal class TdsParameterizedRequest : TdsRequest
	{
		internal const string ParameterizedRevision = "$Revision:   1.2.2.0  $";

		private int _statementIndex;
		private BatchCommand _batch;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal TdsParameterizedRequest( TdsConnection transport, BatchCommand batch, int statementIndex )
			: base( transport )
		{
			this._statementIndex = statementIndex;
			this._batch = batch;
		}

		internal override bool ReadRowToken( byte token )
		{
			switch ( token )
			{  
				case 253: /* TDS_DONE         */
				case 254: /* TDS_DONEPROC     */
					int status      = Reader.ReadUInt16();	// TDS_USHORT status from DONE token
					Reader.ReadUInt16();	// TDS_USHORT curCmd from DONE token
					int numRows		= Reader.ReadInt32(); // TDS_INT rows from DONE token

					// Check to see if any error occurred
					if ( ( status & 0x20 ) != 0 )
					{
						// An error occurred processing this particular
						// statement.
						Reader.ResetBuffer();
						Reader.ReadNextPacket();
						return true;
					}

					// If the DONE token has the count bit set (0x10)
					// the statement result is recorded
					if ( ( status & 0x10 ) != 0 )
					{
						// Record the rows affected counter
						_batch.Items[ _statementIndex++ ].RowsAffected = numRows;

						// Loop through the error and info if any were
						// returned for this statement and add them to
						// the current result
						if ( this.Errors != null )
						{
							// Errors and messages gathered since the last counted DONE are moved
							// onto that item and cleared so they are not raised for the whole
							// batch.
							_batch.Items[ _statementIndex - 1 ].Errors = this.Errors;
							this.Errors = null;
						}

						if ( this.InfoMessages != null )
						{
							_batch.Items[ _statementIndex - 1 ].Warnings = this.InfoMessages;
							this.InfoMessages = null;
						}
					}
					return true;
					
				case 171: /* TDS_INFO */ 
					ReadErrorToken( token );
					return true;

				case 170: /* TDS_ERROR      */
				case 229: /* TDS_EED        */
					ReadErrorToken( token );
					// Let the processing loop know an error occurred
					_batch.CollectErrors = true;
					return true;
				default:
					return base.ReadRowToken( token );
			}
		}
	}

	/// <summary>
	/// Derived class for Sql statements that just executes a request and doesn't
	/// handle any results other than going through the token stream...
	/// </summary>
    internal class TdsIdentifierRequest : TdsSession
    {
		internal const string IdentifierRevision = "$Revision:   1.15.1.0  $";

		/// <summary>
		/// Stays true until a Run completes without an exception.
		/// </summary>
		private bool _pending = true;

        /// <summary>
        /// Constructor
        /// </summary>
        internal TdsIdentifierRequest(TdsConnection transport)
            : base(transport, 15)
        {
        }

        internal override void Run()
        {
            SendRequest();			// send the request
			ReadResponse();          // handle the responses
			_pending = false;
        }

		/// <summary>
		/// Converts a bracket-quoted name into a double-quoted name.
		/// Names that are already double-quoted or not bracket-quoted are returned unchanged.
		/// </summary>
		/// <param name="name">The name to normalize.</param>
		/// <returns>A normalized name.</returns>
		internal string QuoteIdentifier( string name )
		{
			// Assumes a non-empty name; an empty string throws on the index access.
			if ( name[ 0 ] == '"' && name[ name.Length-1 ] == '"' )
				return name;

			if ( name[ 0 ] != '[' )
				return name;

			StringBuilder result = new StringBuilder( name.Length );
			Boolean inQuotes = false;

			for ( int i=0; i < name.Length; ++i )
			{
				switch ( name[ i ] )
				{
					case '[' :
						// Is it already quoted, i.e. "[test]"
						if ( inQuotes )
						{
							result.Append( '[' );
							break;
						}
						result.Append( '"' );
						inQuotes = true;
						break;

					case ']':
						result.Append( '"' );
						inQuotes = false;
						break;

					default:
						result.Append( name[ i ] );
						break;
				}
			}
			return result.ToString();
    	}
	}

	internal class TdsFetchRequest : TdsIdentifierRequest
	{
		internal const string FetchRevision = "$Revision:   1.1.4.0  $";

		private int _statementIndex;
		private BatchCommand _batch;

		internal TdsFetchRequest( TdsConnection transport, BatchCommand batch, int statementIndex )
			: base( transport )
		{
			this._statementIndex = statementIndex;
			this._batch = batch;
		}

		internal override bool ReadRowToken( byte token )
		{
			switch ( token )
			{  
				case 253: /* TDS_DONE         */
				case 254: /* TDS_DONEPROC     */
					int status      = Reader.ReadUInt16();	// TDS_USHORT status from DONE token
					Reader.ReadUInt16();	// TDS_USHORT curCmd from DONE token
					int numRows		= Reader.ReadInt32(); // TDS_INT rows from DONE token

					// Check to see if any error occurred
					if ( ( status & 0x20 ) != 0 )
					{
						// An error occurred processing this particular
						// statement.
						Reader.ResetBuffer();
						Reader.ReadNextPacket();
						return true;
					}
					// Unlike the parameterized request, every non-error DONE advances the
					// statement index, but results are recorded only when the 0x01 more-results
					// bit is clear.
					BatchCommand.BatchItem item = _batch.Items[ _statementIndex++ ];
					// Record the result when no further results follow
					if ( ( status & 0x01 ) == 0 )
					{
						// Record the rows affected counter
						item.RowsAffected = numRows;

						// Loop through the error and info if any were
						// returned for this statement and add them to
						// the current result
						if ( this.Errors != null )
						{
							item.Errors = this.Errors;
							this.Errors = null;
						}

						if ( this.InfoMessages != null )
						{
							item.Warnings = this.InfoMessages;
							this.InfoMessages = null;
						}
					}
					return true;
					
				case 171: /* TDS_INFO */ 
					ReadErrorToken( token );
					return true;

				case 170: /* TDS_ERROR      */
				case 229: /* TDS_EED        */
					ReadErrorToken( token );
					// Let the processing loop know an error occurred
					_batch.CollectErrors = true;
					return true;
				default:
					return base.ReadRowToken( token );
			}
		}
	}
}
