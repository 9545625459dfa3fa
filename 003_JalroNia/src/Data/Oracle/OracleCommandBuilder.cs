using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Makes the INSERT, UPDATE and DELETE commands of an <see cref="OracleDataAdapter"/> from its
	/// select command's schema (run with KeyInfo, so the key columns are known). Parameters are
	/// named :p1, :p2, ...
	/// </summary>
	public sealed class OracleCommandBuilder : DbCommandBuilder
	{
		public OracleCommandBuilder()
		{
			GC.SuppressFinalize(this);
			base.QuotePrefix = "\"";
			base.QuoteSuffix = "\"";
		}

		public OracleCommandBuilder(OracleDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}

		public new OracleDataAdapter DataAdapter
		{
			get { return (OracleDataAdapter)base.DataAdapter; }
			set { base.DataAdapter = value; }
		}

		public new OracleCommand GetInsertCommand()
		{
			return (OracleCommand)base.GetInsertCommand();
		}

		public new OracleCommand GetUpdateCommand()
		{
			return (OracleCommand)base.GetUpdateCommand();
		}

		public new OracleCommand GetDeleteCommand()
		{
			return (OracleCommand)base.GetDeleteCommand();
		}

		/// <summary>Fills the parameters of a stored procedure command from the server's description of the procedure.</summary>
		public static void DeriveParameters(OracleCommand command)
		{
			if (command == null)
				throw CEM.CreateArgumentNull();
			command.DeriveParameters();
		}

		public override string QuoteIdentifier(string unquotedIdentifier)
		{
			if (unquotedIdentifier == null)
				throw CEM.CreateArgumentNull();
			return QuotePrefix + unquotedIdentifier.Replace(QuoteSuffix, QuoteSuffix + QuoteSuffix) + QuoteSuffix;
		}

		public override string UnquoteIdentifier(string quotedIdentifier)
		{
			if (quotedIdentifier == null)
				throw CEM.CreateArgumentNull();
			if (quotedIdentifier.Length >= 2 && quotedIdentifier.StartsWith(QuotePrefix) && quotedIdentifier.EndsWith(QuoteSuffix))
				return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace(QuoteSuffix + QuoteSuffix, QuoteSuffix);
			return quotedIdentifier;
		}

		/// <summary>Types the parameter as the column's provider type (the schema's ProviderType).</summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
			OracleParameter oracleParameter = (OracleParameter)parameter;
			object providerType = row[SchemaTableColumn.ProviderType];
			if (providerType != DBNull.Value)
				oracleParameter.OracleDbType = (OracleDbType)(int)providerType;
		}

		protected override string GetParameterName(int parameterOrdinal)
		{
			return "p" + parameterOrdinal;
		}

		protected override string GetParameterName(string parameterName)
		{
			return parameterName;
		}

		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			return ":p" + parameterOrdinal;
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			OracleDataAdapter oracleAdapter = (OracleDataAdapter)adapter;
			if (adapter == base.DataAdapter)
				oracleAdapter.RowUpdating -= new OracleRowUpdatingEventHandler(RowUpdatingHandler);
			else
				oracleAdapter.RowUpdating += new OracleRowUpdatingEventHandler(RowUpdatingHandler);
		}

		private void RowUpdatingHandler(object sender, OracleRowUpdatingEventArgs e)
		{
			base.RowUpdatingHandler(e);
		}
	}
}
