namespace NORSAREL.DataAccess.MV6
{
	using NORSAREL.DataAccess.MV;
	
	/// <summary>
	/// The MV6 blog database. The parameterless constructor reads the connection string "MV6"
	/// of the application configuration. Its Posts, Tags and TagToPosts are mapped by the MV8
	/// entity classes: the columns they map are the same in both databases.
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
