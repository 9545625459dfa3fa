using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
namespace NORSAREL.DataAccess.BuggerAll
{
	/// <summary>
	/// Maps one row of dbo.BugStatusChanges, one step in the history of a bug.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.BugStatusChanges")]
	public class BugStatusChange : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private int _BugID;
		
		private string _Comments;
		
		private System.DateTime _DateTime;
		
		private int _UserId;
		
		private int _StatusIdBefore;
		
		private int _StatusIdAfter;
		
		private int _ReasonId;
		
		public BugStatusChange()
		{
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BugID", DbType="Int NOT NULL")]
		public int BugID
		{
			get
			{
				return this._BugID;
			}
			set
			{
				if ((this._BugID != value))
				{
					this.SendPropertyChanging();
					this._BugID = value;
					this.SendPropertyChanged("BugID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comments", DbType="VarChar(255)")]
		public string Comments
		{
			get
			{
				return this._Comments;
			}
			set
			{
				if ((this._Comments != value))
				{
					this.SendPropertyChanging();
					this._Comments = value;
					this.SendPropertyChanged("Comments");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateTime", DbType="DateTime NOT NULL")]
		public System.DateTime DateTime
		{
			get
			{
				return this._DateTime;
			}
			set
			{
				if ((this._DateTime != value))
				{
					this.SendPropertyChanging();
					this._DateTime = value;
					this.SendPropertyChanged("DateTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", DbType="Int NOT NULL")]
		public int UserId
		{
			get
			{
				return this._UserId;
			}
			set
			{
				if ((this._UserId != value))
				{
					this.SendPropertyChanging();
					this._UserId = value;
					this.SendPropertyChanged("UserId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusIdBefore", DbType="Int NOT NULL")]
		public int StatusIdBefore
		{
			get
			{
				return this._StatusIdBefore;
			}
			set
			{
				if ((this._StatusIdBefore != value))
				{
					this.SendPropertyChanging();
					this._StatusIdBefore = value;
					this.SendPropertyChanged("StatusIdBefore");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusIdAfter", DbType="Int NOT NULL")]
		public int StatusIdAfter
		{
			get
			{
				return this._StatusIdAfter;
			}
			set
			{
				if ((this._StatusIdAfter != value))
				{
					this.SendPropertyChanging();
					this._StatusIdAfter = value;
					this.SendPropertyChanged("StatusIdAfter");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReasonId", DbType="Int NOT NULL")]
		public int ReasonId
		{
			get
			{
				return this._ReasonId;
			}
			set
			{
				if ((this._ReasonId != value))
				{
					this.SendPropertyChanging();
					this._ReasonId = value;
					this.SendPropertyChanged("ReasonId");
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
