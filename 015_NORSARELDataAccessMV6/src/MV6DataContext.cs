namespace NORSAREL.DataAccess.MV6
{
	/// <summary>
	/// The MV6 blog database. The parameterless constructor reads the connection string "MV6"
	/// of the application configuration.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="MV6")]
	public partial class MV6DataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
		
		public MV6DataContext() : 
				base(global::System.Configuration.ConfigurationManager.ConnectionStrings["MV6"].ConnectionString, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Post> Posts
		{
			get
			{
				return this.GetTable<Post>();
			}
		}
		
		public System.Data.Linq.Table<Tag> Tags
		{
			get
			{
				return this.GetTable<Tag>();
			}
		}
		
		public System.Data.Linq.Table<TagToPost> TagToPosts
		{
			get
			{
				return this.GetTable<TagToPost>();
			}
		}
	}
}
