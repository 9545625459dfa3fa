/*
 * Describes a stored procedure by name and by whether it has output parameters and a result. The
 * three values are exposed read-only, and no code here sets them. The integer constants give the
 * error fields keys from 1 to 12.
 */
#region Using Directives


#endregion

namespace JalroNia.SQLServer
{
	internal class SQLServerSPInfo
	{
		internal const string Footprint = "$Revision:   1.6.5.0  $";


		//------------------------
		// enum ErrorKey
		//------------------------

		private const int MessageNumber = 1;
		private const int SqlState = 2;
		private const int ErrorLevel = 3;
		private const int State = 4;
		private const int ProcedureName = 5;
		private const int LineNumber = 6;
		private const int ServerName = 7;
		private const int DiagnosticInformation = 8;
		private const int NativeError = 9;
		private const int SecondError = 10;
		private const int InternalError = 11;
		private const int PrcReturnStatus = 12;


		/// <summary>
		/// These fields are read only through the properties below.
		/// </summary>
		private string name;
		private bool hasOutput;
		private bool hasResult;

		internal string Name {
			get { return this.name; }
		}

		internal bool HasResult {
			get { return this.hasResult; }
		}

		internal bool HasOutput {
			get { return hasOutput; }
		}
	}
}
