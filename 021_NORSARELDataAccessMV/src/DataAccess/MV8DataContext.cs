namespace NORSAREL.DataAccess.MV
{
	/// <summary>
	/// The MV8 blog database. The parameterless constructor reads the connection string "MV8"
	/// of the application configuration, as the other callers do.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="MV8")]
	public partial class MV8DataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
		
		public MV8DataContext() : 
				base(global::System.Configuration.ConfigurationManager.ConnectionStrings["MV8"].ConnectionString, mappingSource)
		{
		}
		
		public MV8DataContext(string connection) : 
				base(connection, mappingSource)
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
		
		public System.Data.Linq.Table<CategoryToPost> CategoryToPosts
		{
			get
			{
				return this.GetTable<CategoryToPost>();
			}
		}
		
		public System.Data.Linq.Table<Gallery> Galleries
		{
			get
			{
				return this.GetTable<Gallery>();
			}
		}
		
		public System.Data.Linq.Table<SearchResult> SearchResults
		{
			get
			{
				return this.GetTable<SearchResult>();
			}
		}
		
		public System.Data.Linq.Table<Activity> Activities
		{
			get
			{
				return this.GetTable<Activity>();
			}
		}
		
		public System.Data.Linq.Table<Session> Sessions
		{
			get
			{
				return this.GetTable<Session>();
			}
		}
		
		public System.Data.Linq.Table<History> Histories
		{
			get
			{
				return this.GetTable<History>();
			}
		}
	}
}
