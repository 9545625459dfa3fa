using System;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;

namespace Sybase.Client
{
	/// <summary>
	/// The code access permission of the provider (SybaseFactory.CreatePermission).
	/// </summary>
	[Serializable]
	public sealed class SybasePermission : DBDataPermission
	{
		private SybasePermission(SybasePermission permission) : base(permission)
		{
		}

		public SybasePermission(PermissionState state) : base(state)
		{
		}

		public override IPermission Copy()
		{
			return new SybasePermission(this);
		}
	}
}
