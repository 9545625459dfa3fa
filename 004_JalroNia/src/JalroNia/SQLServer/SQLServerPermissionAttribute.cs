/*
 * Declarative form of SQLServerPermission, allowed several times on assemblies, types,
 * constructors and methods; the runtime turns it into a permission through CreatePermission.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Data.Common;

namespace JalroNia.SQLServer
{
	//------------------------------------------------------------------------------

	[ Serializable, AttributeUsage (AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple=true, Inherited=false) ]
	public sealed class SQLServerPermissionAttribute : DBDataPermissionAttribute
	{
		internal const string footprint = "$Revision:   1.3.5.0  $";

		public SQLServerPermissionAttribute(SecurityAction action) : base(action)
		{
		}

		/// <summary>
		/// The permission is built from this attribute, so connection string settings placed on the
		/// attribute are carried into it.
		/// </summary>
		public override IPermission CreatePermission()
		{
			return new SQLServerPermission (this);
		}
	}
}
