using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;

namespace JalroNia.DB2
{
	/// <summary>
	/// Code access permission for DB2 connections. DB2ConnectionOptions hands one out for the
	/// connection string it holds; the pool manager demands it before a connection is given out.
	/// </summary>
	[Serializable]
	public sealed class DB2Permission : DBDataPermission
	{
		/// <summary> A permission with no restriction (Unrestricted) or allowing nothing (None). </summary>
		public DB2Permission(PermissionState state) : base(state)
		{
		}

		internal DB2Permission(DB2ConnectionOptions options) : base(PermissionState.None)
		{
			// Only the string as it was given is allowed, with no further restrictions.
			Add(options.GetConnectionString(false), string.Empty, KeyRestrictionBehavior.AllowOnly);
		}
	}
}
