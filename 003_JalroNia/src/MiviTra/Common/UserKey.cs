/*
 * Identifies a pool user by name; Anonymous carries a null name and hashes to 0.
 */
using System.Security.Principal;
namespace MiviTra.Common
{
	internal class UserKey
	{
		internal static readonly UserKey Anonymous;
		private string name;
		static UserKey()
		{
			UserKey.Anonymous = new UserKey(null);
		}
		internal UserKey(string name)
		{
			this.name = name;
		}
		public override bool Equals(object value)
		{
			// Anonymous equals any value, null included, while another key equals Anonymous only
			// if its own name is null; a non-null argument that is not a UserKey makes the cast
			// throw.
			bool flag = this == UserKey.Anonymous || this == value;
			if (!flag && value != null)
			{
				UserKey other = (UserKey)value;
				flag = (this.name == other.Name);
			}
			return flag;
		}
		public override int GetHashCode()
		{
			if (this.name == null)
			{
				return 0;
			}
			return this.name.GetHashCode();
		}
		internal static UserKey CurrentUser()
		{
			string userName = WindowsIdentity.GetCurrent().Name;
			return new UserKey(userName);
		}
		internal string Name
		{
			get
			{
				return this.name;
			}
		}
	}
}
