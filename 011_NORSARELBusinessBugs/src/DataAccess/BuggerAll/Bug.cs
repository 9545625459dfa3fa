using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
namespace NORSAREL.DataAccess.BuggerAll
{
	/// <summary>
	/// Maps one row of dbo.Bugs. Setting Project, BugCategory, BugPriority or BugStatuse also
	/// sets the matching key column.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Bugs")]
	public class Bug : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private int _ProjectID;
		
		private int _CategoryID;
		
		private int _PriorityID;
		
		private int _StatusID;
		
		private string _Description;
		
		private string _Detail;
		
		private System.DateTime _DateUpdated;
		
		private EntityRef<Project> _Project;
		
		private EntityRef<BugCategory> _BugCategory;
		
		private EntityRef<BugPriority> _BugPriority;
		
		private EntityRef<BugStatuse> _BugStatuse;
		
		public Bug()
		{
			this._Project = default(EntityRef<Project>);
			this._BugCategory = default(EntityRef<BugCategory>);
			this._BugPriority = default(EntityRef<BugPriority>);
			this._BugStatuse = default(EntityRef<BugStatuse>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectID", DbType="Int NOT NULL")]
		public int ProjectID
		{
			get
			{
				return this._ProjectID;
			}
			set
			{
				if ((this._ProjectID != value))
				{
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectID = value;
					this.SendPropertyChanged("ProjectID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryID", DbType="Int NOT NULL")]
		public int CategoryID
		{
			get
			{
				return this._CategoryID;
			}
			set
			{
				if ((this._CategoryID != value))
				{
					if (this._BugCategory.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CategoryID = value;
					this.SendPropertyChanged("CategoryID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriorityID", DbType="Int NOT NULL")]
		public int PriorityID
		{
			get
			{
				return this._PriorityID;
			}
			set
			{
				if ((this._PriorityID != value))
				{
					if (this._BugPriority.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._PriorityID = value;
					this.SendPropertyChanged("PriorityID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusID", DbType="Int NOT NULL")]
		public int StatusID
		{
			get
			{
				return this._StatusID;
			}
			set
			{
				if ((this._StatusID != value))
				{
					if (this._BugStatuse.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._StatusID = value;
					this.SendPropertyChanged("StatusID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(1000) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Detail", DbType="Text", UpdateCheck=UpdateCheck.Never)]
		public string Detail
		{
			get
			{
				return this._Detail;
			}
			set
			{
				if ((this._Detail != value))
				{
					this.SendPropertyChanging();
					this._Detail = value;
					this.SendPropertyChanged("Detail");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateUpdated", DbType="DateTime NOT NULL")]
		public System.DateTime DateUpdated
		{
			get
			{
				return this._DateUpdated;
			}
			set
			{
				if ((this._DateUpdated != value))
				{
					this.SendPropertyChanging();
					this._DateUpdated = value;
					this.SendPropertyChanged("DateUpdated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_Bug", Storage="_Project", ThisKey="ProjectID", OtherKey="ID", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				if (((this._Project.Entity != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._Project.Entity = value;
					if ((value != null))
					{
						this._ProjectID = value.ID;
					}
					else
					{
						this._ProjectID = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BugCategory_Bug", Storage="_BugCategory", ThisKey="CategoryID", OtherKey="ID", IsForeignKey=true)]
		public BugCategory BugCategory
		{
			get
			{
				return this._BugCategory.Entity;
			}
			set
			{
				if (((this._BugCategory.Entity != value) 
							|| (this._BugCategory.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._BugCategory.Entity = value;
					if ((value != null))
					{
						this._CategoryID = value.ID;
					}
					else
					{
						this._CategoryID = default(int);
					}
					this.SendPropertyChanged("BugCategory");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BugPriority_Bug", Storage="_BugPriority", ThisKey="PriorityID", OtherKey="ID", IsForeignKey=true)]
		public BugPriority BugPriority
		{
			get
			{
				return this._BugPriority.Entity;
			}
			set
			{
				if (((this._BugPriority.Entity != value) 
							|| (this._BugPriority.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._BugPriority.Entity = value;
					if ((value != null))
					{
						this._PriorityID = value.ID;
					}
					else
					{
						this._PriorityID = default(int);
					}
					this.SendPropertyChanged("BugPriority");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BugStatuse_Bug", Storage="_BugStatuse", ThisKey="StatusID", OtherKey="ID", IsForeignKey=true)]
		public BugStatuse BugStatuse
		{
			get
			{
				return this._BugStatuse.Entity;
			}
			set
			{
				if (((this._BugStatuse.Entity != value) 
							|| (this._BugStatuse.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._BugStatuse.Entity = value;
					if ((value != null))
					{
						this._StatusID = value.ID;
					}
					else
					{
						this._StatusID = default(int);
					}
					this.SendPropertyChanged("BugStatuse");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
