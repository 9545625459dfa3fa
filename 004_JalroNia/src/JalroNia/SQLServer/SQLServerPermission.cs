/*
 * Code access permission for the SQL Server provider, built on the ADO.NET DBDataPermission base.
 * It can be made from a permission state, from the matching attribute or from connection options,
 * and Copy goes through a private copy constructor so copies keep the granted entries.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Data.Common;
using Common = MiviTra.Common;

namespace JalroNia.SQLServer
{
	//------------------------------------------------------------------------------

	[Serializable]
	public sealed class SQLServerPermission : DBDataPermission
	{
		internal const string footprint = "$Revision:   1.3.5.0  $";

		private SQLServerPermission(SQLServerPermission o) : base(o) {
		}

		internal SQLServerPermission(SQLServerPermissionAttribute o) : base(o) {
		}

		/// <summary>
		/// UsersConnectionString(true) supplies the connection string that becomes the single
		/// permitted entry, so the permission covers that connection and nothing broader.
		/// </summary>
		internal SQLServerPermission(SQLServerConnectionOptions o) : base(PermissionState.None)
		{
			// The connection string is granted without its password; the key restriction AllowOnly
			// with a null list means no additional keywords are permitted.
			base.Add(o.UsersConnectionString(true), null, System.Data.KeyRestrictionBehavior.AllowOnly);
		}

		[ Obsolete("SQLServerPermission() constructor has been deprecated. " +
			"Use SQLServerPermission(PermissionState.None) constructor instead.", true) ]
		public SQLServerPermission() : base(PermissionState.None) {
		}

		public SQLServerPermission(PermissionState state) : base(state) {
		}

		/// <summary>
		/// The private copy constructor passes this instance to the base, which carries over the
		/// entries added so far.
		/// </summary>
		public override IPermission Copy() {
			return new SQLServerPermission (this);
		}
	}
}
