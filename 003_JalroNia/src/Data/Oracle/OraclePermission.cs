using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The code access permission to use the provider with a connection string.
	/// </summary>
	[Serializable]
	public sealed class OraclePermission : DBDataPermission
	{
		private OraclePermission(OraclePermission permission) : base(permission)
		{
		}

		/// <summary>
		/// Grants only the options' own connection string (without its password) and no other
		/// keywords.
		/// </summary>
		internal OraclePermission(OracleConnectionOptions options) : base(PermissionState.None)
		{
			base.Add(options.UsersConnectionString(true), null, KeyRestrictionBehavior.AllowOnly);
		}

		/// <summary>Creates the permission with no access or full access.</summary>
		public OraclePermission(PermissionState state) : base(state)
		{
		}

		/// <summary>A copy of the permission.</summary>
		public override IPermission Copy()
		{
			return new OraclePermission(this);
		}
	}
}
