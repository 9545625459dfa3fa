namespace NORSAREL.DataAccess.BuggerAll
{
	/// <summary>
	/// The BuggerAll database: projects, debug entries and bugs. The parameterless constructor
	/// reads the connection string from the BuggerAllConnectionString setting of this assembly.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="BuggerAll")]
	public partial class BuggerAllDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
		
		public BuggerAllDataContext() : 
				base(global::NORSAREL.Business.Bugs.Properties.Settings.Default.BuggerAllConnectionString, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Project> Projects
		{
			get
			{
				return this.GetTable<Project>();
			}
		}
		
		public System.Data.Linq.Table<DebugInfo> DebugInfos
		{
			get
			{
				return this.GetTable<DebugInfo>();
			}
		}
		
		public System.Data.Linq.Table<Bug> Bugs
		{
			get
			{
				return this.GetTable<Bug>();
			}
		}
		
		public System.Data.Linq.Table<BugCategory> BugCategories
		{
			get
			{
				return this.GetTable<BugCategory>();
			}
		}
		
		public System.Data.Linq.Table<BugPriority> BugPriorities
		{
			get
			{
				return this.GetTable<BugPriority>();
			}
		}
		
		public System.Data.Linq.Table<BugStatuse> BugStatuses
		{
			get
			{
				return this.GetTable<BugStatuse>();
			}
		}
		
		public System.Data.Linq.Table<BugStatusChange> BugStatusChanges
		{
			get
			{
				return this.GetTable<BugStatusChange>();
			}
		}
		
		public System.Data.Linq.Table<BugStatusChangeReason> BugStatusChangeReasons
		{
			get
			{
				return this.GetTable<BugStatusChangeReason>();
			}
		}
	}
}
